/*
 * Parameters for answering a group pendency: an accept flag, a message and the target pendency.
 */
namespace TorsaNor.Foundation
{
    public interface IGroupHandlePendencyParam
    {
        bool IsAccept { get; set; }
        string HandleMsg { get; set; }
        IGroupPendency Pendency { get; set; }
    }
}
