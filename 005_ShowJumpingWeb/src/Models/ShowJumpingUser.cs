/*
 * An account held in memory, with its display flags and a list of arenas. GetArena looks an arena
 * up by id, ignoring case, and adds a new one when asked, so two callers asking for the same id
 * end up sharing one arena.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ShowJumping.Web.Models
{
    /// <summary>
    /// An account known in memory because its timing program sent a class or riders.
    /// </summary>
    public class ShowJumpingUser
    {
        public string Username { get; set; }
        public string DisplayName { get; set; }
        public bool IsDemo { get; set; }
        public bool IsLicenseExpired { get; set; }

        /// <summary>
        /// Each access should lock on this list itself, as GetArena does.
        /// </summary>
        internal readonly List<ShowJumpingArena> _arenas = new List<ShowJumpingArena>();

        public ShowJumpingArena GetArena(string arenaId, bool create)
        {
            // The lock makes the lookup and the add one step; without it, two threads could both
            // miss "A1" and add it twice.
            lock (_arenas)
            {
                var arena = _arenas.FirstOrDefault(a => string.Equals(a.ArenaId, arenaId, StringComparison.InvariantCultureIgnoreCase));
                // With create false, an id that is not found returns null and nothing is added.
                if (arena == null && create)
                {
                    arena = new ShowJumpingArena() { ArenaId = arenaId };
                    _arenas.Add(arena);
                }

                return arena;
            }
        }
    }
}
