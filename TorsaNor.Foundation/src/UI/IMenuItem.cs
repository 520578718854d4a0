/*
 * Menu entry contract that exposes only a settable display name.
 */
namespace TorsaNor.Foundation.UI
{
    public interface IMenuItem
    {
        string Name { get; set; }
    }
}
