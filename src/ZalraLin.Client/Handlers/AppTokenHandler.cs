/*
 * Delegating handler that gives API requests a bearer token held in IJwtStorage. Before forwarding
 * any request other than the token request itself, it fetches a token when the stored one is
 * invalid. It then sets the Authorization header unless the caller has already set one. FetchToken
 * serializes fetches with a one-slot semaphore and rechecks validity inside it, so concurrent
 * requests lead to a single token call.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ZalraLin.Client.Security;
using ZalraLin.Settings;

namespace ZalraLin.Client.Handlers
{
    // Gets the API token from GoCamping/GetToken (through the inner handlers, so UserTokenHandler can refresh sc_auth) and sends it as Bearer.
    public class AppTokenHandler : DelegatingHandler
    {
        private const string TokenPath = "GoCamping/GetToken";

        private readonly IJwtStorage _jwtStorage;
        private readonly SemaphoreSlim _gate = new SemaphoreSlim(1, 1);

        public AppTokenHandler(IJwtStorage jwtStorage)
        {
            _jwtStorage = jwtStorage;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // Requests to the token path itself are forwarded without a token.
            if (!request.RequestUri.AbsolutePath.EndsWith(TokenPath))
            {
                if (!_jwtStorage.IsValid)
                {
                    await FetchToken(cancellationToken);
                }

                // If the fetch failed, the request still goes out, without an Authorization
                // header.
                if (_jwtStorage.IsValid && request.Headers.Authorization == null)
                {
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _jwtStorage.Token);
                }
            }

            return await base.SendAsync(request, cancellationToken);
        }

        private async Task FetchToken(CancellationToken cancellationToken)
        {
            await _gate.WaitAsync(cancellationToken);
            try
            {
                // Another caller may have stored a token while this one waited at the gate.
                if (_jwtStorage.IsValid)
                {
                    return;
                }

                using var request = new HttpRequestMessage(HttpMethod.Post, AppConfig.Instance.BaseAddress + TokenPath);
                // base.SendAsync skips this handler's own checks and goes straight to the inner
                // handlers.
                using var response = await base.SendAsync(request, cancellationToken);
                if (response.IsSuccessStatusCode)
                {
                    // The body is a JSON string literal, which is why it is deserialized to
                    // string.
                    _jwtStorage.Store(JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync(cancellationToken)));
                }
            }
            finally
            {
                _gate.Release();
            }
        }
    }
}
