using System;
using System.IO;
using System.Threading.Tasks;
using Xunit;
using ZalraLin.Api;
using ZalraLin.Settings;

namespace ZalraLin.Tests.Support
{
    // Per test class: the API stand-in on the configured port with a fresh copy of its seed, and a fresh temporary folder for caches/app data.
    public class ApiFixture : IAsyncLifetime
    {
        public ApiServer Server { get; private set; }

        /// <summary>
        /// A new Guid per fixture instance keeps each test class's data apart.
        /// </summary>
        public string CacheFolder { get; } = Path.Combine(Path.GetTempPath(), "zalralin-tests", Guid.NewGuid().ToString("N"));

        public async Task InitializeAsync()
        {
            Directory.CreateDirectory(CacheFolder);
            // The server gets the configured address without a trailing slash.
            Server = await ApiServer.StartAsync(AppConfig.Instance.BaseAddress.TrimEnd('/'));
        }

        public async Task DisposeAsync()
        {
            await Server.DisposeAsync();
            Directory.Delete(CacheFolder, true);
        }
    }
}
