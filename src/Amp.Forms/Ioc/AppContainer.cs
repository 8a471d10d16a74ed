/*
 * Owns the app-wide Autofac container. Build assembles it from the file cache, the catch-all
 * source and the caller's modules. Resolve reads from it and throws until Build has run, and a
 * second Build replaces the container.
 */
using System;
using Amp.Caching;
using Autofac;
using Autofac.Features.ResolveAnything;

namespace Amp.Forms.Ioc
{
    public static class AppContainer
    {
        private static IContainer _container;

        // Registers the persistent cache on cacheDirectory and every concrete type (transient), then the app's modules.
        public static void Build(string cacheDirectory, params Action<ContainerBuilder>[] modules)
        {
            var builder = new ContainerBuilder();
            builder.Register(_ => new FileCacheService(cacheDirectory)).As<ICacheService>().SingleInstance();
            // Lets NavigationHelper resolve any view model without registering it first.
            builder.RegisterSource(new AnyConcreteTypeNotAlreadyRegisteredSource());
            foreach (var module in modules)
            {
                module(builder);
            }
            _container = builder.Build();
        }

        public static T Resolve<T>()
        {
            return (_container ?? throw new InvalidOperationException("AppContainer.Build has not been called")).Resolve<T>();
        }
    }
}
