/*
 * Serializable TV start list for one round and the competitor entry shared by the start, live and
 * result payloads. The competitor constructor creates empty Rider and Horse objects so those
 * references start non-null, and the request asks for a start list by round id.
 */
using ShowJumping.Timing.Exchange;

namespace ShowJumping.Exchange.Tv
{
    [System.Serializable]
    public class TvStartlist
    {
        public int RoundId { get; set; }

        public string Name { get; set; }

        public System.Collections.Generic.List<TvCompetitor> Startlist { get; set; }

        public TvStartlist()
        {
            Startlist = new System.Collections.Generic.List<TvCompetitor>();
        }
    }

    [System.Serializable]
    public class TvCompetitor
    {
        public int StartPosition { get; set; }

        public string Bib { get; set; }

        public Rider Rider { get; set; }

        public Horse Horse { get; set; }

        public TvCompetitor()
        {
            Rider = new Rider();
            Horse = new Horse();
        }
    }

    [System.Serializable]
    public class RequestTvStartlist
    {
        public int RoundId { get; set; }

    }
}
