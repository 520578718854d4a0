using System.Drawing;
using TorsaNor.Foundation;

namespace TorsaNor.FrameWork.WinUI
{
    /// <summary>
    /// 用户资料，带已加载的头像。
    /// </summary>
    public class UserProfile : IUserProfile
    {
        public string UserID { get; set; }
        public string NickName { get; set; }
        public string FaceUrl { get; set; }

        /// <summary>
        /// Null while no avatar is loaded; painters then draw the nickname instead.
        /// </summary>
        public Image Face { get; set; }
    }

    /// <summary>
    /// 群成员
    /// </summary>
    public class GroupMemberInfo : IGroupMemberInfo
    {
        public string UserID { get; set; }
        public System.DateTime JoinTime { get; set; }
        public GroupMemberRole MemberRole { get; set; }
        public UserProfile UserInfo { get; set; }
    }
}
