/*
 * Adds member counts and a notification to base group info, and redeclares OwnerAccount as
 * get-only.
 */
namespace TorsaNor.Foundation
{
    public interface IGroupDetailInfo:IGroupBaseInfo
    {
        int MemberNum { get; }
        int MaxMemberNum { get; }
        int OnlineMemberNum { get; }
        new string OwnerAccount { get; }
        string Notification { get; }
    }
}
