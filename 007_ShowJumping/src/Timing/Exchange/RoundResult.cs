/*
 * A round together with a list of entry results. The constructor starts the list empty, so
 * ToString can report the round id and the result count.
 */
using System;

using System.Collections.Generic;

namespace ShowJumping.Timing.Exchange
{
    [Serializable()]
    public class RoundResult : Round
    {
        /// <summary>
        /// List of results
        /// </summary>
        public List<EntryResult> Resultlist { get; set; }

        public RoundResult()
            : base()
        {
            this.Resultlist = new List<EntryResult>();
        }

        public override string ToString()
        {
            return "Round id " + this.RideId + ", " + this.Resultlist.Count+ " in resultlist";
        }
    }
}
