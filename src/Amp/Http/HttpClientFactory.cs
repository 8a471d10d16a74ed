using System.Net.Http;

namespace Amp.Http
{
    public static class HttpClientFactory
    {
        // The first handler is the outermost; the last one wraps inner.
        public static HttpClient Create(HttpMessageHandler inner, params DelegatingHandler[] handlers)
        {
            var pipeline = inner;
            // Wired from the last handler inward, so Create(inner, a, b) gives a → b → inner.
            for (var i = handlers.Length - 1; i >= 0; i--)
            {
                handlers[i].InnerHandler = pipeline;
                pipeline = handlers[i];
            }
            return new HttpClient(pipeline);
        }
    }
}
