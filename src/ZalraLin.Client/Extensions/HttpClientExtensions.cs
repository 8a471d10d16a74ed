/*
 * Wraps the app's server endpoints as HttpClient extension methods. Each method builds a relative
 * path, a query string or a JSON body, sends it, and converts the response into a ServerResult
 * through ToServerResult. The login methods work with UserTokenHandler through the cache. They
 * store a credential under a key before posting, because the handler reads that key and turns it
 * into a request header. On success they store the returned value as sc_auth and cache the profile
 * email. GetCampings maps a flat list of filter pairs onto the search body the server expects.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Amp.Caching;
using Amp.Http;
using Amp.Logging;
using ZalraLin.Client.Helpers;
using ZalraLin.Client.Models;
using ZalraLin.Client.Models.Requests;
using ZalraLin.Localization;

namespace ZalraLin.Client.Extensions
{
    public static class HttpClientExtensions
    {
        /// <summary>
        /// Backing field for Logger, filled on first access.
        /// </summary>
        private static ILogger _logger;

        public static Task<ServerResult> CreateAccount(this HttpClient client, string fullName, string password, string emailAddress)
        {
            var command = new CreateAccountRequest
            {
                FullName = fullName,
                Password = password,
                EmailAddress = emailAddress
            };

            return client.PostJson("GoCampingAccount/CreateAccount", command).ToServerResult();
        }

        public static Task<ServerResult<Profile>> GetCurrentProfile(this HttpClient client)
        {
            return client.GetAsync("GoCampingAccount/GetProfilInformation").ToServerResult<Profile>();
        }

		public static async Task<ServerResult<string>> Login(this HttpClient client, string userName, string password, ICacheService cacheService)
		{
			// The credentials are not sent in the body; they are packed into a token and cached as
			// sc_token, which UserTokenHandler adds as a header to the Login request below, so
			// this Set must finish before the post.
			var authToken = JwtHelper.GenerateToken(new LoginRequest
			{
				UserName = userName,
				Password = password
			});
			await cacheService.Set("sc_token", authToken);

			// No body is posted; the server reads the credentials from the sc_token header.
			var result = await client.PostJson("GoCampingAccount/Login").ToServerResult<string>();

			if (result.IsSuccessful)
			{
				await cacheService.Set("sc_auth", result.Payload); // Sauvegarder sc_auth pour future requête. 

				// Save email for coupon filter
				var profile = await client.GetCurrentProfile();
				// GetCurrentProfile runs after sc_auth is cached, so UserTokenHandler can attach
				// it to this request.
				if (profile.IsSuccessful)
				{
					await cacheService.Set("UserEmail", profile.Payload.EmailAddress);
				}
			}
            // Reached whether or not login succeeded, so the credential token does not stay in the
            // cache or go out with later logins.
            await cacheService.Remove("sc_token");

            return result;
		}

		public static async Task<ServerResult<string>> LoginWithFacebook(this HttpClient client, string accessToken, ICacheService cacheService)
		{
			// The Facebook access token travels as the sc_fb header, which UserTokenHandler adds
			// from this cache entry.
			await cacheService.Set("sc_fb", accessToken);

			var result = await client.PostJson("GoCampingAccount/FbLogin").ToServerResult<string>();

			if (result.IsSuccessful)
			{
				// Only a 200 OK response caches sc_auth and the email; any other successful status
				// is returned without changing the cache.
				if (result.StatusCode == System.Net.HttpStatusCode.OK)
				{
					await cacheService.Set("sc_auth", result.Payload); // Sauvegarder sc_auth pour future requête. 

					// Save email for coupon filter
					var profile = await client.GetCurrentProfile();
					if (profile.IsSuccessful)
					{
						await cacheService.Set("UserEmail", profile.Payload.EmailAddress);
					}
				}
			}

            await cacheService.Remove("sc_fb");

			return result;
		}

		public static async Task<ServerResult<string>> LoginWithApple(this HttpClient client, string fullName, string email, string token, string uniqueId, ICacheService cacheService)
		{
			// Unlike the other logins, the credentials go in the JSON body, so no temporary cache
			// key is needed.
			var result = await client.PostJson("GoCampingAppleSignIn/Login", new AppleSignInRequest { FullName = fullName, Email = email, Token = token, UniqueId = uniqueId }).ToServerResult<string>();

			if (result.IsSuccessful)
			{
				await cacheService.Set("sc_auth", result.Payload);
				// The Apple unique identifier is also kept for later use on this device.
				await cacheService.Set("AppleUserIdentifier", uniqueId);

				// Save email for coupon filter
				var profile = await client.GetCurrentProfile();
				if (profile.IsSuccessful)
				{
					await cacheService.Set("UserEmail", profile.Payload.EmailAddress);
				}
			}

			return result;
		}

		public static async Task<ServerResult<string>> EditUserName(this HttpClient client, string scAuth, string emailAddress, ICacheService cacheService)
		{
			// The supplied scAuth is cached first so UserTokenHandler sends it with the
			// EditUserName request.
			await cacheService.Set("sc_auth", scAuth);

			var response = await client.PostJson("GoCampingAccount/EditUserName", emailAddress).ToServerResult<string>();

			if (response.IsSuccessful && response.StatusCode == System.Net.HttpStatusCode.OK)
			{
				await cacheService.Set("sc_auth", response.Payload);
				await cacheService.Set("UserEmail", emailAddress);
			}
			else
			{
				// On any failure sc_auth is removed, so later requests go out without an sc_auth
				// header.
				await cacheService.Remove("sc_auth");
			}

			return response;
		}

		public static Task<ServerResult> ResetPassword(this HttpClient client, string userName, string apiUrl)
		{
            // apiUrl is joined directly to the path, so it must end with a slash; the user name
            // goes in the sc_userName header rather than the body.
            var request = new HttpRequestMessage(HttpMethod.Post, $"{apiUrl}GoCampingAccount/ResetPassword");
            request.Headers.Add("sc_userName", userName);

            return client.SendAsync(request).ToServerResult();
        }
			

		public static Task<ServerResult> EditProfile(this HttpClient client, string name, string password, string newPassword, string emailAddress)
		{
			// Passwords become tokens only when both are non-blank; otherwise they are sent as
			// given, so a name-only edit can leave them empty.
			if (!string.IsNullOrWhiteSpace(password) && !string.IsNullOrWhiteSpace(newPassword))
			{
				password = JwtHelper.GenerateTokenProfile(new EditProfileTokenRequest
				{
					UserName = emailAddress,
					Password = password
				});
				newPassword = JwtHelper.GenerateTokenProfile(new EditProfileTokenRequest
				{
					UserName = emailAddress,
					Password = newPassword
				});
			}

            return client.EditProfileOrDisableAccount(name, password, newPassword, emailAddress, false);
		}

		public static async Task<ServerResult> DisableAccount(this HttpClient client, string emailAddress)
		{
            // Disabling sends empty name and password fields, and only the email and the true flag
            // identify the request.
            return await client.EditProfileOrDisableAccount(string.Empty, string.Empty, string.Empty, emailAddress, true);
		}

		private static Task<ServerResult> EditProfileOrDisableAccount(this HttpClient client, string name, string password, string newPassword, string emailAddress, bool disableAccount)
		{
			var request = new EditProfileRequest
			{
				FullName = name,
				Password = password,
				NewPassword = newPassword,
				EmailAddress = emailAddress,
				DisableAccount = disableAccount
			};

			return client.PostJson("GoCampingAccount/EditProfil", request).ToServerResult();
		}

		public static Task<ServerResult<string>> GetCurrentCampaign(this HttpClient client)
		{
			return client.GetAsync("GoCampingCampaign/GetCurrentCampaign").ToServerResult<string>();
		}

		public static Task<ServerResult<CampingCard>> GetCampingDetails(this HttpClient client, string campingId, bool isAuthenticated)
		{
			// The endpoint is chosen by login state, for example GetCampingCardAuthenticated when
			// isAuthenticated is true.
			var url = isAuthenticated ? "GetCampingCardAuthenticated" : "GetCampingCard";

			return client.GetAsync($"GoCampingCard/{url}?campingId={campingId}").ToServerResult<CampingCard>();
		}

		public static Task<ServerResult<CampingCoupons[]>> GetCouponsByCamper(this HttpClient client)
		{
			return client.GetAsync("GoCampingCoupon/GetCouponsByCamper").ToServerResult<CampingCoupons[]>();
		}

		public static Task<ServerResult> HasCouponBook(this HttpClient client)
		{
			return client.GetAsync("GoCampingCoupon/HasCouponBook").ToServerResult();
		}

		public static async Task<ServerResult<DownloadedCoupon[]>> DownloadCoupons(this HttpClient client, IList<string> couponIds, string userEmail)
		{
			var request = new DownloadCouponRequest()
			{
				UserEmail = userEmail,
				CouponIds = couponIds.ToArray()
			};

			return await client.PostJson("GoCampingCoupon/DownloadCoupons", request).ToServerResult<DownloadedCoupon[]>();
		}

		public static async Task<ServerResult<CouponGuide>> GetCouponGuide(this HttpClient client)
		{
			var result = await client.GetAsync("GoCampingCoupon/GetCouponUserGuide").ToServerResult<CouponGuide>();
			// A successful guide with an empty title gets the localized default title; a null
			// payload is returned unchanged.
			if (result.IsSuccessful && result.Payload != null && string.IsNullOrEmpty(result.Payload.Title))
			{
				result.Payload.Title = Master.coupon_guide_title;
			}
			return result;
		}

		public static async Task<ServerResult<List<Partner>>> GetPartnerCoupons(this HttpClient client, bool isAuthenticated)
		{
			var url = isAuthenticated ? "GetAuthenticatedPartnerCoupons" : "GetNonAuthenticatedPartnerCoupons";

			return await client.GetAsync($"GoCampingCoupon/{url}").ToServerResult<List<Partner>>();
		}

		/// <summary>
		/// Created on first access and reused afterwards.
		/// </summary>
		public static ILogger Logger => _logger ?? (_logger = LoggerFactory.GetLogger("HttpClientExtensions"));

		/// <summary>
		/// Awaits the HTTP call, then lets ServerResult.FromResponse build the result from the
		/// response.
		/// </summary>
		public static async Task<ServerResult> ToServerResult(this Task<HttpResponseMessage> response)
		{
			return await ServerResult.FromResponse(await response);
		}

		public static async Task<ServerResult<T>> ToServerResult<T>(this Task<HttpResponseMessage> response)
		{
			return await ServerResult.FromResponse<T>(await response);
		}

		public static async Task<bool> CheckIsNotConnectedAndDisplayError(this ServerResult result, bool showError = true)
		{
			// A 503 returns true whether or not showError is set, and the alert is shown only when
			// showError is true; with showError false the second check returns true silently. Any
			// other status returns false.
			if (result.StatusCode == System.Net.HttpStatusCode.ServiceUnavailable & showError)
			{
				await UserDialogs.Instance.AlertAsync(Master.connectivity_error_message, Master.generic_error_title);
				return true;
			}

			if(result.StatusCode == System.Net.HttpStatusCode.ServiceUnavailable)
				return true;
			
			return false;
		}

		public static Task<ServerResult<LastMinuteOffer[]>> GetLastMinuteOffers(this HttpClient client)
		{
			return client.GetAsync("GoCampingOffer/GetLastMinuteOffers").ToServerResult<LastMinuteOffer[]>();
		}

        public static Task<ServerResult<PaymentAuthorization>> GetPaymentAuthorization(this HttpClient source)
        {
            return source.GetAsync("GoCampingPayment/GetPaymentAuthorization").ToServerResult<PaymentAuthorization>();
        }

        public static Task<ServerResult<Order>> CreateOrder(this HttpClient source, string authorizationId, string promoCode)
        {
            var createOrder = new
            {
                AuthorizationId = authorizationId,
                PromoCode = promoCode
            };

            return source.PostJson("GoCampingPayment/CreateOrder", createOrder).ToServerResult<Order>();
        }

		public static Task<ServerResult<ConfirmPayment>> ConfirmPayment(this HttpClient source, string authorizationId, string transactionNumber, string cardBrand, bool isSuccess)
		{
			var confirmPayment = new
			{
				AuthorizationId = authorizationId,
				TransactionNumber = transactionNumber,
				CardBrand = cardBrand,
				IsSuccess = isSuccess
			};

			return source.PostJson("GoCampingPayment/ConfirmPayment", confirmPayment).ToServerResult<ConfirmPayment>();
		}

        public static Task<ServerResult<CouponBookPrice>> GetPrice(this HttpClient client, string promoCode = "")
        {
            // With the default empty promo code the query becomes promoCode=, and any code is
            // escaped with Uri.EscapeDataString.
            return client.GetAsync($"GoCampingPayment/GetPrice?promoCode={Uri.EscapeDataString(promoCode)}").ToServerResult<CouponBookPrice>();
        }

		public static Task<ServerResult<PaymentStatus>> GetPaymentStatus(this HttpClient source, Guid authorizationId)
		{
            return source.GetAsync($"GoCampingPayment/GetPaymentStatus?authorizationId={authorizationId}").ToServerResult<PaymentStatus>();
		}

		public static Task<ServerResult<AutoCompleteSearch[]>> GetAutoCompleteSearch(this HttpClient client, string query)
		{
			return client.GetAsync($"GoCampingSearch/AutoComplete?searchQuery={Uri.EscapeDataString(query)}").ToServerResult<AutoCompleteSearch[]>();
		}

		public static Task<ServerResult<SearchCriterias>> GetSearchCriterias(this HttpClient client)
		{
			return client.GetAsync("GoCampingSearch/SearchCriterias").ToServerResult<SearchCriterias>();
		}

		public static Task<ServerResult<CouponResponse>> GetCampings(this HttpClient client
			, int pageIndex = 0
			, bool showAll = false
			, List<KeyValuePair<string, string>> filters = null
			, bool searchWithGoZalraLinOn = false
			, bool searchNearby = false
			, double? latitude = null
			, double? longitude = null
			, SearchRequestInfo searchRequest = null)
		{
			// A null filter list is replaced with an empty one. When searchWithGoZalraLinOn is
			// set, the entry is added to the caller's list if one was passed.
			if (filters == null)
				filters = new List<KeyValuePair<string, string>>();

			if (searchWithGoZalraLinOn)
				filters.Add(new KeyValuePair<string, string>("moreFilters", Master.go_zalralin));

			// For paging to work, need to show AllResult for distance and/or facilities
			var shouldShowAll = (filters.Any() || searchRequest != null) || searchWithGoZalraLinOn || searchNearby;
			if (shouldShowAll)
			{
				showAll = true;
				pageIndex = 0;
			}

            // Repeated keys such as "activities" become lists. "electricity" and "campgroundType"
            // take only their first value, or an empty string when absent. Latitude and longitude
            // must both be non-null when searchNearby is true, because .Value throws otherwise.
            // Invariant culture formats 45.5 as "45.5" rather than "45,5". When no field type is
            // given, the literal text %22%22, the percent-encoded form of two double quotes, is
            // sent.
            var data = new
            {
                SelectedFacilities = filters.MatchingKey("activities"),
                SelectedElectricity = filters.FirstMatchingKey("electricity"),
                SelectedRatings = filters.MatchingKey("rating"),
                SelectedReadyToCamp = filters.MatchingKey("readyToCamp"),
                SelectedCampgroundTypes = filters.FirstMatchingKey("campgroundType"),
                SelectedMoreFilters = filters.MatchingKey("moreFilters"),
                Latitude = searchNearby ? latitude.Value.ToString(CultureInfo.InvariantCulture) : string.Empty, // Don't use '.ToString()' to avoid locale issue
                Longitude = searchNearby ? longitude.Value.ToString(CultureInfo.InvariantCulture) : string.Empty,
                Query = searchRequest == null ? string.Empty : searchRequest.Query,
                Field = string.IsNullOrEmpty(searchRequest?.FieldType) ? "%22%22" : searchRequest.FieldType // We need double quotes
            };

            // showAll is written as True or False in the query string.
            return client.PostJson($"GoCampingSearch/SearchCampingsResults?showAll={showAll}&pageIndex={pageIndex}", data).ToServerResult<CouponResponse>();
		}

		/// <summary>
		/// Returns a lazy sequence of every value whose key matches exactly, with case, in list
		/// order.
		/// </summary>
		private static IEnumerable<string> MatchingKey(this List<KeyValuePair<string, string>> filters, string key)
		{
			return filters.Where(filter => filter.Key == key)
				.Select(filter => filter.Value);
		}

		private static string FirstMatchingKey(this List<KeyValuePair<string, string>> filters, string key)
		{
			// FirstOrDefault on a KeyValuePair yields a default pair with a null Value when
			// nothing matches, and ?? turns that into an empty string.
			return filters.FirstOrDefault(filter => filter.Key == key).Value ?? string.Empty;
		}

		public static Task<ServerResult<StoreLatestVersion>> GetLatestVersion(this HttpClient client, string uri)
		{
			// The uri is passed through unchanged, so it may be absolute.
			return client.GetAsync(uri).ToServerResult<StoreLatestVersion>();
		}
	}
}
