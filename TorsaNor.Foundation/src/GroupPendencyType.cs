namespace TorsaNor.Foundation
{
    /// <summary>
    /// ReqAndInvite is used to cover both request and invite kinds.
    /// </summary>
    public enum GroupPendencyType
    {
        /// <summary>
        /// 申请
        /// </summary>
        RequestJoin = 0,
        /// <summary>
        /// 邀请
        /// </summary>
        InviteJoin = 1,
        /// <summary>
        /// 全部
        /// </summary>
        ReqAndInvite = 2
    }
}
