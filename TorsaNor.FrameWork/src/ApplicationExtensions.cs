/*
 * Registers the desktop UI implementations with a service collection: the main form and the
 * service delivery as one shared instance each, and the contact picker as a new instance per
 * request.
 */
using TorsaNor.FrameWork.Api;
using TorsaNor.FrameWork.WinUI;
using TorsaNor.Foundation.UI;
using Microsoft.Extensions.DependencyInjection;

namespace TorsaNor.FrameWork
{

    static class ApplicationExtensions
    {
        public static void AddWinUI(this IServiceCollection services
            )
        {
            services.AddSingleton<IMainForm, MainForm2>();
            services.AddSingleton<IServiceDelivery, ServiceDelivery>();
            services.AddTransient<TorsaNor.Foundation.IUserSelect, ContactSelectionForm>();
        }

    }
}
