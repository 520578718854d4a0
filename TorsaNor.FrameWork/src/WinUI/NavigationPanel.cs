/*
 * Wraps an existing WinForms control as an INavigationPanel, holding a name, two images and a
 * count as plain settable properties; BeforeOpen and initialization do nothing.
 */
using TorsaNor.Foundation.UI;
using System.Windows.Forms;

namespace TorsaNor.FrameWork.WinUI
{
    class NavigationPanel : INavigationPanel
    {
        public NavigationPanel(Control panel)
        {
            this.Panel = panel;
        }
        public string Name { get; set; }
        public System.Drawing.Image Icon { get; set; }
        public System.Drawing.Image Icon2 { get; set; }
        public Control Panel { get; }
        public int AngleCount { get; set; }

        public void BeforeOpen()
        {
        }
        public void initialization(IMainForm chatForm)
        {
        }
    }
}
