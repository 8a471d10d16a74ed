// Stands in for the ZalraLin backend (not to be had): the host, request plumbing, tokens, images and Firebase storage objects.
using System;
using System.Collections.Concurrent;
using System.IdentityModel.Tokens.Jwt;
using System.IO;
using System.Linq;
using System.Security.Claims;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;
using ZalraLin.Client.Models;

namespace ZalraLin.Api
{
    public sealed partial class ApiServer : IAsyncDisposable
    {
        private readonly WebApplication _app;

        private ApiServer(WebApplication app, string url)
        {
            _app = app;
            Url = url;
            using (var seed = new StreamReader(typeof(ApiServer).Assembly.GetManifestResourceStream("ZalraLin.Api.seed.json")))
            {
                Data = JsonConvert.DeserializeObject<ApiData>(seed.ReadToEnd());
            }

            Storage = new ConcurrentDictionary<string, byte[]>();
            Storage["version/latestversion.json"] = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new StoreLatestVersion { LatestVersion = Data.LatestVersion }));
            foreach (var language in new[] { "en", "fr" })
            {
                foreach (var mode in new[] { "", "_hasaccount", "_hascouponbook" })
                {
                    var name = $"banner/banner_{language}{mode}.png";
                    Storage[name] = Png.Solid(name, 64, 16);
                }
            }

            _app.MapMethods("/images/{**path}", new[] { "GET", "HEAD" }, (string path) =>
                path.EndsWith(".svg") ? Results.Text(Png.Svg(path), "image/svg+xml")
                : path.EndsWith(".png") ? Results.Bytes(Png.Solid(path, 8, 8), "image/png")
                : Results.NotFound());
            _app.MapMethods("/storage/{**path}", new[] { "GET", "HEAD" }, (string path) =>
                Storage.TryGetValue(Uri.UnescapeDataString(path), out var bytes)
                    ? Results.Bytes(bytes, path.EndsWith(".json") ? "application/json" : path.EndsWith(".png") ? "image/png" : "application/octet-stream")
                    : Results.NotFound());

            Map("POST", "GoCamping/GetToken", c => Json(Tokens.Issue("api", TimeSpan.FromHours(1))), true);
            MapAccounts();
            MapSearch();
            MapCoupons();
        }

        public ApiData Data { get; }

        public ConcurrentDictionary<string, byte[]> Storage { get; }

        public string Url { get; }

        public static async Task<ApiServer> StartAsync(string url = "http://localhost:5080")
        {
            var builder = WebApplication.CreateSlimBuilder();
            builder.WebHost.UseUrls(url);
            builder.Logging.ClearProviders();
            var server = new ApiServer(builder.Build(), url);
            await server._app.StartAsync();
            return server;
        }

        public Task WaitForShutdownAsync() => _app.WaitForShutdownAsync();

        public async ValueTask DisposeAsync()
        {
            await _app.StopAsync();
            await _app.DisposeAsync();
        }

        // Every API route needs the Bearer API token (except GetToken); handlers run one at a time over the data.
        private void Map(string method, string path, Func<Call, IResult> handler, bool open = false)
        {
            _app.MapMethods("/" + path, new[] { method }, async (HttpContext http) =>
            {
                var call = new Call(http, await new StreamReader(http.Request.Body).ReadToEndAsync(), Data);
                if (!open && Tokens.Read(call.Header("Authorization")?.Replace("Bearer ", string.Empty), "api") == null)
                {
                    return Status(401);
                }
                try
                {
                    lock (Data)
                    {
                        return handler(call);
                    }
                }
                catch (JsonException)
                {
                    return Status(400);
                }
            });
        }

        private static IResult Json(object value, int status = 200) => Results.Content(JsonConvert.SerializeObject(value), "application/json", Encoding.UTF8, status);

        private static IResult Status(int status) => Results.StatusCode(status);

        private static bool Same(string a, string b) => string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);

        private static bool Has(string text, string part) => text?.IndexOf(part.Trim(), StringComparison.OrdinalIgnoreCase) >= 0;

        private static bool IsEmail(string email) => email != null && System.Text.RegularExpressions.Regex.IsMatch(email.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        private static T Clone<T>(T value) => JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(value));

        private sealed class Call
        {
            private readonly HttpContext _http;

            public Call(HttpContext http, string body, ApiData data)
            {
                _http = http;
                Body = body;
                Data = data;
            }

            public string Body { get; }

            public ApiData Data { get; }

            public string BaseUrl => $"{_http.Request.Scheme}://{_http.Request.Host}/";

            // The signed-in, enabled account of the sc_auth session token, or null.
            public Account User
            {
                get
                {
                    var id = Tokens.Read(Header("sc_auth"), "session")?.FindFirst("account")?.Value;
                    return Data.Accounts.FirstOrDefault(a => a.Id == id && !a.Disabled);
                }
            }

            public string Header(string name) => _http.Request.Headers[name].FirstOrDefault();

            public string Query(string name) => _http.Request.Query[name].FirstOrDefault();

            public T Read<T>() => string.IsNullOrWhiteSpace(Body) ? default : JsonConvert.DeserializeObject<T>(Body);
        }

        // API, session and pending-Facebook tokens are signed by the server; credential tokens by the app's shared key (see JwtHelper).
        private static class Tokens
        {
            private static readonly SymmetricSecurityKey ServerKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes("ZalraLin API stand-in server signing key (HS256)"));
            private static readonly SymmetricSecurityKey AppKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes("ZalraLin app credentials signing key (HS256)"));

            public static string Issue(string audience, TimeSpan life, params Claim[] claims)
            {
                var token = new JwtSecurityToken("ZalraLin.Api", audience, claims.Append(new Claim("jti", Guid.NewGuid().ToString("N"))),
                    DateTime.UtcNow, DateTime.UtcNow.Add(life), new SigningCredentials(ServerKey, SecurityAlgorithms.HmacSha256));
                return new JwtSecurityTokenHandler().WriteToken(token);
            }

            public static ClaimsPrincipal Read(string token, string audience, bool fromApp = false)
            {
                try
                {
                    return new JwtSecurityTokenHandler().ValidateToken(token, new TokenValidationParameters
                    {
                        ValidIssuer = fromApp ? "ZalraLin.App" : "ZalraLin.Api",
                        ValidAudience = audience,
                        IssuerSigningKey = fromApp ? AppKey : ServerKey
                    }, out _);
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }
    }
}
