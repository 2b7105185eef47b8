/*
 * A serializable request carrying only the RideId of one competition; ToString renders it as a
 * readable line with that id.
 */
using System;


namespace ShowJumping.Timing.Exchange
{
    [Serializable()]
    public class CompetitionRequest
    {
        public CompetitionRequest()
        { }

        /// <summary>Id of the Competition</summary>
        public int RideId { get; set; }

        public override string ToString()
        {
            return "Request Competition with id " + RideId;
        }

    }
}
