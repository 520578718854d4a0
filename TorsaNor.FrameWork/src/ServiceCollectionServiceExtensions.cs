/*
 * Public registration helpers that a host calls on its IServiceCollection before the provider is
 * built. They register a configuration object, either filled from host and key arguments or by a
 * callback, as well as the IM implementation, arbitrary singletons and IApplication instances. The
 * EnabledApplication overloads create the application object immediately and call its Startup
 * before registering it, so that work happens at registration time rather than when the service is
 * resolved.
 */
using Microsoft.Extensions.DependencyInjection;
using System;

namespace TorsaNor.FrameWork
{
    public static class ServiceCollectionServiceExtensions
    {
        public static void Inject(this IServiceCollection services, string host, string accessKey, string accessSecret)
        {
            IConfiguration configuration = new Implementation.Configuration();
            configuration.Host = host;
            configuration.AccessKey = accessKey;
            configuration.AccessSecret = accessSecret;
            // Registered as an instance, so every resolve gets this same object; if both this and
            // Configuration are called, a single resolve returns the one added last.
            services.AddSingleton(configuration);
        }
        public static void Inject<TIM>(this IServiceCollection services)
            where TIM : class, Foundation.IM
        {
            services.AddSingleton<Foundation.IM, TIM>();
        }
        public static void Inject<TService, TImplementation>(this IServiceCollection services)
            where TService : class
           where TImplementation : class, TService
        {
            services.AddSingleton<TService, TImplementation>();
        }
        /// <summary>
        /// 通过配置参数配置IM
        /// </summary>
        /// <param name="action">回调方法</param>
        public static void Configuration(this IServiceCollection services, Action<IConfiguration> action)
        {
            IConfiguration configuration = new Implementation.Configuration();
            // The callback fills in the settings before the object is registered; a null action
            // throws NullReferenceException here.
            action.Invoke(configuration);
            services.AddSingleton(configuration);
        }
        public static void EnabledApplication<TService>(this IServiceCollection services)
            where TService : class, Foundation.IApplication, new()
        {
            TService app = new TService();
            Implementation.ApplicationContainer container = new Implementation.ApplicationContainer(app);
            app.Startup(container);
            services.AddSingleton<Foundation.IApplication>(app);
        }
        public static void EnabledApplication(this IServiceCollection services, string filePath, string typeName)
        {
            // LoadFile needs an absolute path. CreateInstance uses the type's parameterless
            // constructor and returns null when typeName isn't found, which ends in the
            // ArgumentException below.
            var assembly = System.Reflection.Assembly.LoadFile(filePath);
            var obj = assembly.CreateInstance(typeName);
            var app = obj as Foundation.IApplication;
            if (app == null) throw new ArgumentException($"{typeName} 不是有效的IApplication对象");
            Implementation.ApplicationContainer container = new Implementation.ApplicationContainer(app);
            app.Startup(container);
            services.AddSingleton<Foundation.IApplication>(app);
        }
    }
}
