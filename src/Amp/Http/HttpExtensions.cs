/*
 * Helpers that post JSON bodies and parse JSON responses with Newtonsoft.Json. The overload
 * without a body sends no content at all, so no JSON content type is sent.
 */
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Amp.Http
{
    public static class HttpExtensions
    {
        public static Task<HttpResponseMessage> PostJson(this HttpClient client, string url)
        {
            return client.PostAsync(url, null);
        }

        public static Task<HttpResponseMessage> PostJson(this HttpClient client, string url, object body)
        {
            return client.PostAsync(url, new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json"));
        }

        public static async Task<T> Deserialize<T>(this HttpResponseMessage response)
        {
            // Ignores the status code and parses whatever body came back.
            return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
        }
    }
}
