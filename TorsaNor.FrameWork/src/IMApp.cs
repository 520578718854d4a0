using TorsaNor.Foundation;
using TorsaNor.Foundation.UI;
using TorsaNor.FrameWork;

namespace TorsaNor
{
    /// <summary>
    /// IM客户端的全局入口：当前的IM、主窗体和配置。
    /// </summary>
    public static class IMApp
    {
        /// <summary>
        /// Set by IMServiceCore.Initialization.
        /// </summary>
        internal static IMainForm _form;

        /// <summary>
        /// The IM registered in the service provider; null when none is registered.
        /// </summary>
        public static IM Instance => SystemCommand.GetService<IM>();

        /// <summary>
        /// 主窗体，IMServiceCore.Initialization 之前为 null。
        /// </summary>
        public static IMainForm MainForm => _form;

        /// <summary>
        /// IM配置
        /// </summary>
        public static IMConfig Config { get; set; } = new IMConfig();
    }
}
