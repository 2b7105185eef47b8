/*
 * One arena of a user: its id, the class it currently holds, and a running-time flag.
 */
using ShowJumping.Web.Exchange;

namespace ShowJumping.Web.Models
{
    public class ShowJumpingArena
    {
        public string ArenaId { get; set; }
        public Class Class { get; set; }
        public bool RunningTime { get; set; }
    }
}
