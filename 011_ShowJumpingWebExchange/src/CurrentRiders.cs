/*
 * A serializable payload pairing an arena id and password with an array of CurrentRider entries,
 * the same element type as Class.CurrentRiders.
 */
using System;

namespace ShowJumping.Web.Exchange
{
    [Serializable]
    public class CurrentRiders
    {
        public string ArenaId { get; set; }
        public string Password { get; set; }
        public CurrentRider[] Riders { get; set; }

        public CurrentRiders()
        {

        }
    }
}
