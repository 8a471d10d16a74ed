/*
 * HTTP pipeline stage. It stores each successful GET response body under "http:" plus the URL, and
 * on a transport failure or timeout replays that body as a new 200 JSON response. When nothing is
 * cached, it records the exception on the request under ServerResult.ExceptionKey, and
 * ServerResult.FromResponse later reports it from there.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Amp.Caching;

namespace Amp.Http
{
    // Keeps the last successful GET body per URL; when the network fails, answers with it, else with 503 ServiceUnavailable.
    public class CachingHandler : DelegatingHandler
    {
        private readonly ICacheService _cacheService;

        public CachingHandler(ICacheService cacheService)
        {
            _cacheService = cacheService;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var isGet = request.Method == HttpMethod.Get;
            var key = "http:" + request.RequestUri;
            try
            {
                var response = await base.SendAsync(request, cancellationToken);
                if (isGet && response.IsSuccessStatusCode)
                {
                    // Reading the body buffers it, so callers can still read the same content
                    // afterwards.
                    await _cacheService.Set(key, await response.Content.ReadAsStringAsync(cancellationToken));
                }
                return response;
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException && !cancellationToken.IsCancellationRequested)
            {
                // Non-GET requests never use the cache and get the 503.
                var cached = isGet ? await _cacheService.Get<string>(key) : null;
                if (cached != null)
                {
                    return new HttpResponseMessage(HttpStatusCode.OK)
                    {
                        Content = new StringContent(cached, Encoding.UTF8, "application/json"),
                        RequestMessage = request
                    };
                }
                request.Options.Set(ServerResult.ExceptionKey, ex);
                return new HttpResponseMessage(HttpStatusCode.ServiceUnavailable) { RequestMessage = request };
            }
        }
    }
}
