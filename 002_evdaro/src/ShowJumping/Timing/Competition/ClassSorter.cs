using System;
using System.Collections.Generic;

namespace ShowJumping.Timing.Competition
{
	public class ClassSorter : IComparer<ClassCompetitor>
	{
		public int Compare(ClassCompetitor x, ClassCompetitor y)
		{
			throw new NotImplementedException();
		}

		public void AssignRanks(List<ClassCompetitor> resultlist, int rankFrom = 1)
		{
			int rank = rankFrom;
			ClassCompetitor lastComp = null;

			foreach (ClassCompetitor comp in resultlist)
			{
				// Ties never carry over between jump-off groups, because a new JumpOffNr resets
				// the comparison.
				if (lastComp != null && lastComp.JumpOffNr != comp.JumpOffNr)
				{
					lastComp = null;
				}

				// ausgeschlossene und nicht qualifizierte stecken in einem Stechen fest und bekommen alle den letzten Rang davor zugewiesen
				if (comp.Status == RoundCompetitorStatus.Qualified || (comp.Status != RoundCompetitorStatus.NotQualified && comp.LatestRoundCompetitor.Round.Settings.IsJumpOff))
				{
					// bei equalen faults/2.50pkt pruefen, ob mehrere gleichen zeiten gleich sind
					bool equal = false;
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

					// wenn beide rang checks equal sind -> rang vom ueberspruenger und mitbeteilung berechnen
					if (equal)
					{
						comp.Rank.Value = lastComp.Rank.Value;

						lastComp.Rank.Equal = true;
						comp.Rank.Equal = true;
					}
					else
					{
						comp.Rank.Value = rank;
						comp.Rank.Equal = false;
					}

					// geschoepfte, die ins stechen kommen bekommen 1
					if (comp.LatestRoundCompetitor.IsQualifiedForNextRoundAndNextRoundIsJumpOff && !comp.LatestRoundCompetitor.IsQualifiedForNextRoundAndNextRoundIsMedalJumpOff)
					{
						comp.Rank.Value = 1;
					}
				}
				else if (comp.LatestRoundCompetitor.Round.IsSecondRoundOrPhase)
				{
					// In a second round, consecutive non-qualified riders share the rank of the
					// first of them.
					if (lastComp != null && lastComp.Status != RoundCompetitorStatus.Qualified)
					{
						comp.Rank.Equal = true;
						comp.Rank.Value = lastComp.Rank.Value;
					}
					else
					{
						comp.Rank.Equal = false;
						comp.Rank.Value = rank;
					}
				}
				else
				{
					// alle anderen bekommen ganz klein
					comp.Rank.Equal = false;
					// Int32.MaxValue places every other rider after all real ranks.
					comp.Rank.Value = Int32.MaxValue;
				}

				rank++;
				lastComp = comp;
			}
		}
	}
}
