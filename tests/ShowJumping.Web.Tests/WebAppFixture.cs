/*
 * Starts the web app in process and gives the tests their helpers. These make clients for a chosen
 * host, derive a factory with extra settings, write users straight to development table storage,
 * make unique names and post riders. Tests use NewName to keep their data apart, PostRiders to
 * feed the API, and Client to read it back.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.WindowsAzure.Storage;
using ShowJumping.Web;
using ShowJumping.Web.Exchange;

namespace ShowJumping.Web.Tests
{
    /// <summary>
    /// The app as Program builds it, in process, on Azurite (UseDevelopmentStorage=true from
    /// appsettings.json). Requests with the Host x.showjumping.localhost use the storage.
    /// </summary>
    public class WebAppFixture : WebApplicationFactory<Program>
    {
        public const string StorageHost = "http://x.showjumping.localhost";

        /// <summary>
        /// The base address sets the Host of every request, which is how a client chooses between
        /// the default host and StorageHost.
        /// </summary>
        public HttpClient Client(string baseAddress = "http://localhost")
        {
            return CreateClient(new WebApplicationFactoryClientOptions { BaseAddress = new Uri(baseAddress) });
        }

        public static WebApplicationFactory<Program> With(WebApplicationFactory<Program> factory, Dictionary<string, string> settings)
        {
            // The in-memory source is added after the app's own sources, so its keys override the
            // same keys from appsettings.json.
            return factory.WithWebHostBuilder(b => b.ConfigureAppConfiguration((_, c) => c.AddInMemoryCollection(settings)));
        }

        /// <summary>
        /// InsertOrReplace means saving the same name twice overwrites the row. Every user goes
        /// into the single "users" partition with the name as row key. The async storage calls are
        /// blocked on.
        /// </summary>
        public static Models.User SaveUser(string username, DateTime validUntil)
        {
            var table = CloudStorageAccount.DevelopmentStorageAccount.CreateCloudTableClient().GetTableReference("Users");
            table.CreateIfNotExistsAsync().GetAwaiter().GetResult();
            var user = new Models.User { PartitionKey = "users", RowKey = username, DisplayName = "Name of " + username, ValidUntil = validUntil };
            table.ExecuteAsync(Microsoft.WindowsAzure.Storage.Table.TableOperation.InsertOrReplace(user)).GetAwaiter().GetResult();
            return user;
        }

        /// <summary>
        /// The first 8 hex characters of a GUID make names such as "ver" plus 8 characters.
        /// </summary>
        public static string NewName(string prefix) => prefix + Guid.NewGuid().ToString("N").Substring(0, 8);

        public static Task<HttpResponseMessage> PostRiders(HttpClient client, string username, string arenaId, params CurrentRider[] riders)
        {
            // With no riders passed, params sends an empty Riders array.
            return client.PostAsJsonAsync($"/api/users/{username}/currentriders",
                new CurrentRiders { ArenaId = arenaId, Password = "pw", Riders = riders });
        }
    }
}
