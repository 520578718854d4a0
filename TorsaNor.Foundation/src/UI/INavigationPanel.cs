using System.Drawing;
using System.Windows.Forms;

namespace TorsaNor.Foundation.UI
{
    /// <summary>
    /// 主窗体左侧导航栏的一个模块。
    /// </summary>
    public interface INavigationPanel
    {
        /// <summary>
        /// 模块名称，UpdateNavigationMsgCount 以它找到模块。
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// 默认图标。
        /// </summary>
        Image Icon { get; }

        /// <summary>
        /// 选中时的图标。
        /// </summary>
        Image Icon2 { get; }

        /// <summary>
        /// 模块显示的控件。
        /// </summary>
        Control Panel { get; }

        /// <summary>
        /// 主窗体初始化时调用一次。
        /// </summary>
        void initialization(IMainForm mainForm);

        /// <summary>
        /// 每次切换到该模块前调用。
        /// </summary>
        void BeforeOpen();
    }
}
