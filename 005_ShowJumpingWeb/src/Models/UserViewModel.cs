/*
 * The view data of one user: names and licence flags, whether the request is local, and the user's
 * arenas.
 */
using System.Collections.Generic;

namespace ShowJumping.Web.Models
{
    public class UserViewModel
    {
        public string Username { get; set; }
        public bool IsLocal { get; set; }
        public string DisplayName { get; set; }
        public bool IsDemo { get; set; }
        public bool IsLicenseExpired { get; set; }
        /// <summary>
        /// The list has no setter, so it is filled by adding to it.
        /// </summary>
        public List<ShowJumpingArena> Arenas { get; } = new List<ShowJumpingArena>();
    }
}
