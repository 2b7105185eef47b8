/*
 * Keeps the live state of each user's arenas in process memory: the class a device sent, its
 * current riders and the times each last changed. Class posts go through OnClassReceived and rider
 * lists through OnRidersReceived; both find or create the user and arena, stamp running-time
 * references on riders and record DateTime.Now as the change time. Readers poll GetPing or the two
 * version methods, which turn those times into tick counts, and fetch data through GetClass or
 * GetArenas. The user list is static, so every instance shares it, and it lasts only as long as
 * the process.
 */
using ShowJumping.Web.Exchange;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using ShowJumping.Web.Models;
using System.Text.Json;

namespace ShowJumping.Web.Services
{
    public class ArenaStorageService
    {
        /// <summary>
        /// Writers never change this list in place; they replace it with the result of Add or
        /// Remove, so anyone already enumerating the old list keeps a consistent snapshot.
        /// </summary>
        private static ImmutableList<ShowJumpingUser> _users { get; set; } =
            ImmutableList<ShowJumpingUser>.Empty;

        public ArenaStorageService()
        {
        }

        public void OnClassReceived(
            string username,
            string password,
            string arenaId,
            Class klasse)
        {
            // Posting a class creates the user and arena on first contact.
            var user = GetUser(username, true);
            var storedArena = user.GetArena(arenaId, true);
            // A class resent without riders keeps the stored riders and their change time, so
            // pollers see no rider change. A class that brings riders gets fresh references and a
            // new rider timestamp. With no stored class and no riders, both stay unset.
            if (storedArena.Class != null && klasse.CurrentRiders == null)
            {
                // keep current riders and last current rider changed,
                // old classViewModel apps don't send one...
                klasse.CurrentRiders = storedArena.Class.CurrentRiders;
                klasse.LastCurrentRidersChanged = storedArena.Class.LastCurrentRidersChanged;
            }
            else if (klasse.CurrentRiders != null)
            {
                SetRunningReference(klasse.CurrentRiders);
                klasse.LastCurrentRidersChanged = DateTime.Now;
            }

            // The class timestamp moves on every post, even with identical content, so
            // GetClassVersion changes each time.
            klasse.LastClassChanged = DateTime.Now;
            storedArena.Class = klasse;
            storedArena.RunningTime = klasse.RunningTime;
        }

        public string GetClassVersion(string username, string arenaId)
        {
            var storedClass = GetClass(username, arenaId, false);
            // Ticks of the local time of the last class post, or "0" when the user, arena or class
            // is missing; a different string means a newer post.
            return $"{storedClass?.LastClassChanged.Ticks ?? 0}";
        }

        public string GetCurrentRidersVersion(string username, string arenaId)
        {
            var storedClass = GetClass(username, arenaId, false);
            return $"{storedClass?.LastCurrentRidersChanged.Ticks ?? 0}";
        }

        /// <summary>
        /// Returns a new list, so changes to it never reach the shared store.
        /// </summary>
        internal List<ShowJumpingUser> GetUsers()
        {
            return _users.ToList();
        }

        internal List<ShowJumpingArena> GetArenas(string username)
        {
            var lst = new List<ShowJumpingArena>();
            var user = GetUser(username, false);
            if (user != null)
            {
                lst.AddRange(user._arenas);
            }

            return lst;
        }

        public bool OnRidersReceived(
            string username,
            string password,
            string arenaId,
            CurrentRider[] currentRiders)
        {
            var user = GetUser(username, true);
            var storedArena = user.GetArena(arenaId, true);

            // References are stamped before storing, and the comparison below strips them from
            // both sides, so the stamp itself never counts as a change.
            SetRunningReference(currentRiders);
            // riders may come before any class (e.g. after a restart of this server)
            storedArena.Class ??= new Class() { ArenaId = arenaId };

            // the run ticks on the device between sends; the rider only counts as
            // changed when something else about them changes, so storing and
            // pushing the same ones again would be pure waste
            if (JsonSerializer.Serialize(WithoutRunningReference(storedArena.Class.CurrentRiders))
                == JsonSerializer.Serialize(WithoutRunningReference(currentRiders)))
            {
                return false;
            }

            // Stores the incoming array with its fresh references; returning true tells the caller
            // the riders really changed.
            storedArena.Class.CurrentRiders = currentRiders;
            storedArena.Class.LastCurrentRidersChanged = DateTime.Now;
            return true;
        }

        /// <summary>
        /// Builds clones for comparison only. It drops the reference and, for a ticking rider, the
        /// elapsed time and Time text, which differ on every send. A null array gives null and null
        /// entries stay null, so both sides still serialize to matching JSON.
        /// </summary>
        private static CurrentRider[] WithoutRunningReference(CurrentRider[] riders)
        {
            return riders?
                .Select(r =>
                {
                    if (r == null)
                    {
                        return null;
                    }

                    var copy = r.Clone();
                    copy.RunningReferenceUtcMs = null;
                    if (copy.IsRunningTimeTicking)
                    {
                        copy.RunningTimeMs = null;
                        copy.Time = null;
                    }

                    return copy;
                })
                .ToArray();
        }

        /// <summary>
        /// Turns a ticking rider's RunningTimeMs into an absolute Unix millisecond instant: for a
        /// countdown, when it reaches zero; otherwise, when the run started. Example: at now
        /// 1,000,000 with 12,000 ms elapsed counting up, the result is 988,000; counting down with
        /// 12,000 ms left, it is 1,012,000. Riders that are not ticking or have no time get null.
        /// LegacyRunningTime later measures against this instant with the current clock.
        /// </summary>
        private static void SetRunningReference(CurrentRider[] currentRiders)
        {
            var now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            if (currentRiders != null)
            {
                foreach (var rider in currentRiders)
                {
                    if (rider == null)
                    {
                        continue;
                    }

                    rider.RunningReferenceUtcMs = rider.IsRunningTimeTicking && rider.RunningTimeMs.HasValue
                        ? rider.TicksDown
                            ? now + rider.RunningTimeMs.Value
                            : now - rider.RunningTimeMs.Value
                        : null;
                }
            }
        }

        private ShowJumpingUser GetUser(string username, bool createUser)
        {
            // Usernames match case-insensitively, so "ABC" and "abc" share one entry.
            var user =
                _users.FirstOrDefault(u => u.Username.Equals(username, StringComparison.InvariantCultureIgnoreCase));

            if (user == null && createUser)
            {
                user = new ShowJumpingUser()
                {
                    Username = username
                };
                _users = _users.Add(user);
            }

            return user;
        }

        /// <summary>
        /// Never creates a user; the flag only reaches GetArena for a user that already exists.
        /// </summary>
        public Class GetClass(string username, string arenaId, bool createIfDoesntExist)
        {
            var user = GetUser(username, false);
            if (user == null)
            {
                return null;
            }

            var arena = user.GetArena(arenaId, createIfDoesntExist);
            return arena?.Class;
        }

        public Ping GetPing(string username, string arenaId)
        {
            var storedClass = GetClass(username, arenaId, false);

            var response = new Ping()
            {
                Username = username,
                ArenaId = arenaId,
                ClassChanged = storedClass?.LastClassChanged.Ticks ?? 0,
                CurrentRiderChanged = storedClass?.LastCurrentRidersChanged.Ticks ?? 0
            };
            return response;
        }

        /// <summary>
        /// Matches the name exactly, unlike GetUser's case-insensitive lookup, so a differently
        /// cased name removes nothing.
        /// </summary>
        public void DeleteUser(string username)
        {
            var user = _users.FirstOrDefault(x => x.Username == username);
            if (user != null)
            {
                _users = _users.Remove(user);
            }
        }
    }
}
