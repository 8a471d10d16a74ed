using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Amp.Caching;
using Amp.Http;
using Xunit;
using ZalraLin.Api;
using ZalraLin.Client.Handlers;
using ZalraLin.Client.Security;
using ZalraLin.Settings;

namespace ZalraLin.Tests.Support
{
    // Per test class: the API stand-in on the configured port with a fresh copy of its seed, and a fresh temporary folder for caches/app data.
    public class ApiFixture : IAsyncLifetime
    {
        public ApiServer Server { get; private set; }

        public string CacheFolder { get; } = Path.Combine(Path.GetTempPath(), "zalralin-tests", Guid.NewGuid().ToString("N"));

        public async Task InitializeAsync()
        {
            Directory.CreateDirectory(CacheFolder);
            Server = await ApiServer.StartAsync(AppConfig.Instance.BaseAddress.TrimEnd('/'));
        }

        public async Task DisposeAsync()
        {
            await Server.DisposeAsync();
            Directory.Delete(CacheFolder, true);
        }

        // The app's HttpClient as CoreModule builds it, less LanguageHandler (not written yet).
        public static HttpClient CreateClient(ICacheService cacheService, IJwtStorage jwtStorage = null)
        {
            var client = HttpClientFactory.Create(new HttpClientHandler { AllowAutoRedirect = true },
                new LoggingHandler(),
                new AppTokenHandler(jwtStorage ?? new JwtStorage()),
                new UserTokenHandler(cacheService),
                new CachingHandler(cacheService));

            client.BaseAddress = new Uri(AppConfig.Instance.BaseAddress);
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            return client;
        }
    }
}
