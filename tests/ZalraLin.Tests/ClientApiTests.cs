/*
 * Tests the client's API calls directly, without the app's pages, against the server held by
 * ApiFixture. Each test instance builds the app's container in its own new cache folder, then
 * resolves the cache and HttpClient the app uses. It checks login, account creation, search paging
 * and filters, and the session refresh through status codes, payloads and cache keys. The last
 * test rebuilds the container on the same folder to act like a restart.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Amp.Caching;
using Amp.Forms.Ioc;
using Xunit;
using ZalraLin.Api;
using ZalraLin.Client.Extensions;
using ZalraLin.Client.Models.Requests;
using ZalraLin.Core;
using ZalraLin.Settings;
using ZalraLin.Tests.Support;

namespace ZalraLin.Tests
{
    // The client library against the API stand-in: the rules the account and search jobs rest on.
    public class ClientApiTests : IClassFixture<ApiFixture>
    {
        private readonly ApiFixture _api;
        private readonly string _folder;
        private readonly ICacheService _cache;
        private readonly HttpClient _client;

        public ClientApiTests(ApiFixture api)
        {
            _api = api;
            // xUnit makes a new class instance per test, so each test gets a fresh GUID-named
            // folder and cached keys do not leak between tests.
            _folder = Path.Combine(api.CacheFolder, Guid.NewGuid().ToString("N"));
            (_cache, _client) = StartContainer(_folder);
        }

        // The app's cache and HttpClient as the program joins them: Amp's container with CoreModule.
        private static (ICacheService, HttpClient) StartContainer(string folder)
        {
            // The container must be built before anything is resolved, and the cache and
            // HttpClient come from the same build.
            AppContainer.Build(folder, CoreModule.InitCoreModule);
            return (AppContainer.Resolve<ICacheService>(), AppContainer.Resolve<HttpClient>());
        }

        [Fact]
        public async Task Login_caches_the_session_and_email_and_drops_the_credentials_token()
        {
            // A good login returns the session as payload and stores it under sc_auth.
            var result = await _client.Login("owner@zalralin.test", "Owner2026!", _cache);

            Assert.Equal(HttpStatusCode.OK, result.StatusCode);
            Assert.False(string.IsNullOrEmpty(result.Payload));
            Assert.Equal(result.Payload, await _cache.Get<string>("sc_auth"));
            Assert.Equal("owner@zalralin.test", await _cache.Get<string>("UserEmail"));
            // After login, no sc_token entry is left in the cache.
            Assert.False(await _cache.Exists("sc_token"));
            Assert.Equal("Olivia Owner", (await _client.GetCurrentProfile()).Payload.FullName);
        }

        [Fact]
        public async Task A_wrong_password_or_an_unknown_user_is_unauthorized_and_caches_nothing()
        {
            // A wrong password and an unknown user both get Unauthorized, and neither writes
            // anything to the cache.
            Assert.True((await _client.Login("owner@zalralin.test", "Wrong2026!", _cache)).IsUnauthorized);
            Assert.True((await _client.Login("nobody@zalralin.test", "Owner2026!", _cache)).IsUnauthorized);
            Assert.False(await _cache.Exists("sc_auth"));
            Assert.False(await _cache.Exists("UserEmail"));
            Assert.False(await _cache.Exists("sc_token"));
        }

        [Fact]
        public async Task CreateAccount_with_a_used_email_is_300_and_a_new_account_can_log_in()
        {
            // The email differs from an existing one only in letter case and is still rejected, so
            // email matching ignores case.
            var used = await _client.CreateAccount("Someone", "Secret2026!", "OWNER@zalralin.test");
            var created = await _client.CreateAccount("New Camper", "Secret2026!", "new@zalralin.test");

            // HttpStatusCode.Ambiguous is status 300.
            Assert.Equal(HttpStatusCode.Ambiguous, used.StatusCode);
            Assert.False(used.IsSuccessful);
            Assert.True(created.IsSuccessful);
            Assert.True((await _client.Login("new@zalralin.test", "Secret2026!", _cache)).IsSuccessful);
        }

        [Fact]
        public async Task GetCampings_pages_without_filters_and_builds_its_body_from_the_filter_keys_with_showAll()
        {
            var data = _api.Server.Data.Campgrounds;
            // For example, with 25 campgrounds and a page size of 10, lastPage is 24 / 10 = 2 and
            // that page holds 25 - 20 = 5.
            var lastPage = (data.Count - 1) / ApiServer.PageSize;
            var first = (await _client.GetCampings()).Payload;
            var last = (await _client.GetCampings(pageIndex: lastPage)).Payload;
            Assert.Equal(ApiServer.PageSize, first.Campings.Count);
            Assert.True(first.HasMoreResults);
            Assert.False(last.HasMoreResults);
            Assert.Equal(data.Count - lastPage * ApiServer.PageSize, last.Campings.Count);
            // The first and last pages share no campground.
            Assert.Empty(first.Campings.Select(c => c.ApiId).Intersect(last.Campings.Select(c => c.ApiId)));

            // Two rating keys mean either rating, while different keys must all hold, as the
            // expected query below shows.
            var filters = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("electricity", "30"),
                new KeyValuePair<string, string>("rating", "4"),
                new KeyValuePair<string, string>("rating", "5"),
                new KeyValuePair<string, string>("campgroundType", "private")
            };
            var filtered = (await _client.GetCampings(pageIndex: 1, filters: filters)).Payload;
            var expected = data.Where(g => g.Amps.Contains(30) && (g.Rating == "4" || g.Rating == "5") && g.Type == "private").Select(g => g.Id);
            Assert.NotEmpty(expected);
            Assert.Equal(expected.OrderBy(id => id), filtered.Campings.Select(c => c.ApiId).OrderBy(id => id));
            Assert.False(filtered.HasMoreResults);

            // The coupon search returns every campground with coupons in one response, more than a
            // page holds.
            var go = (await _client.GetCampings(pageIndex: 1, searchWithGoZalraLinOn: true)).Payload;
            Assert.Equal(data.Count(g => g.Coupons.Count > 0), go.Campings.Count);
            Assert.True(go.Campings.Count > ApiServer.PageSize);
            Assert.All(go.Campings, c => Assert.True(c.CouponsCount > 0));

            // A city search returns exactly that city's campgrounds.
            var city = (await _client.GetCampings(pageIndex: 1, searchRequest: new SearchRequestInfo { Query = "Lakeview", FieldType = "city" })).Payload;
            Assert.Equal(data.Count(g => g.City == "Lakeview"), city.Campings.Count);
            Assert.All(city.Campings, c => Assert.Equal("Lakeview", c.City));
        }

        [Fact]
        public async Task A_new_api_token_refreshes_the_session_through_RefreshAuth()
        {
            using (var bare = new HttpClient { BaseAddress = new Uri(AppConfig.Instance.BaseAddress) })
            {
                // Without the app's handlers, a request gets Unauthorized.
                Assert.Equal(HttpStatusCode.Unauthorized, (await bare.GetAsync("GoCampingSearch/SearchCriterias")).StatusCode);
            }
            await _client.Login("camper@zalralin.test", "Camper2026!", _cache);
            var before = await _cache.Get<string>("sc_auth");

            // A new API token store, as after an app restart: the first request fetches GoCamping/GetToken.
            var (cache, client) = StartContainer(_folder);
            var profile = await client.GetCurrentProfile();

            var after = await cache.Get<string>("sc_auth");
            Assert.False(string.IsNullOrEmpty(before));
            // After the first call with the new token store, the cached session is replaced.
            Assert.NotEqual(before, after);
            Assert.True(profile.IsSuccessful);
            Assert.Equal("camper@zalralin.test", profile.Payload.EmailAddress);
        }
    }
}
