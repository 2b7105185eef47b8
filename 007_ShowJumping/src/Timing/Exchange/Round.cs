/*
 * A serializable exchange round: an id, a name that defaults to empty, and a separate
 * RoundSettings for each instance.
 */
using System;
using ShowJumping.Timing.Competition;


namespace ShowJumping.Timing.Exchange
{
    [Serializable()]
    public class Round
    {
        public Round()
        { }



        public int RideId { get; set; }
        public string Name { get; set; } = "";

        public RoundSettings Settings { get; set; } = new RoundSettings();

    }
}
