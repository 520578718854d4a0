namespace TorsaNor.Foundation
{
    /// <summary>
    /// Read-only user data.
    /// </summary>
    public interface IUserProfile
    {
        /// <summary>
        /// 用户账号
        /// </summary>
        string UserID { get; }

        /// <summary>
        /// 昵称
        /// </summary>
        string NickName { get; }

        /// <summary>
        /// 头像
        /// </summary>
        string FaceUrl { get; }
    }
}
