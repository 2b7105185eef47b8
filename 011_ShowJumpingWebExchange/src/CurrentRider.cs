/*
 * Live state of a rider on course. It adds phase, ranks, faults, time and total strings to the
 * competitor identity, plus running-clock fields.
 */
using System;

namespace ShowJumping.Web.Exchange
{
    [Serializable]
    public class CurrentRider : Competitor
    {
        public string Phase { get; set; }
        public string Rank { get; set; }
        public string TeamRank { get; set; }
        public string Faults { get; set; }
        public string TimeExceeding { get; set; }
        public string Time { get; set; }
        public string Total { get; set; }
        public bool IsRunningTimeTicking { get; set; }
        /// <summary>
        /// Nullable, so a rider can carry no running time at all.
        /// </summary>
        public long? RunningTimeMs { get; set; }
        public bool ShowMinutesAndSeconds { get; set; }
        public bool TicksDown { get; set; }
        public long? RunningReferenceUtcMs { get; set; }

        /// <summary>
        /// Shallow copy, but every field is a string, bool or nullable long, so the copy shares
        /// nothing mutable.
        /// </summary>
        public CurrentRider Clone()
        {
            return (CurrentRider)this.MemberwiseClone();
        }
    }
}
