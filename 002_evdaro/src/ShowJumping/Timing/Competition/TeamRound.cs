/*
 * Holds one team's state in a round: the round, its member entries, total points or faults,
 * runtime and status. Nothing here computes the totals; callers set them.
 */
using System.Collections.Generic;
using evdaro.Competition;
using ShowJumping.Timing.Exchange;

namespace ShowJumping.Timing.Competition
{
	public class TeamRound
	{
		private Round round;

		public Round Round
		{
			get { return round; }
			set { round = value; }
		}

		private List<RoundCompetitor> members = new List<RoundCompetitor>();

		public List<RoundCompetitor> Members
		{
			get { return members; }
			set { members = value; }
		}

		private decimal total;

		public decimal TotalPointsOrFaults
		{
			get { return total; }
			set { total = value; }
		}

		/// <summary>
		/// Starts as a new Time, so Runtime is not null until a caller sets it.
		/// </summary>
		private Time time = new Time();

		public Time Runtime
		{
			get { return time; }
			set { time = value; }
		}

		private RoundCompetitorStatus status;

		public RoundCompetitorStatus Status
		{
			get { return status; }
			set { status = value; }
		}
	}
}
