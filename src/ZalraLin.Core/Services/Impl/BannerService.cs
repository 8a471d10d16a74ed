/*
 * Resolves a download URL for a banner image in Firebase Storage. The device UI language picks the
 * localized file, and the coupon mode picks the variant. GetBanner narrows the language to "en" or
 * "fr", builds the file name from one of three templates, and asks the storage client for the
 * file's URL. Any failure is logged and turned into a null result, so callers must handle null as
 * "no banner".
 */
using Amp.Logging;
using ZalraLin.Core.ViewModels.ItemsViewModel;
using Firebase.Storage;
using System;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace ZalraLin.Core.Services.Impl
{
    public class BannerService : IBannerService
    {
        /// <summary>
        /// Name templates below take the two-letter language code as {0}.
        /// </summary>
        private const string _storageBucket = "<firebase-storage-bucket>";
        private const string _storageFolder = "banner";
        private const string _storageFileName = "banner_{0}.png";
        private const string _storageFileNameWithAccount = "banner_{0}_hasaccount.png";
        private const string _storageFileNameWithCouponBook = "banner_{0}_hascouponbook.png";

        private readonly HttpClient _client;
        private readonly FirebaseStorage _firebaseStorage;
        private readonly ILogger _logger = LoggerFactory.GetLogger<BannerService>();

        public BannerService()
        {
            _client = new HttpClient();
            _client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            _client.Timeout = TimeSpan.FromSeconds(60);

            _firebaseStorage = new FirebaseStorage(_storageBucket);
        }

        /// <summary>
        /// Returns the banner's download URL, or null if the lookup throws.
        /// </summary>
        public async Task<string> GetBanner(CouponMode couponMode)
        {
            // Lower-cased so the comparisons below match "EN" as well as "en".
            var deviceLanguage = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower();

            if (!(deviceLanguage.Equals("en") || deviceLanguage.Equals("fr")))
            {
                _logger.Info($"Device language is set as '{deviceLanguage}'. Sending 'en' since '{deviceLanguage}' is not supported by the app.");
                deviceLanguage = "en";
            }

            // None uses the plain template and Buy uses the account variant; any other mode uses
            // the coupon-book variant. For example, Buy with language "fr" gives
            // "banner_fr_hasaccount.png", and None with "de" (mapped to "en") gives
            // "banner_en.png".
            var storageFile = string.Format(couponMode == CouponMode.None ? _storageFileName : couponMode == CouponMode.Buy ? _storageFileNameWithAccount : _storageFileNameWithCouponBook, deviceLanguage);

            try
            {
                return await _firebaseStorage
                  .Child(_storageFolder)
                  .Child(storageFile)
                  .GetDownloadUrlAsync();
            }
            catch (Exception ex)
            {
                // Swallowed so a missing banner file does not break the caller; execution falls
                // through to return null.
                _logger.Error(ex, "Exception while fetching the banner; probably no banner available");
            }

            return null;
        }
    }
}
