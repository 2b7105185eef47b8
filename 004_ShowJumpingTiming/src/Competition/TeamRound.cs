/*
 * Plain holder for a team's result in one round: the round, its member entries, total points or
 * faults, runtime and status. The properties wrap fields directly and raise no change
 * notifications. The member list starts empty, the total at zero and the runtime as a new Time.
 */
using System.Collections.Generic;
using evdaro.Competition;

namespace ShowJumping.Timing.Competition
{
    public class TeamRound
    {
        private Round round;
        private List<RoundCompetitor> members = new List<RoundCompetitor>();
        private decimal total = 0;
        private Time runtime = new Time();
        private RoundCompetitorStatus status;

        public Round Round { get => round; set => round = value; }
        public List<RoundCompetitor> Members { get => members; set => members = value; }
        public decimal TotalPointsOrFaults { get => total; set => total = value; }
        public Time Runtime { get => runtime; set => runtime = value; }
        public RoundCompetitorStatus Status { get => status; set => status = value; }
    }
}
