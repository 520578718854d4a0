/*
 * Application kinds, whose values are the distinct powers of two 1, 2 and 4.
 */
namespace TorsaNor.Foundation
{
    public enum ApplicationTypeEnum
    {
        PlugIn = 1,
        App = 2,
        Theme = 4,
    }
}
