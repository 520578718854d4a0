namespace TorsaNor.Foundation
{
    /// <summary>
    /// Despite the leading I, this is an enum, not an interface.
    /// </summary>
    public enum IGroupPendencyHandle
    {
        /// <summary>
        /// 未处理
        /// </summary>
        NotHandle = 0,
        /// <summary>
        /// 其他处理人处理
        /// </summary>
        OtherHandle = 1,
        /// <summary>
        /// 操作者处理、我处理的
        /// </summary>
        OperatorHandle = 2
    }
}
