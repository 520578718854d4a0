/*
 * Public facade over ServiceCollectionFactory, so code outside the framework can resolve services.
 * Like the factory, the two lookup methods throw NullReferenceException until the provider has
 * been set, while GetServiceProvider returns null then.
 */
using System;
using System.Collections.Generic;

namespace TorsaNor.FrameWork
{
    public sealed class SystemCommand
    {
        public static IService GetService<IService>()
             where IService : class
        {
            return ServiceCollectionFactory.GetService<IService>();
        }
        public static IEnumerable<IService> GetServices<IService>()
           where IService : class
        {
            return ServiceCollectionFactory.GetServices<IService>();
        }
        public static IServiceProvider GetServiceProvider() {
            return ServiceCollectionFactory.GetServiceProvider();
        }
    }
}
