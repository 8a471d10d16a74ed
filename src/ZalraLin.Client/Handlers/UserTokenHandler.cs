/*
 * Adds the app's custom auth headers to outgoing requests, chosen by the request path. Login gets
 * the cached sc_token, FbLogin gets the cached sc_fb, and every other path gets the cached
 * sc_auth. GetToken is the one exception and does not get sc_auth. A header the caller already set
 * is left as is. After a successful GetToken, it uses the returned API token to ask the server for
 * a new sc_auth value and caches it.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Amp.Caching;
using Amp.Http;
using Amp.Logging;
using ZalraLin.Settings;
using Newtonsoft.Json;

namespace ZalraLin.Client.Handlers
{
	public class UserTokenHandler : DelegatingHandler
	{
		private readonly ICacheService _cacheService;
		private readonly ILogger _logger = LoggerFactory.GetLogger<UserTokenHandler>();

		public UserTokenHandler(ICacheService cacheService)
		{
			_cacheService = cacheService;
		}

		protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
		{
			// Stays empty unless the third branch runs, so the refresh below happens only for
			// GetToken with a cached sc_auth.
			var authGuid = string.Empty;

			if (request.RequestUri.AbsolutePath.EndsWith("GoCampingAccount/Login") && !request.Headers.Contains("sc_token"))
			{
				var scToken = await _cacheService.Get<string>("sc_token");

				if (!string.IsNullOrWhiteSpace(scToken))
				{
					request.Headers.Add("sc_token", scToken);
				}
			}
			else if (request.RequestUri.AbsolutePath.EndsWith("GoCampingAccount/FbLogin"))
			{
				// Send the cached FB token, we use this token to validate request through custom API action filter.
				var fbToken = await _cacheService.Get<string>("sc_fb");

				if (!string.IsNullOrWhiteSpace(fbToken) && !request.Headers.Contains("sc_fb"))
				{
					request.Headers.Add("sc_fb", fbToken);
				}
			}
			else
			{
				// Get cached Authentication Token and Api Token
				authGuid = await _cacheService.Get<string>("sc_auth");

				if (!string.IsNullOrWhiteSpace(authGuid) && !request.RequestUri.AbsolutePath.EndsWith("GoCamping/GetToken") && !request.Headers.Contains("sc_auth"))
				{
					request.Headers.Add("sc_auth", authGuid);
				}
			}

			var response = await base.SendAsync(request, cancellationToken);

			// The refresh needs the API token from the GetToken body and the sc_auth value read
			// before sending.
			if (response.IsSuccessStatusCode && !string.IsNullOrEmpty(authGuid) && request.RequestUri.AbsolutePath.EndsWith("GoCamping/GetToken"))
			{
				var body = await response.Content.ReadAsStringAsync();
				await RefreshUserToken(JsonConvert.DeserializeObject<string>(body), authGuid, cancellationToken);
			}

			return response;
		}

		private async Task RefreshUserToken(string apiToken, string authGuid, CancellationToken cancellationToken)
		{
			try
			{
				// The cached email is serialized as a JSON string, quotes included, to form the
				// request body.
				var userName = JsonConvert.SerializeObject(await _cacheService.Get<string>("UserEmail"));

				var request = new HttpRequestMessage(HttpMethod.Post, $"{AppConfig.Instance.BaseAddress}GoCampingAccount/RefreshAuth");
				request.Content = new StringContent(userName, Encoding.UTF8, "application/json");
				request.Headers.Add("sc_auth", authGuid);
				request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", apiToken);

				// Calling base.SendAsync directly skips this handler's own header logic, so the
				// refresh request does not trigger another refresh.
				using var response = await base.SendAsync(request, cancellationToken);

				if (response.IsSuccessStatusCode)
				{
					var str = await response.Content.ReadAsStringAsync();
					var newAuthGuid = JsonConvert.DeserializeObject<string>(str);
					// Overwrite cached value sc_auth. 
					await _cacheService.Set("sc_auth", newAuthGuid);
				}
			}
			catch (Exception ex)
			{
				// Failures are logged and not rethrown, so the GetToken response still reaches the
				// caller and the old sc_auth stays cached.
				var serverResult = ServerResult.FromError(ex);

				_logger.Error(ex, $"Refresh Auth Error [{serverResult.ErrorMessage}]. Exception [{serverResult.Exception}]");
			}
		}
	}
}
