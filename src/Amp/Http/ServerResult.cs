/*
 * Turns an HttpResponseMessage into a result object. On failure, Fill copies the status code and
 * takes the error text from the exception CachingHandler left on the request, falling back to the
 * body and then to the reason phrase. The generic form also parses a successful, non-blank body
 * into Payload, and a parse failure makes the result unsuccessful by setting Exception. FromError
 * builds a 503 result directly from an exception.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Amp.Http
{
    public class ServerResult
    {
        /// <summary>
        /// Shared with CachingHandler, which sets it on requests that failed without a cached copy.
        /// </summary>
        internal static readonly HttpRequestOptionsKey<Exception> ExceptionKey = new HttpRequestOptionsKey<Exception>("Amp.Exception");

        public HttpStatusCode StatusCode { get; private set; }

        /// <summary>
        /// Any 2xx status with no exception counts, including 204. A 200 whose payload fails to
        /// parse does not.
        /// </summary>
        public bool IsSuccessful => (int)StatusCode >= 200 && (int)StatusCode <= 299 && Exception == null;

        public bool IsUnauthorized => StatusCode == HttpStatusCode.Unauthorized;

        public string ErrorMessage { get; private set; }

        public Exception Exception { get; private set; }

        public static async Task<ServerResult> FromResponse(HttpResponseMessage response)
        {
            return Fill(new ServerResult(), response, await response.Content.ReadAsStringAsync());
        }

        public static async Task<ServerResult<T>> FromResponse<T>(HttpResponseMessage response)
        {
            var body = await response.Content.ReadAsStringAsync();
            var result = Fill(new ServerResult<T>(), response, body);
            if (result.IsSuccessful && !string.IsNullOrWhiteSpace(body))
            {
                try
                {
                    result.Payload = JsonConvert.DeserializeObject<T>(body);
                }
                catch (JsonException exception)
                {
                    result.Exception = exception;
                    result.ErrorMessage = exception.Message;
                }
            }
            return result;
        }

        public static ServerResult FromError(Exception exception)
        {
            return new ServerResult { StatusCode = HttpStatusCode.ServiceUnavailable, Exception = exception, ErrorMessage = exception?.Message };
        }

        private static TResult Fill<TResult>(TResult result, HttpResponseMessage response, string body) where TResult : ServerResult
        {
            result.StatusCode = response.StatusCode;
            // Checked before Exception is set, so at this point it depends only on the status.
            if (!result.IsSuccessful)
            {
                Exception exception = null;
                response.RequestMessage?.Options.TryGetValue(ExceptionKey, out exception);
                result.Exception = exception;
                // A 503 from CachingHandler gives the HttpRequestException message. A 400 whose
                // body is {"error":"x"} gives that body, and a 404 with an empty body gives "Not
                // Found".
                result.ErrorMessage = exception?.Message ?? (string.IsNullOrWhiteSpace(body) ? response.ReasonPhrase : body);
            }
            return result;
        }
    }

    public class ServerResult<T> : ServerResult
    {
        public T Payload { get; internal set; }
    }
}
