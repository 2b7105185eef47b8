/*
 * Assigns Rank.Value and Rank.Equal to each competitor of a class result list that is already in
 * final order; ClassGroupSorter.AssignGroupRanks uses it this way. Entries fall into three bands.
 * Ranked entries get tie detection. Unranked entries of a second round or phase share ranks. All
 * others get int.MaxValue. Ties are checked only against the previous entry with the same jump-off
 * number.
 */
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

        /// <summary>
        /// The counter starts at rankFrom and rises for every entry. With rankFrom 1 and a tie
        /// between the first two entries, the third entry gets rank 3.
        /// </summary>
        public void AssignRanks(List<ClassCompetitor> resultlist, int rankFrom = 1)
        {
            int rank = rankFrom;
            ClassCompetitor previous = null;

            foreach (ClassCompetitor competitor in resultlist)
            {
                // Clearing previous here means the first entry of a new jump-off number never ties
                // with the last entry of the group before it, even when their scores are equal.
                if (previous != null && previous.JumpOffNr != competitor.JumpOffNr)
                {
                    previous = null;
                }

                // An entry ranks normally when it is classified, or when it is in a jump-off round
                // with any status other than None.
                if (competitor.Status == RoundCompetitorStatus.Classified || (competitor.Status != RoundCompetitorStatus.None && competitor.LatestRoundCompetitor.Round.Settings.IsJumpOff))
                {
                    bool equal = false;
                    if (previous != null && previous.TotalScore == competitor.TotalScore)
                    {
                        switch (competitor.LatestRoundCompetitor.Round.Settings.Tiebreaking)
                        {
                            case Tiebreakings.None:
                                equal = true;
                                break;
                            case Tiebreakings.AgainstTheClock:
                                if (previous.Runtime.Value == competitor.Runtime.Value)
                                {
                                    equal = true;
                                }
                                break;
                            case Tiebreakings.DifferenceToIdealtime:
                                if (previous.LatestRoundCompetitor.DifferenceToIdealTime == competitor.LatestRoundCompetitor.DifferenceToIdealTime)
                                {
                                    equal = true;
                                }
                                break;
                            default:
                                throw new NotImplementedException();
                        }
                    }

                    if (equal)
                    {
                        competitor.Rank.Value = previous.Rank.Value;
                        previous.Rank.Equal = true;
                        competitor.Rank.Equal = true;
                    }
                    else
                    {
                        competitor.Rank.Value = rank;
                        competitor.Rank.Equal = false;
                    }

                    // Jump-off qualifiers get rank 1, except those going on to a medal jump-off,
                    // who keep their computed rank.
                    if (competitor.LatestRoundCompetitor.IsQualifiedForNextRoundAndNextRoundIsJumpOff && !competitor.LatestRoundCompetitor.IsQualifiedForNextRoundAndNextRoundIsMedalJumpOff)
                    {
                        competitor.Rank.Value = 1;
                    }
                }
                else if (competitor.LatestRoundCompetitor.Round.IsSecondRoundOrPhase)
                {
                    // A non-classified entry that follows another non-classified one takes that
                    // entry's rank and is flagged equal. After a classified entry it gets the
                    // counter value.
                    if (previous != null && previous.Status != RoundCompetitorStatus.Classified)
                    {
                        competitor.Rank.Equal = true;
                        competitor.Rank.Value = previous.Rank.Value;
                    }
                    else
                    {
                        competitor.Rank.Equal = false;
                        competitor.Rank.Value = rank;
                    }
                }
                else
                {
                    competitor.Rank.Equal = false;
                    // Every other entry gets int.MaxValue, a value the counter does not reach for
                    // a list of normal size, and is never marked tied.
                    competitor.Rank.Value = int.MaxValue;
                }

                rank++;
                previous = competitor;
            }
        }
    }
}
