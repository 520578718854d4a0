using System;

namespace TorsaNor.Foundation
{
    /// <summary>
    /// 成员
    /// </summary>
    public interface IGroupMemberInfo
    {
        /// <summary>
        /// 账号
        /// </summary>
        string UserID { get; set; }
        /// <summary>
        /// 加入时间
        /// </summary>
        DateTime JoinTime { get; set; }
        /// <summary>
        /// 角色
        /// </summary>
        GroupMemberRole MemberRole { get; set; }
    }
}
