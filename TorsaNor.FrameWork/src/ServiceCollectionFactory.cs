/*
 * Holds one process-wide service collection and service provider in static fields and forwards
 * registrations and lookups to them. Registration methods write into the stored collection, so
 * SetServiceCollection must run first. Lookups go to the stored provider and throw
 * NullReferenceException until SetServiceProvider has run. BuildServiceProvider builds a provider
 * from the current collection but doesn't store it, so callers pass the result to
 * SetServiceProvider themselves; registrations added after that build are not seen by that
 * provider.
 */
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;

namespace TorsaNor.FrameWork
{
    internal static class ServiceCollectionFactory
    {
        /// <summary>
        /// Null until SetServiceProvider is called; each Get method checks it before use.
        /// </summary>
        private static IServiceProvider serviceProvider;
        private static IServiceCollection serviceCollection;

        internal static IServiceCollection GetServiceCollection()
        {
            return serviceCollection;
        }
        internal static IServiceProvider GetServiceProvider()
        {
            return serviceProvider;
        }
        internal static IServiceProvider BuildServiceProvider()
        {
            // Each call builds a separate provider, and singletons registered by type are created
            // separately in each one.
            return serviceCollection.BuildServiceProvider();
        }
        internal static void SetServiceCollection(IServiceCollection serviceCollection)
        {
            ServiceCollectionFactory.serviceCollection = serviceCollection;
        }
        internal static void SetServiceProvider(IServiceProvider serviceProvider)
        {
            ServiceCollectionFactory.serviceProvider = serviceProvider;
        }
        internal static void AddSingleton(Type serviceType, Type implementationType)
        {
            // Fails if no collection has been set, as do the other Add methods.
            serviceCollection.AddSingleton(serviceType, implementationType);
        }
        internal static void AddSingleton<TService, TImplementation>()
            where TService : class
            where TImplementation : class, TService
        {
            serviceCollection.AddSingleton<TService, TImplementation>();
        }
        /// <summary>
        /// Registers the given object itself, so every resolve returns this same instance.
        /// </summary>
        internal static void AddSingleton<TService>(TService implementation)
            where TService : class
        {
            serviceCollection.AddSingleton(implementation);
        }
        internal static void AddScoped(Type serviceType, Type implementationType)
        {
            serviceCollection.AddScoped(serviceType, implementationType);
        }
        internal static void AddScoped<TService, TImplementation>()
            where TService : class
            where TImplementation : class, TService
        {
            serviceCollection.AddScoped<TService, TImplementation>();
        }
        internal static void AddTransient(Type serviceType, Type implementationType)
        {
            serviceCollection.AddTransient(serviceType, implementationType);
        }
        internal static void AddTransient<TService, TImplementation>()
            where TService : class
            where TImplementation : class, TService
        {
            serviceCollection.AddTransient<TService, TImplementation>();
        }
        internal static object GetService(Type serviceType)
        {
            // Lookups before SetServiceProvider fail here with NullReferenceException; a type that
            // was never registered instead returns null.
            if (serviceProvider == null) throw new NullReferenceException();
            return serviceProvider.GetService(serviceType);
        }
        internal static IEnumerable<object> GetServices(Type serviceType)
        {
            if (serviceProvider == null) throw new NullReferenceException();
            // A type that was never registered yields an empty sequence, not null.
            return serviceProvider.GetServices(serviceType);
        }
        internal static T GetService<T>()
            where T : class
        {
            if (serviceProvider == null) throw new NullReferenceException();
            return serviceProvider.GetService<T>();
        }
        internal static IEnumerable<T> GetServices<T>()
            where T : class
        {
            if (serviceProvider == null) throw new NullReferenceException();
            return serviceProvider.GetServices<T>();
        }
    }
}
