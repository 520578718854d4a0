using System.Linq;
using System.Windows.Forms;
using TorsaNor.Foundation;
using TorsaNor.Foundation.UI;
using TorsaNor.FrameWork.WinUI;

namespace TorsaNor.FrameWork.Implementation
{
    /// <summary>
    /// Handed to IApplication.Startup: a plug-in's services go into the collection that is being
    /// configured (ServiceCollectionFactory), so they must be registered before the provider is built.
    /// </summary>
    public class ApplicationContainer : IApplicationContainer
    {
        private readonly IApplication app;

        public ApplicationContainer(IApplication app)
        {
            this.app = app;
        }

        public void Register<TService, TImplementation>()
            where TService : class
            where TImplementation : class, TService, new()
        {
            ServiceCollectionFactory.AddSingleton<TService, TImplementation>();
            // A workbench panel also becomes a workbench entry named after the plug-in; the panel
            // is resolved on first open, picking this plug-in's own implementation.
            if (typeof(TService) == typeof(IApplicationPanel))
                WinUI.Configuration.CustomPanels.Add(new ApplicationInfo(app.Name, app.Icon,
                    () => SystemCommand.GetServices<IApplicationPanel>().OfType<TImplementation>().FirstOrDefault() as Control));
        }
    }
}
