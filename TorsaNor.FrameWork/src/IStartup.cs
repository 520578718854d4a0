using Microsoft.Extensions.DependencyInjection;

namespace TorsaNor.FrameWork
{
    /// <summary>
    /// Registers the client's services into the collection being configured.
    /// </summary>
    public interface IStartup
    {
        void ConfigureServices(IServiceCollection services);
    }
}
