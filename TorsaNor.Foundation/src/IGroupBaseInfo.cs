/*
 * Basic group description. Only Id and OwnerAccount are writable through this interface.
 */
namespace TorsaNor.Foundation
{
    public interface IGroupBaseInfo
    {
        string Id { get; set; }
        string Name { get; }
        string FaceUrl { get; }
        string Intro { get; }
        string OwnerAccount { get; set; }
    }
}
