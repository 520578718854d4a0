using System.Windows.Forms;

namespace TorsaNor.Foundation.Agent
{
    /// <summary>
    /// 主窗体容器。
    /// 不同的IM需求对主窗口的布局和功能要求不一样，这里需要后续实现中按具体需求实现不同的布局窗口。
    /// 对主窗口的一些要求：
    /// * 主窗体应该仅能Show一次，Hide后可再Show.直到调用Dispose并再也不要使用已被Dispose的实例。
    /// </summary>
    /// <remarks>
    /// 创建主窗口。
    /// 窗口应该有一个可容纳主控件的容器（Panel），变量名称为 container。
    /// 窗口应该提供 UpdateNavigationMsgCount 等方法用于侧边栏的导航的未读消息。
    /// </remarks>
    public interface IMainFormContainer
    {
        /// <summary>
        /// 初始化Form窗口。
        /// </summary>
        /// <param name="control">窗口传入控件。</param>
        void Initialization(Control control);

        /// <summary>
        /// 显示窗体。
        /// </summary>
        void Show();
    }
}
