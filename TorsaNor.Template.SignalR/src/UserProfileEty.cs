/*
 * Minimal user profile (id, nickname, avatar URL), serialized under its own property names, as
 * MemberSync sends it.
 */
using Newtonsoft.Json;
using TorsaNor.Foundation;

namespace TorsaNor.Template.SignalR
{
    public class UserProfileEty : IUserProfile
    {
        public string UserID { get; set; }

        public string NickName { get; set; }

        public string FaceUrl { get; set; }
    }
}
