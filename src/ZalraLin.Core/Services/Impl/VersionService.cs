/*
 * Decides whether to prompt the user to update the app. It reads a JSON file in Firebase Storage
 * that names the latest version, and compares that version with the installed one. A prompt is
 * allowed at most once per 24 hours, using a timestamp kept in the cache under
 * "LastVersionUpdateShown".
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Amp.Caching;
using Amp.Forms.Ioc;
using ZalraLin.Client.Extensions;
using Firebase.Storage;
using Xamarin.Essentials;

namespace ZalraLin.Core.Services.Impl
{
    public class VersionService : IVersionService
    {
        private const string _storageBucket = "<firebase-storage-bucket>";
        private const string _storageFolder = "version";
        private const string _storageFileName = "latestversion.json";

        private readonly HttpClient _client;
        private readonly FirebaseStorage _firebaseStorage;

        /// <summary>
        /// Minimum gap between two update prompts; compared against fractional hours.
        /// </summary>
        private const int HoursToWaitBeforeShowingUpdateMessageAgain = 24;

        public VersionService()
        {
            // Registers this launch with Xamarin.Essentials version tracking, which supplies
            // VersionTracking.CurrentVersion used below.
            VersionTracking.Track();

            _client = new HttpClient();
            _client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            _client.Timeout = TimeSpan.FromSeconds(60);

            _firebaseStorage = new FirebaseStorage(_storageBucket);
        }

        /// <summary>
        /// First resolves the storage file's download URL, then fetches it through the client's
        /// GetLatestVersion extension. Returns the payload's LatestVersion on success, otherwise
        /// null.
        /// </summary>
        private async Task<string> GetLatestVersion()
        {
            var downloadedUrl =  await _firebaseStorage
                .Child(_storageFolder)
                .Child(_storageFileName)
                .GetDownloadUrlAsync();

            var result = await _client.GetLatestVersion(downloadedUrl);

            return result.IsSuccessful ? result.Payload.LatestVersion : null;
        }

        private async Task<bool> IsLatestVersionInstalled()
        {
            var latestVersion = await GetLatestVersion();

            // An unknown latest version counts as up to date, so no prompt is shown.
            if (String.IsNullOrEmpty(latestVersion))
                return true;

            var latestVersionVersion = new Version(latestVersion);
            var currentVersionVersion = new Version(VersionTracking.CurrentVersion);

            // Remote version equal to or older than the installed one means up to date. For
            // example, remote "1.4.0" against installed "1.3.2" compares greater than zero, so
            // this returns false.
            return latestVersionVersion.CompareTo(currentVersionVersion) <= 0;
        }

        /// <summary>
        /// Returns true only when a newer version exists and no prompt was recorded within the last
        /// 24 hours. Each true result stamps the current time first.
        /// </summary>
        public async Task<bool> ShouldShowUpdate()
        {
            var isLatestVersionInstalled = await IsLatestVersionInstalled();

            if (isLatestVersionInstalled)
                return false;
            
            var cacheService = AppContainer.Resolve<ICacheService>();
            var lastVersionUpdatedShown = await cacheService.Get<DateTime?>("LastVersionUpdateShown");

            // First prompt ever: record the time and show it.
            if (lastVersionUpdatedShown == null)
            {
                await cacheService.Set<DateTime>("LastVersionUpdateShown", DateTime.Now);
                return true;
            }

            var hoursSinceLastShown = DateTime.Now.Subtract(lastVersionUpdatedShown.Value).TotalHours;

            // For example, a prompt 30 hours ago gives 30 >= 24, so the stamp is refreshed and
            // true is returned; 10 hours ago returns false.
            if (hoursSinceLastShown >= HoursToWaitBeforeShowingUpdateMessageAgain)
            {
                await cacheService.Set<DateTime>("LastVersionUpdateShown", DateTime.Now);
                return true;
            }

            return false;
        }
    }
}
