/*
 * Group details as read from JSON, with most properties bound to camelCase names such as "groupID"
 * and "owner". OnlineMemberNum and Notification carry no attribute, so they bind by their own
 * property names; Json.NET's default matching ignores case when reading.
 */
using Newtonsoft.Json;
using TorsaNor.Foundation;

namespace TorsaNor.Template.SignalR
{
    public class GroupDetailInfo : IGroupDetailInfo
    {
        [JsonProperty("groupID")]
        public string Id
        {
            get; set;
        }
        [JsonProperty("name")]
        public string Name
        {
            get; set;
        }
        [JsonProperty("faceUrl")]
        public string FaceUrl
        {
            get; set;
        }
        [JsonProperty("memberNum")]
        public int MemberNum
        {
            get; set;
        }
        [JsonProperty("maxMemberNum")]
        public int MaxMemberNum
        {
            get; set;
        }
        public int OnlineMemberNum
        {
            get; set;
        }
        [JsonProperty("owner")]
        public string OwnerAccount
        {
            get; set;
        }
        public string Notification
        {
            get; set;
        }
        [JsonProperty("introduction")]
        public string Intro
        {
            get; set;
        }
    }
}
