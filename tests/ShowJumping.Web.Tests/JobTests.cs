using System;
using System.Linq;
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Cryptography.KeyDerivation;
using Microsoft.AspNetCore.Http.Connections;
using Microsoft.AspNetCore.SignalR.Client;
using ShowJumping.Web.Exchange;
using Xunit;

namespace ShowJumping.Web.Tests
{
    /// <summary>One test a job, through the whole app on Azurite.</summary>
    public class JobTests : IClassFixture<WebAppFixture>
    {
        private readonly WebAppFixture _app;

        public JobTests(WebAppFixture app)
        {
            _app = app;
        }

        [Fact]
        public async Task UsersList_ShowsLicensedExpiredAndDemoAccountsFromTheUsersTable()
        {
            string licensed = WebAppFixture.NewName("lic"), expired = WebAppFixture.NewName("exp"), demo = WebAppFixture.NewName("demo");
            // Licensed until 30 days ahead, and expired since yesterday. The demo user gets no row
            // in the users table.
            WebAppFixture.SaveUser(licensed, DateTime.UtcNow.AddDays(30));
            WebAppFixture.SaveUser(expired, DateTime.UtcNow.AddDays(-1));
            using var app = new WebAppFixture();
            var client = app.Client(WebAppFixture.StorageHost);
            foreach (var user in new[] { licensed, expired, demo })
            {
                (await client.PostAsJsonAsync($"/api/users/{user}/class", new Class { ArenaId = "a1", Name = "Class 1" })).EnsureSuccessStatusCode();
            }

            var root = await client.GetAsync("/");
            // The root path ends up at /users.
            Assert.Equal("/users", root.RequestMessage.RequestUri.AbsolutePath);

            // Split at each table row; Single then requires every user to appear in exactly one
            // row.
            var rows = (await client.GetStringAsync("/users")).Split("<tr>");
            Assert.Contains("Licensed", rows.Single(r => r.Contains(licensed)));
            Assert.Contains("Name of " + licensed, rows.Single(r => r.Contains(licensed)));
            Assert.Contains("Licence expired", rows.Single(r => r.Contains(expired)));
            Assert.Contains("Demo", rows.Single(r => r.Contains(demo)));

            var details = await client.GetStringAsync($"/users/{licensed}");
            Assert.Contains($"/users/{licensed}/arenas/a1/judges", details);
            Assert.Contains("Licensed", details);
        }

        [Fact]
        public async Task ClassAndRiders_ArePushedToTheArenaPagesAndServedWithTheirVersion()
        {
            var user = WebAppFixture.NewName("live");
            var client = _app.Client();
            // The hub client has to go through the in-memory test server's handler, which carries
            // only HTTP requests, hence long polling.
            var connection = new HubConnectionBuilder()
                .WithUrl(new Uri(client.BaseAddress, "/hubs/competition"), o =>
                {
                    o.HttpMessageHandlerFactory = _ => _app.Server.CreateHandler();
                    o.Transports = HttpTransportType.LongPolling;
                })
                .Build();
            // TrySetResult completes on the first non-empty push. Empty pushes are ignored, and
            // later pushes do not throw.
            var pushed = new TaskCompletionSource<JsonElement>();
            connection.On<JsonElement>("CurrentRidersChanged", riders =>
            {
                if (riders.ValueKind == JsonValueKind.Array && riders.GetArrayLength() > 0)
                {
                    pushed.TrySetResult(riders);
                }
            });
            await connection.StartAsync();
            // The client joins the arena before posting, so the push for these riders cannot be
            // missed.
            await connection.InvokeAsync("JoinArena", user, "a1");

            (await client.PostAsJsonAsync($"/api/users/{user}/class",
                new Class { ArenaId = "a1", Password = "secret", Name = "Grand Prix" })).EnsureSuccessStatusCode();
            (await WebAppFixture.PostRiders(client, user, "a1", new CurrentRider { Bib = "9", Rider = "Ann" })).EnsureSuccessStatusCode();

            // The timeout makes a missing push fail the test instead of hanging it.
            var riders = await pushed.Task.WaitAsync(TimeSpan.FromSeconds(10));
            Assert.Equal("Ann", riders[0].GetProperty("rider").GetString());
            await connection.DisposeAsync();

            var ridersResponse = await client.GetAsync($"/api/users/{user}/arenas/a1/currentriders");
            // A version of "0" would mean no data; after the posts, both resources must report a
            // later version.
            Assert.NotEqual("0", ridersResponse.Headers.GetValues("X-Version").Single());
            Assert.Equal("9", (await ridersResponse.Content.ReadFromJsonAsync<CurrentRider[]>())[0].Bib);
            var classResponse = await client.GetAsync($"/api/users/{user}/arenas/a1/class");
            var klasse = await classResponse.Content.ReadFromJsonAsync<Class>();
            Assert.Equal("Grand Prix", klasse.Name);
            // The stored password is never sent back with the class.
            Assert.Null(klasse.Password);
            Assert.NotEqual("0", classResponse.Headers.GetValues("X-Version").Single());

            foreach (var page in new[] { "public", "judges", "onsite" })
            {
                // Every arena page starts its live connection with this user and arena.
                Assert.Contains("arenaLive(\"" + user + "\", \"a1\")", await client.GetStringAsync($"/users/{user}/arenas/a1/{page}"));
            }

            // The SignalR client script the pages load is served locally.
            Assert.Equal(HttpStatusCode.OK, (await client.GetAsync("/lib/signalr/signalr.min.js")).StatusCode);
        }

        [Fact]
        public async Task GeneratePassword_GivesThePasswordWithItsSaltAndPbkdf2Hash()
        {
            var holder = await _app.Client().GetFromJsonAsync<JsonElement>("/users/generatepassword");
            var password = holder.GetProperty("password").GetString();
            var salt = Convert.FromBase64String(holder.GetProperty("salt").GetString());

            Assert.True(password.Length >= 8);
            // The hash must be PBKDF2 with HMAC-SHA1, 10 000 iterations and 32 bytes over the
            // returned salt, base64-encoded.
            Assert.Equal(holder.GetProperty("hash").GetString(),
                Convert.ToBase64String(KeyDerivation.Pbkdf2(password, salt, KeyDerivationPrf.HMACSHA1, 10_000, 32)));
        }

        [Fact]
        public async Task Health_IsOkWithReachableStorageAnd503WithoutIt()
        {
            WebAppFixture.SaveUser(WebAppFixture.NewName("health"), DateTime.UtcNow);
            Assert.Equal("ok", await _app.Client().GetStringAsync("/health"));
            Assert.Equal("ok", await _app.Client(WebAppFixture.StorageHost).GetStringAsync("/health"));

            // The table endpoint points at a loopback port where no storage answers, so the health
            // check has to fail.
            using var unreachable = WebAppFixture.With(_app, new()
            {
                ["ConnectionStrings:TableStorage"] = "DefaultEndpointsProtocol=http;AccountName=devstoreaccount1;AccountKey="
                    + Convert.ToBase64String(new byte[64]) + ";TableEndpoint=http://127.0.0.1:9/devstoreaccount1",
            });
            var client = unreachable.CreateClient(new() { BaseAddress = new Uri(WebAppFixture.StorageHost) });
            var response = await client.GetAsync("/health");
            Assert.Equal(HttpStatusCode.ServiceUnavailable, response.StatusCode);
            // An unreachable store gives a 503 with a fixed plain-text body rather than an
            // exception page.
            Assert.Equal("storage unavailable", await response.Content.ReadAsStringAsync());
        }
    }
}
