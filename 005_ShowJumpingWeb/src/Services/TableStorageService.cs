/*
 * Reads user records from the Azure Table Storage table Users, caching them through FusionCache,
 * and creates random passwords with salted PBKDF2 hashes. Requests whose host counts as local skip
 * storage entirely and get null or an empty list. Each cache miss builds a fresh table client from
 * the TableStorage connection string. The health check keeps its own five-second entry, so /health
 * reflects the real table state within seconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.AspNetCore.Cryptography.KeyDerivation;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using ShowJumping.Web.Models;
using Microsoft.AspNetCore.Identity;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Auth;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage.RetryPolicies;
using Microsoft.WindowsAzure.Storage.Table;
using ShowJumping.Web.Exchange;
using ZiggyCreatures.Caching.Fusion;
using ShowJumping.Web.Resources;

namespace ShowJumping.Web.Services
{
    public class TableStorageService
    {

        private readonly IFusionCache _cache;
        /// <summary>
        /// Every user row sits under this one partition key, with the username as its row key.
        /// </summary>
        const string usersPartitionKey = "users";
        
        private Action<FusionCacheEntryOptions> _options;

        private readonly IConfiguration _configuration;

        public TableStorageService(IFusionCache cache, IConfiguration configuration)
        {
            _cache = cache;
            _configuration = configuration;
            // Sets only the duration for user lookups to ten minutes, so an edited user row can
            // take that long to show up.
            _options = o => { o.SetDuration(TimeSpan.FromMinutes(10)); };
        }

        public async Task<User> GetUserAsync(HttpContext httpContext, string username)
        {
            if (IsLocal(httpContext))
            {
                return null;
            }

            var usersTable = GetUsersTable();
            // One cache entry per username; a missing row yields null, which is cached like any
            // other result.
            var result = await _cache.GetOrSetAsync<User>($"TableStorageService_{username}", async _ =>
                {
                    var retrieveOperation = TableOperation.Retrieve<User>(usersPartitionKey, username);
                    var retrievedResult = await usersTable.ExecuteAsync(retrieveOperation);
                    return retrievedResult.Result as User;
                },
                _options);

            return result;
        }

        internal bool IsLocal(HttpContext httpContext)
        {
            // A host counts as local when, lowercased, it lacks the "showjumping." fragment, so
            // localhost or a bare IP address always counts as local.
            return !httpContext.Request.Host.Value.ToLower().Contains("showjumping.");
        }

        internal bool UsesStorage(HttpContext httpContext)
        {
            // Storage is used on non-local hosts and also on a local-looking host when
            // WEBSITE_SITE_NAME is set, a variable Azure App Service defines, so the health check
            // still probes storage there.
            return !IsLocal(httpContext) || !string.IsNullOrEmpty(
                Environment.GetEnvironmentVariable("WEBSITE_SITE_NAME"));
        }

        public async Task CheckStorageAsync()
        {
            // Cached for five seconds, so frequent health probes reach the table at most once per
            // interval. Fail-safe is off, so a failed probe throws instead of returning an older
            // true result.
            var exists = await _cache.GetOrSetAsync<bool>(
                "TableStorageService_health",
                async ct =>
                {
                    // No retries and a four-second limit make an unreachable store fail fast,
                    // inside the cache's five-second hard factory timeout.
                    var options = new TableRequestOptions()
                    {
                        RetryPolicy = new NoRetry(),
                        MaximumExecutionTime = TimeSpan.FromSeconds(4)
                    };
                    return await GetUsersTable().ExistsAsync(options, null, ct);
                },
                o => o.SetDuration(TimeSpan.FromSeconds(5)).SetFailSafe(false));
            if (!exists)
            {
                throw new InvalidOperationException("The Users table does not exist");
            }
        }

        public async Task<List<User>> GetAllUserAsync(HttpContext httpContext)
        {
            if (IsLocal(httpContext))
            {
                return new List<User>();
            }

            // The whole table is cached under one key for ten minutes, so new users appear in this
            // list only after the entry expires.
            var result = await _cache.GetOrSetAsync<List<User>>(
                $"TableStorageService_allusers",
                async _ =>
                {
                    var lst = new List<User>();
                    try
                    {
                        var usersTable = GetUsersTable();
                        var query = new TableQuery<User>();

                        TableContinuationToken token = null;
                        // Results arrive in segments; the loop follows continuation tokens until
                        // none is left, collecting every user row.
                        do
                        {
                            var segment = await usersTable.ExecuteQuerySegmentedAsync(query, token);
                            token = segment.ContinuationToken;
                            Console.WriteLine(
                                $"{segment.Results.Count} count, Toke {token != null}");
                            lst.AddRange(segment.Results);
                        } while (token != null);
                    }
                    catch (Exception)
                    {
                        throw;
                    }

                    return lst;
                },
                _options);
            return result;
        }

        private CloudTable GetUsersTable()
        {
            // Parses the connection string on every call, so a missing or malformed TableStorage
            // entry throws here on first use rather than at startup.
            var storageAccount =
                CloudStorageAccount.Parse(_configuration.GetConnectionString("TableStorage"));

            var tableClient = storageAccount.CreateCloudTableClient();
            var usersTable = tableClient.GetTableReference("Users");
            return usersTable;
        }


        /// <summary>
        /// Returns the plain password with a random 16-byte salt and a 32-byte PBKDF2 HMAC-SHA1
        /// hash over 10,000 iterations, both Base64-encoded. Checking a password means repeating
        /// these exact parameters with the decoded salt.
        /// </summary>
        public PasswordHolder GetRandomPassword()
        {
            var hold = new PasswordHolder();

            hold.Password = GenerateRandomPassword();

            byte[] salt = new byte[16];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(salt);
            }

            hold.Salt = Convert.ToBase64String(salt);
            hold.Hash = Convert.ToBase64String(
                KeyDerivation.Pbkdf2(hold.Password, salt, KeyDerivationPrf.HMACSHA1, 10_000, 32));

            return hold;
        }

        /// <summary>
        /// First inserts one character from each required class, then adds characters from randomly
        /// chosen classes until both the length and the distinct-character minimum are met. Example
        /// with the defaults: the four required characters come from four classes and are already
        /// distinct, so the loop adds exactly four more for a length of 8.
        /// </summary>
        public static string GenerateRandomPassword(PasswordOptions opts = null)
        {
            if (opts == null)
                opts = new PasswordOptions()
                {
                    RequiredLength = 8,
                    RequiredUniqueChars = 4,
                    RequireDigit = true,
                    RequireLowercase = true,
                    RequireNonAlphanumeric = true,
                    RequireUppercase = true,
                };
            string[] randomChars =
            {
                "ABCDEFGHJKLMNOPQRSTUVWXYZ", // uppercase 
                "abcdefghijkmnopqrstuvwxyz", // lowercase
                "0123456789" ,// digits
                "!@$?_-"  // nonalphanumeric
            };
            var chars = new List<char>();

            if (opts.RequireUppercase)
                chars.Insert(NextRandom(0, chars.Count),
                    randomChars[0][NextRandom(0, randomChars[0].Length)]);

            if (opts.RequireLowercase)
                chars.Insert(NextRandom(0, chars.Count),
                    randomChars[1][NextRandom(0, randomChars[1].Length)]);

            if (opts.RequireDigit)
                chars.Insert(NextRandom(0, chars.Count),
                    randomChars[2][NextRandom(0, randomChars[2].Length)]);

            if (opts.RequireNonAlphanumeric)
                chars.Insert(NextRandom(0, chars.Count),
                    randomChars[3][NextRandom(0, randomChars[3].Length)]);

            for (int i = chars.Count; i < opts.RequiredLength ||
                                      chars.Distinct().Count() < opts.RequiredUniqueChars; i++)
            {
                string rcs = randomChars[NextRandom(0, randomChars.Length)];
                chars.Insert(NextRandom(0, chars.Count), rcs[NextRandom(0, rcs.Length)]);
            }

            return new string(chars.ToArray());
        }

        private static int NextRandom(int minValue, int maxValue)
        {
            // Falls back to minValue when the range is empty, because GetInt32 throws when both
            // bounds are equal.
            return maxValue > minValue ? RandomNumberGenerator.GetInt32(minValue, maxValue) : minValue;
        }
    }

    /// <summary>
    /// Holds the plain password next to the Base64 salt and hash that GetRandomPassword derived
    /// from it.
    /// </summary>
    public class PasswordHolder
    {
        public string Password
        {
            get;
            set;
        }

        public string Salt
        {
            get;
            set;
        }

        public string Hash { get; set; }
    }
}
