namespace TorsaNor.Foundation
{
    /// <summary>
    /// 消息会话
    /// </summary>
    public interface IConversation
    {
        /// <summary>
        /// 会话ID
        /// </summary>
        string Id { get; }

        /// <summary>
        /// 头像。
        /// </summary>
        string AvatarUri { get; }

        /// <summary>
        /// 默认显示昵称。
        /// 用户端的（C2C）取昵称，如果没有取账号、userID。
        /// 群组的（Group）取群组名。
        /// </summary>
        string NickName { get; }

        /// <summary>
        /// 类型
        /// </summary>
        ConversationType Type { get; }

        /// <summary>
        /// 会话属主
        /// </summary>
        string Owner { get; }


        /// <summary>
        /// 未读消息数。
        /// </summary>
        long UnReadNum { get; set; }


        /// <summary>
        /// 最后一条消息
        /// </summary>
        IMessage LastMsg { get; }
    }
}
