/*
 * Tests the live-results web API end to end through the shared in-process app. Each test starts
 * from a fresh user name, so data stored by other tests never shows up. The tests post riders and
 * classes through the API and the fixture helpers, then read the stored state back. They judge
 * each change by the X-Version header, which must move only when the served data really changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using ShowJumping.Web.Exchange;
using Xunit;

namespace ShowJumping.Web.Tests
{
    /// <summary>The rules the jobs rest on: versions, the origin gate, unknown users, riders first.</summary>
    public class RuleTests : IClassFixture<WebAppFixture>
    {
        private readonly WebAppFixture _app;
        private readonly HttpClient _client;

        /// <summary>
        /// xUnit builds a new instance for each test but passes in the same fixture, so the app
        /// starts once and each test gets its own client.
        /// </summary>
        public RuleTests(WebAppFixture app)
        {
            _app = app;
            _client = app.Client();
        }

        /// <summary>
        /// Reads the X-Version header from a GET on arena a1. Single() fails the test if the header
        /// is missing or sent more than once.
        /// </summary>
        private async Task<string> Version(string user, string what)
        {
            var response = await _client.GetAsync($"/api/users/{user}/arenas/a1/{what}");
            return response.Headers.GetValues("X-Version").Single();
        }

        /// <summary>
        /// Time is the whole seconds of ms, so 12_000 gives "12" and 14_000 gives "14". Two Ticking
        /// riders therefore differ only in their clock fields.
        /// </summary>
        private static CurrentRider Ticking(long ms) =>
            new CurrentRider { Bib = "9", Rider = "Ann", IsRunningTimeTicking = true, RunningTimeMs = ms, Time = (ms / 1000).ToString() };

        [Fact]
        public async Task RidersVersion_ChangesOnlyWhenTheRidersChange()
        {
            var user = WebAppFixture.NewName("ver");
            // A class is posted first so that the test can also check that posting riders leaves
            // the class version alone.
            await _client.PostAsJsonAsync($"/api/users/{user}/class", new Class { ArenaId = "a1", Name = "C" });
            await WebAppFixture.PostRiders(_client, user, "a1", Ticking(12_000));
            var first = await Version(user, "currentriders");
            var classVersion = await Version(user, "class");

            // the clock ran on between the sends: the same rider, no new version
            await WebAppFixture.PostRiders(_client, user, "a1", Ticking(14_000));
            Assert.Equal(first, await Version(user, "currentriders"));

            var changed = Ticking(15_000);
            // Faults is not a clock field, so this is a real change and must give a new version.
            changed.Faults = "4";
            await WebAppFixture.PostRiders(_client, user, "a1", changed);
            var second = await Version(user, "currentriders");
            Assert.NotEqual(first, second);
            Assert.Equal(classVersion, await Version(user, "class"));

            // a class without riders keeps the riders and their version
            await _client.PostAsJsonAsync($"/api/users/{user}/class", new Class { ArenaId = "a1", Name = "C2" });
            // Posting the new class does move the class version.
            Assert.NotEqual(classVersion, await Version(user, "class"));
            Assert.Equal(second, await Version(user, "currentriders"));
            var riders = await _client.GetFromJsonAsync<CurrentRider[]>($"/api/users/{user}/arenas/a1/currentriders");
            // The riders from the earlier post are still served, including the faults set after
            // the clock changes.
            Assert.Equal("4", riders.Single().Faults);
        }

        [Fact]
        public async Task RidersBeforeAnyClass_AreStoredAndServed()
        {
            var user = WebAppFixture.NewName("first");
            // No class was posted for this user before these riders.
            var response = await WebAppFixture.PostRiders(_client, user, "a1", Ticking(3_000));

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            // An unknown user's data reports "0" (see the next test), so any other value shows
            // that the riders were stored.
            Assert.NotEqual("0", await Version(user, "currentriders"));
            var riders = await _client.GetFromJsonAsync<CurrentRider[]>($"/api/users/{user}/arenas/a1/currentriders");
            Assert.Equal("Ann", riders.Single().Rider);
            // Ticking does not set this field, so the assertion checks that it is filled in by the
            // time the rider is served.
            Assert.NotNull(riders.Single().RunningReferenceUtcMs);
        }

        [Fact]
        public async Task UnknownUser_GetsAPageAndEmptyData()
        {
            var user = WebAppFixture.NewName("nobody");

            var page = await _client.GetAsync($"/users/{user}");
            Assert.Equal(HttpStatusCode.OK, page.StatusCode);
            Assert.Contains("No arena of this user has sent results.", await page.Content.ReadAsStringAsync());
            // The same page must also answer 200 when requested on the host that selects storage.
            Assert.Equal(HttpStatusCode.OK, (await _app.Client(WebAppFixture.StorageHost).GetAsync($"/users/{user}")).StatusCode);
            var data = await _client.GetAsync($"/api/users/{user}/arenas/a1/class");
            // Data that was never sent gives 204 with version "0" rather than a 404.
            Assert.Equal(HttpStatusCode.NoContent, data.StatusCode);
            Assert.Equal("0", data.Headers.GetValues("X-Version").Single());
        }

        [Fact]
        public async Task OriginKey_RefusesGetsWithoutTheHeaderAndLetsHealthAndPostsPass()
        {
            // The in-memory setting turns on the origin gate for this derived factory only. The
            // using block disposes the factory when the test ends.
            using var gated = WebAppFixture.With(_app, new Dictionary<string, string> { ["LiveResults:OriginKey"] = "k3y" });
            var client = gated.CreateClient();

            Assert.Equal(HttpStatusCode.Forbidden, (await client.GetAsync("/users")).StatusCode);
            // A key that is off by one character is refused just like a missing header.
            var wrong = new HttpRequestMessage(HttpMethod.Get, "/users") { Headers = { { "X-Origin-Key", "k3x" } } };
            Assert.Equal(HttpStatusCode.Forbidden, (await client.SendAsync(wrong)).StatusCode);
            var right = new HttpRequestMessage(HttpMethod.Get, "/users") { Headers = { { "X-Origin-Key", "k3y" } } };
            Assert.Equal(HttpStatusCode.OK, (await client.SendAsync(right)).StatusCode);
            // The health check and posts get through without the header; only other GETs are
            // gated.
            Assert.Equal(HttpStatusCode.OK, (await client.GetAsync("/health")).StatusCode);
            Assert.Equal(HttpStatusCode.OK, (await WebAppFixture.PostRiders(client, WebAppFixture.NewName("gate"), "a1")).StatusCode);
        }
    }
}
