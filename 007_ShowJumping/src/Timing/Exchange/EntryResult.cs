using System;
using ShowJumping.Timing.Competition;
using evdaro.Competition;


namespace ShowJumping.Timing.Exchange
{
    /// <summary>
    /// Extends an entry with its ranking, faults and time for one result list.
    /// </summary>
    [Serializable()]
    public class EntryResult : Entry
    {
        /// <summary>
        /// Rank
        /// </summary>
        public Rank Rank { get; set; }



        /// <summary>
        /// FEI Penalties (Faults)
        /// </summary>
        public decimal Faults { get; set; }

        /// <summary>
        /// Pentalties as string, hidden runningtime
        /// </summary>
        public string FaultsString { get; set; }


        /// <summary>
        /// Runningtime
        /// </summary>
        public Time Time { get; set; }

        /// <summary>
        /// Runningtime as string, hidden
        /// </summary>
        public string TimeString { get; set; }



        /// <summary>Number of rounds this competitor has performed (2 for First round + 1 jump off = 3)</summary>
        public int JumpOff { get; set; }



        /// <summary>
        /// Competitor Status
        /// </summary>
        public ShowJumping.Timing.Competition.RoundCompetitorStatus Status { get; set; }


        /// <summary>
        /// ObstacleFaults
        /// </summary>
        public decimal ObstacleFaults { get; set; }
        /// <summary>
        /// Time Penalities
        /// </summary>
        public decimal TimeFaults { get; set; }

        /// <summary>
        /// Base Result-Entry
        /// </summary>
        public EntryResult()
        {
            // Rank and Time are created here so ToString and any consumers never meet null in a
            // fresh result.
            this.Rank = new evdaro.Competition.Rank();

            // Empty strings rather than null keep the concatenation in ToString free of null
            // checks.
            this.FaultsString = "";

            this.Time = new Time();
            this.TimeString = "";
            // None marks a result whose status has not been set yet, which is different from
            // Classified.
            this.Status = RoundCompetitorStatus.None;
        }

        /// <summary>
        /// ToString Support
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // For example, bib 7 with "4" faults and time "65.20" prints "Result for bib 7, 4,
            // 65.20, " followed by the rank.
            return "Result for bib " + this.Bib + ", " + this.FaultsString + ", " + this.TimeString + ", " + this.Rank;
        }
    }
}
