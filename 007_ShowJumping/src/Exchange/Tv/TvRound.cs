/*
 * Serializable TV data for one round: its name, the time allowed as display text, and its start
 * and result lists. The constructor creates both lists empty.
 */
namespace ShowJumping.Exchange.Tv
{
    [System.Serializable]
    public class TvRound
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string TimeAllowed { get; set; }

        public System.Collections.Generic.List<TvCompetitor> Startlist { get; set; }

        public System.Collections.Generic.List<TvCompetitorResult> Resultlist { get; set; }

        public TvRound()
        {
            Startlist = new System.Collections.Generic.List<TvCompetitor>();
            Resultlist = new System.Collections.Generic.List<TvCompetitorResult>();
        }
    }
}
