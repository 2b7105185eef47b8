/*
 * Sorts team class entries by several keys in turn: higher jump-off number first, then status by
 * enum value, score, runtime under time tiebreaking, latest-round bib and class bib.
 * AssignTeamRanks walks a list sorted this way and writes rank values and tie flags. Within each
 * jump-off block, ties are detected against the preceding entry only.
 */
using System;
using System.Collections.Generic;

namespace ShowJumping.Timing.Competition
{
	public class ClassTeamSorter : IComparer<ClassCompetitor>
	{
		private Class klasse;

		public ClassTeamSorter(Class klasse)
		{
			this.klasse = klasse;
		}

		public int Compare(ClassCompetitor x, ClassCompetitor y)
		{
			int diff = 0;

			diff = SortByJumpOffNr(x, y);
			if (diff != 0)
				return diff;

			diff = SortByStatus(x, y);
			if (diff != 0)
				return diff;

			diff = CompareFaultsOrPoints(x, y);
			if (diff != 0)
				return diff;

			diff = CompareTimes(x, y);
			if (diff != 0)
				return diff;

			diff = SortByStartPos(x, y);
			if (diff != 0)
				return diff;

			diff = SortByBib(x, y);
			if (diff != 0)
				return diff;

			return 0;
		}

		private int SortByJumpOffNr(ClassCompetitor a, ClassCompetitor b)
		{
			// Descending order: jump-off 2 sorts before jump-off 1.
			return b.JumpOffNr - a.JumpOffNr;
		}

		private int CompareTimes(ClassCompetitor a, ClassCompetitor b)
		{
			// Only time tiebreaking compares runtimes, with the faster first. Same-rank and
			// difference tiebreaking leave the order to the next keys, and any other value throws.
			switch (a.LatestRoundCompetitor.Round.Settings.Tiebreaking)
			{
				case Tiebreakings.SameRank:
					return 0;
				case Tiebreakings.Time:
					return a.Runtime.Value - b.Runtime.Value;
				case Tiebreakings.Differences:
					return 0;

				default:
					throw new NotImplementedException();
			}
		}

		private int SortByStatus(ClassCompetitor a, ClassCompetitor b)
		{
			// Compares the underlying enum numbers, so the order follows the numeric values of
			// RoundCompetitorStatus.
			return (int)a.Status - (int)b.Status;
		}

		private int CompareFaultsOrPoints(ClassCompetitor a, ClassCompetitor b)
		{
			if (a.LatestRoundCompetitor.Round.Settings.Table == Tables.A)
			{
				// Table A ranks higher totals first and other tables rank lower totals first. The
				// difference is scaled by 1000 and truncated, so differences under 0.001 count as
				// equal.
				return (int)((b.TotalScore - a.TotalScore) * 1000);
			}

			return (int)((a.TotalScore - b.TotalScore) * 1000);
		}

		public static int SortByBib(ClassCompetitor x, ClassCompetitor y)
		{
			return x.Bib - y.Bib;
		}

		public static int SortByStartPos(ClassCompetitor x, ClassCompetitor y)
		{
			return x.LatestRoundCompetitor.Bib - y.LatestRoundCompetitor.Bib;
		}

		public void AssignTeamRanks(List<ClassCompetitor> resultlist)
		{
			int rank = 1;
			ClassCompetitor lastcomp = null;

			foreach (ClassCompetitor comp in resultlist)
			{
				// Clearing the previous entry at a jump-off boundary keeps a tie from spanning two
				// jump-off groups. The rank counter keeps running across the groups.
				if (lastcomp != null && lastcomp.JumpOffNr != comp.JumpOffNr)
				{
					lastcomp = null;
				}

				if (comp.Status == RoundCompetitorStatus.Qualified)
				{
					// bei equalen faults/2.50pkt pruefen, ob mehrere neuer zeiten gleich sind
					bool equal = false;
					int newRank = rank;
					if (lastcomp != null && lastcomp.TotalScore == comp.TotalScore)
					{
						// When totals match, same-rank, difference and unknown tiebreakings all
						// count as tied. Only time tiebreaking also needs equal runtimes.
						switch (comp.LatestRoundCompetitor.Round.Settings.Tiebreaking)
						{
							case Tiebreakings.SameRank:
							case Tiebreakings.Differences:
								equal = true;
								break;
							case Tiebreakings.Time:
								if (lastcomp.Runtime.Value == comp.Runtime.Value)
								{
									equal = true;
								}
								break;
							default:
								equal = true;
								break;
						}
					}

					comp.Rank.Equal = equal;

					if (equal)
					{
						comp.Rank.Value = lastcomp.Rank.Value;

						lastcomp.Rank.Equal = true;
					}
					else
					{
						comp.Rank.Value = newRank;
						comp.Rank.Equal = false;
					}

					if (comp.LatestRoundCompetitor.IsQualifiedForNextRoundAndNextRoundIsJumpOff && !comp.LatestRoundCompetitor.IsQualifiedForNextRoundAndNextRoundIsMedalJumpOff)
					{
						// Teams going on to a jump-off that is not a medal jump-off get rank 1.
						comp.Rank.Value = 1;
					}
				}
				else
				{
					comp.Rank.Equal = false;
					// Any status other than Qualified gets rank 0.
					comp.Rank.Value = 0;
				}

				rank++;

				lastcomp = comp;
			}
		}
	}
}
