/*
 * One group member as read from JSON. JoinTime carries no converter attribute, so "joinDate" goes
 * through the serializer's configured DateTime handling.
 */
using Newtonsoft.Json;
using TorsaNor.Foundation;
using System;

namespace TorsaNor.Template.SignalR
{
    public class GroupMemberInfo : IGroupMemberInfo
    {
        [JsonProperty("userID")]
        public string UserID { get; set; }
        [JsonProperty("joinDate")]
        public DateTime JoinTime { get; set; }
        [JsonProperty("role")]
        public GroupMemberRole MemberRole { get; set; }
    }
}
