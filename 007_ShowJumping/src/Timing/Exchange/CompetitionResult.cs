/*
 * Extends the exchange Competition with a list of entry results. The constructor starts the list
 * empty after the base initializers run, so ToString can read its Count.
 */
using System;

using System.Collections.Generic;

namespace ShowJumping.Timing.Exchange
{
    [Serializable()]
    public class CompetitionResult : Competition
    {
        /// <summary>
        /// List of results
        /// </summary>
        public List<EntryResult> Resultlist { get; set; }

        public CompetitionResult()
            : base()
        {
            this.Resultlist = new List<EntryResult>();
        }

        public override string ToString()
        {
            return "Competition id" + this.RideId + ", " + this.Resultlist.Count + " in results.";
        }

    }
}
