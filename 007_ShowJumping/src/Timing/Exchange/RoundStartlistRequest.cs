/*
 * A serializable request that names one round by its RideId; ToString gives a readable line
 * containing that id.
 */
using System;


namespace ShowJumping.Timing.Exchange
{
    [Serializable()]
    public class RoundStartlistRequest
    {
        public RoundStartlistRequest()
        { }

        /// <summary>
        /// Id of the Round
        /// </summary>
        public int RideId { get; set; }

        public override string ToString()
        {
            return "Request Round Startlist for round with id " + this.RideId;
        }

    }
}
