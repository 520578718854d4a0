/*
 * Plain menu item implementing IMenuItem with a name and an optional image. Its three constructors
 * set nothing, the name only, or both.
 */
using TorsaNor.Foundation.UI;
using System.Drawing;

namespace TorsaNor.Foundation.Implementation
{
    public class MenuItem : IMenuItem
    {
        public MenuItem()
        {
        }

        public MenuItem(string name)
        {
            Name = name;
        }

        public MenuItem(string name, Image icon)
        {
            Name = name;
            Icon = icon;
        }

        public string Name { get; set; }

        public Image Icon { get; set; }
    }
}
