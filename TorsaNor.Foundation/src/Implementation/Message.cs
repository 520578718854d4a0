using System;
using System.Linq;

namespace TorsaNor.Foundation.Implementation
{
    /// <summary>
    /// Settable implementation of IMessage. ServerTime and Body have setters here, while IMessage
    /// exposes only getters.
    /// </summary>
    public class Message : IMessage
    {
        /// <summary>
        /// 消息唯一ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        ///会话ID
        /// </summary>
        public string ConvId { get; set; }

        /// <summary>
        /// 会话类型
        /// </summary>
        public ConversationType ConvType { get; set; }

        /// <summary>
        /// 发送者账号
        /// </summary>
        public string Sender { get; set; }

        /// <summary>
        /// 本地时间戳
        /// </summary>
        public DateTime ClientTime { get; set; }

        /// <summary>
        /// 服务器端时间戳
        /// </summary>
        public DateTime ServerTime { get; set; }

        /// <summary>
        /// 是否是自己发送
        /// </summary>
        public bool IsFromSelf { get; set; }

        /// <summary>
        /// 是否已读
        /// </summary>
        public bool IsRead { get; set; }

        /// <summary>
        /// 消息体
        /// </summary>
        public MessageBodyInformation[] Body { get; set; }


        /// <summary>
        /// 格式化成显示字符
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            var msg = "";
            if (Body?.Count() > 0)
            {
                // Only the first body element is shown; any further elements are ignored in the
                // preview.
                msg = Body.First().ToString();
            }
            return msg;
        }
    }
}
