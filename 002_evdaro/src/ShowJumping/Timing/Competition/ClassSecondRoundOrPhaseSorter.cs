/*
 * Ranks class competitors after a second round or phase. Compare picks a scheme from the class
 * type and its ranking type. One scheme uses the round results of the latest round and then the
 * previous round. The other chains status, score, time, latest-round bib and class bib.
 * Unsupported combinations throw NotSupportedException. AssignRanks then walks a list already
 * sorted by this comparer and writes rank values and tie flags, so it must run after the sort.
 */
using System;
using System.Collections.Generic;

namespace ShowJumping.Timing.Competition
{
	public class ClassSecondRoundOrPhaseSorter : IComparer<ClassCompetitor>
	{
		private Class klasse;
		private RoundSorter roundSorter;

		public ClassSecondRoundOrPhaseSorter(Class klasse)
		{
			this.klasse = klasse;
			roundSorter = new RoundSorter();
		}

		public int Compare(ClassCompetitor x, ClassCompetitor y)
		{
			// Only the class of x is read, so both competitors are expected to belong to the same
			// class.
			if (x.Class.Settings.Type == ClassTypes.PhaseExceptions)
				return CompareTwoPhases(x, y);

			if (x.Class.Settings.Type == ClassTypes.TwoPhases)
				return CompareTwoPhasesException(x, y);

			throw new NotSupportedException();
		}

		private int CompareTwoPhasesException(ClassCompetitor a, ClassCompetitor b)
		{
			int diff = 0;

			switch (a.Class.Settings.TwoPhasesRankingType)
			{
				case TwoPhasesRankingTypes.TotalScoreOrFaults:
					// Results of the latest round decide first, and the previous round only breaks
					// ties.
					diff = roundSorter.CompareResults(a.LatestRoundCompetitor, b.LatestRoundCompetitor);
					if (diff != 0)
						return diff;
					diff = roundSorter.CompareResults(a.LatestRoundCompetitor.PreviousRoundCompetitor, b.LatestRoundCompetitor.PreviousRoundCompetitor);
					if (diff != 0)
						return diff;

					// gleicher Rang... wird eh in AssignRanks berechnet
					return 0;

				case TwoPhasesRankingTypes.SingleRoundsTimeAndFaults:
					return CompareSingleRoundsTimeAndFaults(a, b);

				default:
					throw new NotSupportedException();
			}
		}

		private int CompareTwoPhases(ClassCompetitor a, ClassCompetitor b)
		{
			TwoRoundsRankingTypes rtype = a.Class.Settings.TwoRoundsRankingType;

			// Only the money-list ranking types are handled here; any other ranking type falls
			// through to NotSupportedException.
			switch (rtype)
			{
				// nicht anders möglich, nach 2 Runden nach Money-List Punkten zu sortieren
				case TwoRoundsRankingTypes.MoneyListPointsFlatSplitAB:
				case TwoRoundsRankingTypes.MoneyListPointsFlatSplitABC:
				case TwoRoundsRankingTypes.MoneyListPointsFlatSplitABCD:
				case TwoRoundsRankingTypes.MoneyListPointsFlatSplitABCDE:
				case TwoRoundsRankingTypes.MoneyListPointsRelative:
					return CompareSingleRoundsTimeAndFaults(a, b);
			}

			throw new NotSupportedException();
		}

		private int CompareSingleRoundsTimeAndFaults(ClassCompetitor a, ClassCompetitor b)
		{
			int diff = 0;

			// Rang wird später vergeben; hier erstmal gruppieren
			if (a.Class.Settings.Type == ClassTypes.PhaseExceptions && a.LatestRoundCompetitor.IsQualifiedForNextRoundAndNextRoundIsJumpOff)
			{
				// Both entrants must be qualified for a jump-off whose starting order follows the
				// ranking list. In that case they are ordered by bib alone, before status and
				// score are looked at.
				if (b.LatestRoundCompetitor.IsQualifiedForNextRoundAndNextRoundIsJumpOff && a.LatestRoundCompetitor.Round.NextRound.Settings.StartingOrder == StartingOrders.RankingList)
				{
					return SortByBib(a, b);
				}
			}

			diff = CompareStatus(a, b);
			if (diff != 0)
				return diff;

			diff = CompareFaultsOrPoints(a, b);
			if (diff != 0)
				return diff;

			diff = CompareTimes(a, b);
			if (diff != 0)
				return diff;

			diff = SortByStartPos(a, b);
			if (diff != 0)
				return diff;

			diff = SortByBib(a, b);
			if (diff != 0)
				return diff;

			// gleicher Rang... wird eh in AssignRanks berechnet
			return 0;
		}

		private int CompareTimes(ClassCompetitor a, ClassCompetitor b)
		{
			if (a.LatestRoundCompetitor.Round.Settings.Table == Tables.Ten1)
			{
				// Time only counts in table Ten1, where the faster runtime sorts first. In all
				// other tables the order is left to the start entry and bib.
				return a.Runtime.Value - b.Runtime.Value;
			}
			return 0;
		}
		/// <summary>
		/// A status earlier in this list sorts first. A status not in the list gets IndexOf -1 and
		/// so sorts before Qualified.
		/// </summary>
		private static List<RoundCompetitorStatus> Order = new List<RoundCompetitorStatus>() { RoundCompetitorStatus.Qualified, RoundCompetitorStatus.Scratched, RoundCompetitorStatus.NoStart, RoundCompetitorStatus.Eliminated, RoundCompetitorStatus.Disqualified, RoundCompetitorStatus.Retired, RoundCompetitorStatus.NotQualified };

		private int CompareStatus(ClassCompetitor a, ClassCompetitor b)
		{
			var idxa = Order.IndexOf(a.Status);
			var idxb = Order.IndexOf(b.Status);
			return idxa - idxb;
		}

		private int CompareFaultsOrPoints(ClassCompetitor a, ClassCompetitor b)
		{
			if (a.LatestRoundCompetitor.Round.Settings.Table == Tables.A)
			{
				// In table A a higher total comes first; elsewhere a lower total comes first.
				// Scaling by 1000 keeps thousandths, so 4.25 against 4 gives 250, while
				// differences below 0.001 truncate to 0 and count as equal.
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
			// Compares the Bib of the latest round entry, not the Bib of the class entry.
			return x.LatestRoundCompetitor.Bib - y.LatestRoundCompetitor.Bib;
		}

		/// <summary>
		/// The rank counter starts at rankFrom and rises by one for every entry, so ties skip
		/// numbers. Three tied qualified entrants starting from 1 get 1, 1, 1, and the next entrant
		/// gets 4.
		/// </summary>
		public void AssignRanks(List<ClassCompetitor> resultlist, int rankFrom)
		{
			int rank = rankFrom;
			ClassCompetitor lastComp = null;

			foreach (ClassCompetitor comp in resultlist)
			{
				if (comp.Status == RoundCompetitorStatus.Qualified)
				{
					// bei equalen faults/2.50pkt pruefen, ob mehrere 9 zeiten gleich sind
					bool equal = false;
					// Ties are checked only against the previous entry and only when totals match.
					// The round's tiebreaking then decides whether runtime, ideal-time difference
					// or nothing else must also match. An unknown tiebreaking throws
					// NotImplementedException.
					if (lastComp != null && lastComp.TotalScore == comp.TotalScore)
					{
						switch (comp.LatestRoundCompetitor.Round.Settings.Tiebreaking)
						{
							case Tiebreakings.SameRank:
								equal = true;
								break;

							case Tiebreakings.Time:
								if (lastComp.Runtime.Value == comp.Runtime.Value)
								{
									equal = true;
								}
								break;

							case Tiebreakings.Differences:
								if (lastComp.LatestRoundCompetitor.DifferenceToIdealTime == comp.LatestRoundCompetitor.DifferenceToIdealTime)
								{
									equal = true;
								}
								break;

							default:
								throw new NotImplementedException();
						}
					}

					comp.Rank.Equal = equal;

					if (equal)
					{
						comp.Rank.Value = lastComp.Rank.Value;

						// The previous entry is flagged as well, so the first entry of a tied run
						// also shows as equal.
						lastComp.Rank.Equal = true;
					}
					else
					{
						comp.Rank.Value = rank;
						comp.Rank.Equal = false;
					}

					if (comp.LatestRoundCompetitor.IsQualifiedForNextRoundAndNextRoundIsJumpOff)
					{
						// Entrants going on to a jump-off all get rank 1, overriding the value
						// just set, while the rank counter still advances.
						comp.Rank.Value = 1;
					}
				}
				else if (comp.Status != RoundCompetitorStatus.Qualified && comp.Class.Settings.TwoPhasesAllowWithPenaltiesToSecondPhase)
				{
					// qualified, but with penalties. list to end of g1
					comp.Rank.Equal = false;
					// When the class lets penalised entrants into the second phase, every status
					// other than Qualified lands here with rank 0, and the branches below are
					// never reached.
					comp.Rank.Value = 0;
				}
				else if (lastComp != null && RoundSorter.GetStatusOrder(lastComp.Status) == RoundSorter.GetStatusOrder(comp.Status))
				{
					//bei gleichem status ist der Rang equal
					comp.Rank.Equal = true;
					// An entrant whose status is in the same order group as the previous entry
					// inherits that entry's rank, for example two eliminated riders in a row.
					comp.Rank.Value = lastComp.Rank.Value;
				}
				else
				{
					comp.Rank.Equal = false;
					comp.Rank.Value = rank;
				}

				rank++;
				lastComp = comp;
			}
		}
	}
}
