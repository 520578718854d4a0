/*
 * Single group attributes to modify, implicitly numbered from 0 (Name) to 3 (Announcement).
 */
namespace TorsaNor.Foundation
{
    public enum ModifyGroupInfoEnum
    {
        Name,
        FaceUri,
        Owner,
        Announcement
    }
}
