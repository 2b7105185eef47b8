/*
 * A round together with its starting entries. The constructor starts the list empty, so ToString
 * can report the round id and the number of starts.
 */
using System;

using System.Collections.Generic;

namespace ShowJumping.Timing.Exchange
{
    [Serializable()]
    public class RoundStartlist : Round
    {
        /// <summary>
        /// List of starts
        /// </summary>
        public List<Entry> Startlist { get; set; }

        public RoundStartlist()
            : base()
        {
            this.Startlist = new List<Entry>();
        }

        public override string ToString()
        {
            return "Round id " + this.RideId + ", " + this.Startlist.Count+ " in startlist";
        }
    }
}
