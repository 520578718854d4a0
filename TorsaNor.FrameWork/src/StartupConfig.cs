/*
 * Adapts a registration callback to IStartup: ConfigureServices simply runs the stored callback on
 * the collection it is given.
 */
using Microsoft.Extensions.DependencyInjection;
using System;

namespace TorsaNor.FrameWork
{
    class StartupConfig:IStartup
    {
        private Action<IServiceCollection> config;
        public StartupConfig(Action<IServiceCollection> config)
        {
            this.config = config;
        }
        void IStartup.ConfigureServices(IServiceCollection services)
        {
            config(services);
        }
    }
}
