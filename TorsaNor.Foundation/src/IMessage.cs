using System;

namespace TorsaNor.Foundation
{
    /// <summary>
    /// ServerTime and Body have no setter here, so callers cannot replace them through this
    /// interface.
    /// </summary>
    public interface IMessage
    {

        /// <summary>
        /// 消息唯一ID
        /// </summary>
        string Id { get; set; }

        /// <summary>
        ///会话ID
        /// </summary>
        string ConvId { get; set; }

        /// <summary>
        /// 会话类型
        /// </summary>
        ConversationType ConvType { get; set; }

        /// <summary>
        /// 发送者账号
        /// </summary>
        string Sender { get; set; }

        /// <summary>
        /// 本地时间戳
        /// </summary>
        DateTime ClientTime { get; set; }

        /// <summary>
        /// 服务器端时间戳
        /// </summary>
        DateTime ServerTime { get; }

        /// <summary>
        /// 是否是自己发送
        /// </summary>
        bool IsFromSelf { get; set; }

        /// <summary>
        /// 是否已读
        /// </summary>
        bool IsRead { get; set; }

        /// <summary>
        /// 消息体
        /// </summary>
        MessageBodyInformation[] Body { get; }
        
    }
}
