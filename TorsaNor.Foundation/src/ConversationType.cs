namespace TorsaNor.Foundation
{
    /// <summary>
    /// 0 (None) means no conversation type; the real types start at 1.
    /// </summary>
    public enum ConversationType
    {
        /// <summary>
        /// 无类型
        /// </summary>
        None = 0,

        C2C = 1,
        /// <summary>
        /// 群聊
        /// </summary>
        Group = 2,

        /// <summary>
        /// 系统通知
        /// </summary>
        System = 3,

        /// <summary>
        /// 临时会话
        /// </summary>
        Temporary = 4
    }
}
