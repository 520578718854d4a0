namespace TorsaNor.Foundation
{
    /// <summary>
    /// The values increase with privilege.
    /// </summary>
    public enum GroupMemberRole
    {
        /// <summary>
        /// 普通成员
        /// </summary>
        Normal = 0,
        /// <summary>
        /// 管理员
        /// </summary>
        Admin = 1,
        /// <summary>
        /// 群主
        /// </summary>
        GroupManager = 2,
    }
}
