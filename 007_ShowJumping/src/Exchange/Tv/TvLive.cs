/*
 * Serializable TV payloads for live scoring and result lists, plus a request that asks for one
 * class's result list by its id. Live and result entries inherit start position, bib, rider and
 * horse from TvCompetitor and add scoring, rank, status and qualification. Faults is a decimal on
 * the live entry but a preformatted string on a result entry, which also carries a display time
 * string and a jump-off number.
 */
using ShowJumping.Timing.Competition;
using ShowJumping.Timing.Exchange;

namespace ShowJumping.Exchange.Tv
{
    [System.Serializable]
    public class TvLive : TvCompetitor
    {
        public decimal Faults { get; set; }

        public evdaro.Competition.Time Time { get; set; }

        public Phases Phase { get; set; }

        public int Rank { get; set; }

        public string Total { get; set; }

        public RoundCompetitorStatus Status { get; set; }

        /// <summary>
        /// A separate time of day kept beside Time, typed as a Time value rather than a string.
        /// </summary>
        public evdaro.Competition.Time TimeOfDayForStartRuntime { get; set; }

        public bool IsQualifiedForNextRound { get; set; }

        public string TimeAllowed { get; set; }
    }


    [System.Serializable]
    public class TvResultlist
    {
        public int ClassId { get; set; }

        public string Name { get; set; }

        public System.Collections.Generic.List<TvCompetitorResult> Resultlist { get; set; }

        /// <summary>
        /// The list starts empty rather than null, so callers can add entries without a null check.
        /// </summary>
        public TvResultlist()
        {
            Resultlist = new System.Collections.Generic.List<TvCompetitorResult>();
        }
    }

    [System.Serializable]
    public class TvCompetitorResult : TvCompetitor
    {
        public int Rank { get; set; }

        public string Faults { get; set; }

        public evdaro.Competition.Time Time { get; set; }

        public string TimeString { get; set; }

        public string Total { get; set; }

        public RoundCompetitorStatus Status { get; set; }

        public bool IsQualifiedForNextRound { get; set; }

        public int JumpOff { get; set; }
    }

    [System.Serializable]
    public class RequestTvResultlist
    {
        public int ClassId { get; set; }
    }

}
