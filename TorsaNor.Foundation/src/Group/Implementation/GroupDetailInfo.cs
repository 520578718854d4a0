/*
 * Mutable group detail record implementing IGroupDetailInfo. Every property is a plain
 * auto-property, so callers fill it field by field.
 */
namespace TorsaNor.Foundation.Group.Implementation
{
    public class GroupDetailInfo : IGroupDetailInfo
    {
        public int MemberNum { get; set; }
        public int MaxMemberNum { get; set; }
        public int OnlineMemberNum { get; set; }
        /// <summary>
        /// IGroupDetailInfo's get-only OwnerAccount is implemented implicitly by this same
        /// property.
        /// </summary>
        public string OwnerAccount { get; set; }
        public string Notification { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }
        public string FaceUrl { get; set; }
        public string Intro { get; set; }

        /// <summary>
        /// Explicit implementation for IGroupBaseInfo. It reads and writes the public OwnerAccount.
        /// </summary>
        string IGroupBaseInfo.OwnerAccount { get => OwnerAccount; set => OwnerAccount = value; }
    }
}
