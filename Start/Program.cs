using System;
using System.Configuration;
using System.Windows.Forms;
using Microsoft.Extensions.DependencyInjection;
using TorsaNor.Foundation.Agent;
using TorsaNor.FrameWork;
using TorsaNor.Template.Todo;

namespace TorsaNor.Start
{
    static class Program
    {
        /// <summary>
        /// Configures the client from App.config, logs the user in (first argument, else the
        /// setting) and runs the main window.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            var settings = ConfigurationManager.AppSettings;
            // A first command-line argument overrides the UserID setting. With no arguments the
            // setting is used, and a missing setting leaves the id null.
            string userId = args.Length > 0 ? args[0] : settings["UserID"];
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            IStartup startup = new StartupConfig(services =>
            {
                services.Configuration(c =>
                {
                    c.Host = settings["ServerAddress"];
                    c.AccessKey = settings["AccessKey"];
                    c.AccessSecret = settings["AccessSecret"];
                });
                services.Inject<TorsaNor.Template.SignalR.IM>();
                services.AddWinUI();
                services.AddSingleton<ICommandAgent, CommandAgent>();
                services.EnabledApplication<TodoApplication>();
            });
            // Plug-ins register into the collection being configured, so it is set first.
            var collection = new ServiceCollection();
            ServiceCollectionFactory.SetServiceCollection(collection);
            startup.ConfigureServices(collection);
            // The provider is built only after every registration above, so services added by
            // plug-ins during ConfigureServices are included.
            ServiceCollectionFactory.SetServiceProvider(ServiceCollectionFactory.BuildServiceProvider());
            IMCore.Initialization();

            var im = IMApp.Instance;
            // The host and credentials are copied from the resolved IConfiguration onto the IM
            // client before its Initialization and Login.
            var configuration = SystemCommand.GetService<IConfiguration>();
            im.ServerAddress = configuration.Host;
            im.AccessKey = configuration.AccessKey;
            im.AccessSecret = configuration.AccessSecret;
            im.Initialization();
            IMServiceCore.Initialization(im);
            im.Login(userId);

            var form = (Form)IMApp.MainForm;
            form.Text = userId;
            Application.Run(form);
        }
    }
}
