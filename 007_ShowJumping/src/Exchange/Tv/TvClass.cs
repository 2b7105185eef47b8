/*
 * Serializable TV data for one class, with its rounds and its overall result list. Both lists
 * start empty.
 */
namespace ShowJumping.Exchange.Tv
{
    [System.Serializable]
    public class TvClass
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public System.Collections.Generic.List<TvRound> Rounds { get; set; }

        public System.Collections.Generic.List<TvCompetitorResult> Resultlist { get; set; }

        public TvClass()
        {
            Rounds = new System.Collections.Generic.List<TvRound>();
            Resultlist = new System.Collections.Generic.List<TvCompetitorResult>();
        }
    }
}
