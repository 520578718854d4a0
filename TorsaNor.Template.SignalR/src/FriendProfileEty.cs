using TorsaNor.Foundation;

namespace TorsaNor.Template.SignalR
{
    /// <summary>
    /// Friend entry as sent by the server: the friend's id, a remark and the friend's profile.
    /// </summary>
    public class FriendProfileEty : IFriendProfile
    {
        public string UserID { get; set; }

        public string Remark { get; set; }

        public UserProfileEty UserProfile { get; set; }

        IUserProfile IFriendProfile.UserProfile => UserProfile;
    }
}
