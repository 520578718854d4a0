/*
 * Contact categories, numbered from 0 for Friend to 3 for Robot.
 */
namespace TorsaNor.Foundation
{
    public enum ContactsType
    {
        Friend = 0,
        Group = 1,
        System = 2,
        Robot = 3,
    }
}
