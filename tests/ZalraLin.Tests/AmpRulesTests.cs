/*
 * Amp's HTTP and cache layers are tested on their own, with no app running.
 * ServerResult.FromResponse is fed hand-built responses, a client from HttpClientFactory with a
 * CachingHandler is pointed at an address nothing answers, and FileCacheService is written by one
 * instance and read back by another on the same folder.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Amp.Caching;
using Amp.Http;
using Xunit;

namespace ZalraLin.Tests
{
    // Amp's rules under every server call and every restart: status mapping, "not connected", the persistent cache.
    public class AmpRulesTests
    {
        /// <summary>
        /// The body is always sent as StringContent, so the default empty body still gives the
        /// response a content.
        /// </summary>
        private static Task<ServerResult<string>> Result(HttpStatusCode status, string body = "") =>
            ServerResult.FromResponse<string>(new HttpResponseMessage(status) { Content = new StringContent(body) });

        [Fact]
        public async Task ServerResult_is_successful_for_2xx_only_unauthorized_for_401_and_reads_json_payloads()
        {
            // The JSON string "token" is read back as token. A 202 also counts as success. A 204,
            // or a body that is not JSON, gives a null payload, and a 304 is not successful.
            var ok = await Result(HttpStatusCode.OK, "\"token\"");
            Assert.True(ok.IsSuccessful);
            Assert.Equal("token", ok.Payload);
            Assert.True((await Result(HttpStatusCode.Accepted, "\"temp\"")).IsSuccessful);
            Assert.Null((await Result(HttpStatusCode.NoContent)).Payload);
            Assert.Null((await Result(HttpStatusCode.OK, "not json")).Payload);
            var notModified = await Result(HttpStatusCode.NotModified);
            Assert.False(notModified.IsSuccessful);
            var unauthorized = await Result(HttpStatusCode.Unauthorized, "\"no\"");
            // A 401 is marked unauthorized, and its payload stays null even though the body is
            // valid JSON.
            Assert.True(unauthorized.IsUnauthorized);
            Assert.Null(unauthorized.Payload);
        }

        [Fact]
        public async Task An_unreachable_server_is_503_with_its_exception()
        {
            // A new GUID folder gives each test its own cache files.
            var folder = Path.Combine(Path.GetTempPath(), "zalralin-tests", Guid.NewGuid().ToString("N"));
            using (var client = HttpClientFactory.Create(new HttpClientHandler(), new CachingHandler(new FileCacheService(folder))))
            {
                // The test expects the connection to loopback port 9 to fail. That failure comes
                // back as a 503 result that keeps the HttpRequestException and a message; the call
                // does not throw.
                var result = await ServerResult.FromResponse(await client.PostJson("http://127.0.0.1:9/GoCampingAccount/Login"));

                Assert.Equal(HttpStatusCode.ServiceUnavailable, result.StatusCode);
                Assert.IsType<HttpRequestException>(result.Exception);
                Assert.False(string.IsNullOrEmpty(result.ErrorMessage));
            }
        }

        [Fact]
        public async Task The_cache_is_read_back_by_a_new_instance_after_a_restart()
        {
            var folder = Path.Combine(Path.GetTempPath(), "zalralin-tests", Guid.NewGuid().ToString("N"));
            var cache = new FileCacheService(folder);
            await cache.Set("sc_auth", "session");
            await cache.Set("TutorialShown", true);
            await cache.Set("UserEmail", "a@b.c");
            await cache.Remove("UserEmail");

            // A second instance on the same folder sees the values only if the first one wrote
            // them to disk.
            var restarted = new FileCacheService(folder);
            Assert.Equal("session", await restarted.Get<string>("sc_auth"));
            Assert.True(await restarted.Get("TutorialShown", false));
            Assert.False(await restarted.Exists("UserEmail"));
            // A removed key no longer exists, and Get returns the default passed in.
            Assert.Equal("none", await restarted.Get("UserEmail", "none"));
            Directory.Delete(folder, true);
        }
    }
}
