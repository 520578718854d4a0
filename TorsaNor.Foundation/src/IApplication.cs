using System.Drawing;

namespace TorsaNor.Foundation
{
    /// <summary>
    /// A plug-in's Name must match its dll name.
    /// </summary>
    public interface IApplication
    {
        /// <summary>
        /// 应用名称。
        /// 插件的名称要与dll同名。
        /// </summary>
        string Name { get; }

        Image Icon { get; }

        ApplicationTypeEnum Type { get; }

        /// <summary>
        /// 加载DLL
        /// Startup gets the container so the plug-in can register its services.
        /// </summary>
        /// <param name="container"></param>
        void Startup(IApplicationContainer container);
    }
}
