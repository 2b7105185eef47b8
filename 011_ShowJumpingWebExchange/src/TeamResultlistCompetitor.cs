/*
 * A team result entry. It matches ResultlistCompetitor but has no TeamRank, and holds rank,
 * faults, time, total and jump-off number as strings plus IsFinished.
 */
using System;

namespace ShowJumping.Web.Exchange
{
    [Serializable]
    public class TeamResultlistCompetitor : Competitor
    {
        public string Rank { get; set; }
        public string Faults { get; set; }
        public string Time { get; set; }
        public string Total { get; set; }
        public string JumpOffNr { get; set; }
        public bool IsFinished { get; set; }

        public TeamResultlistCompetitor()
        {

        }
    }
}
