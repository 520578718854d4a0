/*
 * Runs startup steps that read the application configuration from IServiceDelivery and keep its
 * Edition in a static field for the rest of the framework.
 */
using TorsaNor.FrameWork.Api;

namespace TorsaNor.FrameWork
{
    sealed class IMCore
    {
        internal static Edition Edition;
        internal static void Initialization()
        {
            // The load runs synchronously, so Edition is set before EnabledOnlineApplication runs.
            LoadApplicationConfigurationAsync();
            EnabledOnlineApplication();
        }

        internal static void LoadApplicationConfigurationAsync()
        {
            IServiceDelivery sd = SystemCommand.GetService<IServiceDelivery>();
            // With no IServiceDelivery registered, Edition keeps its default value.
            if (sd != null)
            {
                ApplicationConfiguration config = sd.GetApplicationConfiguration();
                Edition = config.Edition;
            }
        }
        internal static void EnabledOnlineApplication()
        {
        }
    }
}
