namespace TorsaNor.Foundation
{
    /// <summary>
    /// Numbering starts at 1, so 0 is not a valid type.
    /// </summary>
    public enum ConversationType
    {
        C2C = 1,
        /// <summary>
        /// 群聊
        /// </summary>
        Group = 2,

        /// <summary>
        /// 系统通知
        /// </summary>
        System = 3
    }
}
