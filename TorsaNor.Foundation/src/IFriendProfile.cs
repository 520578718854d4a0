namespace TorsaNor.Foundation
{
    /// <summary>
    /// A friend entry that adds a remark to the user's profile.
    /// </summary>
    public interface IFriendProfile
    {
        string UserID { get; }
        /// <summary>
        /// 备注
        /// </summary>
        string Remark { get; }
        /// <summary>
        /// 用户资料
        /// </summary>
        IUserProfile UserProfile { get; }
    }
}
