/*
 * Outcome of handling a group pendency: Refuse is 0, Accept is 1.
 */
namespace TorsaNor.Foundation
{
    public enum IGroupPendencyHandleResult
    {
        Refuse = 0,
        Accept = 1
    }
}
