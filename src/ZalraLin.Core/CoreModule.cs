/*
 * Registers the core services as container singletons and builds the one shared HttpClient. That
 * client sends requests through logging, app token, user token, language and caching handlers. The
 * factory resolves the cache service and JWT storage from the same container.
 */
using Amp.Caching;
using Amp.Http;
using Autofac;
using ZalraLin.Client.Handlers;
using ZalraLin.Client.Security;
using ZalraLin.Core.Handlers;
using ZalraLin.Core.Services;
using ZalraLin.Core.Services.Impl;
using ZalraLin.Settings;
using System;
using System.Net.Http;
using System.Net.Http.Headers;

namespace ZalraLin.Core
{
    public static class CoreModule
    {
        /// <summary>
        /// SingleInstance means every resolve of these types returns one shared object for the
        /// container's lifetime.
        /// </summary>
        public static void InitCoreModule(ContainerBuilder containerBuilder)
        {
            // JWT token storage
            containerBuilder.RegisterType<JwtStorage>().As<IJwtStorage>().SingleInstance();

            // Guest Service module
            containerBuilder.RegisterType<GuestModeService>().As<IGuestModeService>().SingleInstance();

            // Version Service module
            containerBuilder.RegisterType<VersionService>().As<IVersionService>().SingleInstance();

            // Banner Service module
            containerBuilder.RegisterType<BannerService>().As<IBannerService>().SingleInstance();

            // Http client to query the JsonApi
            containerBuilder.Register(ConstructHttpClient).As<HttpClient>().SingleInstance();

        }

        /// <summary>
        /// Runs lazily on the first HttpClient resolve, so ICacheService and IJwtStorage must be
        /// registered by then.
        /// </summary>
        private static HttpClient ConstructHttpClient(IComponentContext context)
        {
            ICacheService cacheService = context.Resolve<ICacheService>();
            IJwtStorage jwtStorage = context.Resolve<IJwtStorage>();

            // The delegating handlers are combined with a redirect-following HttpClientHandler;
            // the cache service instance is shared by the user token and caching handlers.
            var client = HttpClientFactory.Create(new HttpClientHandler { AllowAutoRedirect = true },
                new LoggingHandler(),
                new AppTokenHandler(jwtStorage),
                new UserTokenHandler(cacheService),
                new LanguageHandler(),
                new CachingHandler(cacheService));

            // Relative request URIs resolve against this address; the Uri constructor throws if
            // the configured string is null or not a valid absolute URI.
            client.BaseAddress = new Uri(AppConfig.Instance.BaseAddress);
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            // The 60-second timeout applies to every request made through this shared client.
            client.Timeout = TimeSpan.FromSeconds(60);

            return client;
        }
    }
}
