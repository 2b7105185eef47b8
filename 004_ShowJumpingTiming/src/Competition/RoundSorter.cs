/*
 * Orders a round's competitors for a result list and then gives them ranks. Compare splits by
 * group first, when CompareGroups is set. Competitors who both qualify for a jump-off that keeps
 * the same starting order are then sorted by bib. All other pairs go through a chain of keys:
 * status enum value, total score, the round's tiebreak, start position, then bib. AssignRanks
 * expects a list already sorted this way. It compares each entry only with the one before it and
 * restarts numbering whenever the group changes.
 */
using System;
using System.Collections.Generic;

namespace ShowJumping.Timing.Competition
{
    public class RoundSorter : IComparer<RoundCompetitor>
    {
        /// <summary>
        /// When true, the difference in group numbers decides before any other key, so each group
        /// forms one contiguous block.
        /// </summary>
        public bool CompareGroups { get; set; } = true;

        public RoundSorter()
        {
            CompareGroups = true;
        }

        public int Compare(RoundCompetitor x, RoundCompetitor y)
        {
            return CompareByGroup(x, y);
        }

        internal int CompareByGroup(RoundCompetitor a, RoundCompetitor b)
        {
            int i = 0;
            if (CompareGroups)
            {
                i = OrderGroups(a, b);
                if (i != 0)
                {
                    return i;
                }
            }
            // The starting-order setting is read only from a's round. Two jump-off qualifiers skip
            // the status, score and time keys and keep bib order.
            if (a.IsQualifiedForNextRoundAndNextRoundIsJumpOff && b.IsQualifiedForNextRoundAndNextRoundIsJumpOff &&
                a.Round.NextRound.Settings.StartingOrder == StartingOrders.Same)
            {
                return OrderInQualifyingOrderOfNextRound(a, b);
            }
            else
            {
                // Compares the raw enum integers, not the bucketed order from OrderStatusToc, so
                // declaration order of RoundCompetitorStatus decides here.
                i = OrderStatusValue(a, b);
                if (i != 0)
                {
                    return i;
                }
                i = OrderInRanking(a, b);
                if (i != 0)
                {
                    return i;
                }
                i = OrderInTiebreaking(a, b);
                if (i != 0)
                {
                    return i;
                }
                i = OrderStartPosition(a, b);
                if (i != 0)
                {
                    return i;
                }
                i = OrderInQualifyingOrderOfNextRound(a, b);
                if (i != 0)
                {
                    return i;
                }
                return 0;
            }
        }

        static int OrderGroups(RoundCompetitor a, RoundCompetitor b)
        {
            // Lower group numbers sort first.
            return a.Group - b.Group;
        }

        static int OrderInTiebreaking(RoundCompetitor a, RoundCompetitor b)
        {
            switch (a.Round.Settings.Tiebreaking)
            {
                case Tiebreakings.None:
                    return 0;
                case Tiebreakings.AgainstTheClock:
                    // Smaller runtime or smaller deviation from the ideal time sorts first. Both
                    // values are read through .Value without a presence check.
                    return a.Runtime.Value - b.Runtime.Value;
                case Tiebreakings.DifferenceToIdealtime:
                    return a.DifferenceToIdealTime.Value - b.DifferenceToIdealTime.Value;
                default:
                    // An unknown tiebreak setting throws; AssignRanks does the same for its tie
                    // check.
                    throw new NotImplementedException();
            }
        }

        static int OrderStatusValue(RoundCompetitor a, RoundCompetitor b)
        {
            return (int)a.Status - (int)b.Status;
        }

        static int OrderStatus(RoundCompetitor a, RoundCompetitor b)
        {
            int x = OrderStatusToc(a.Status);
            int y = OrderStatusToc(b.Status);
            return x - y;
        }

        /// <summary>
        /// Maps statuses to ordering buckets. Eliminated and Retired share 1, Disqualified and
        /// NotStarted share 3, no status maps to 4, and None sorts last at 5.
        /// </summary>
        internal static int OrderStatusToc(RoundCompetitorStatus s)
        {
            switch (s)
            {
                case RoundCompetitorStatus.Classified:
                    return 0;
                case RoundCompetitorStatus.Eliminated:
                case RoundCompetitorStatus.Retired:
                    return 1;
                case RoundCompetitorStatus.Withdrawn:
                    return 2;
                case RoundCompetitorStatus.Disqualified:
                case RoundCompetitorStatus.NotStarted:
                    return 3;
                case RoundCompetitorStatus.None:
                    return 5;
                default:
                    throw new NotImplementedException();
            }
        }

        internal static int OrderInRanking(RoundCompetitor a, RoundCompetitor b)
        {
            if (a.Round.Settings.Table == Tables.Points)
            {
                // On a points table the higher score ranks first, so the operands are swapped.
                // Scaling by 1000 keeps fractional gaps before the int cast: a=4.5, b=4.25 gives
                // (4.25-4.5)*1000 = -250, so a comes first. A gap under 0.001 truncates to 0 and
                // falls through to the tiebreak.
                return (int)((b.TotalScore - a.TotalScore) * 1000);
            }

            return (int)((a.TotalScore - b.TotalScore) * 1000);
        }

        static int OrderPhase(RoundCompetitor a, RoundCompetitor b)
        {
            return (int)b.CurrentPhase - (int)a.CurrentPhase;
        }

        static int OrderInQualifyingOrderOfNextRound(RoundCompetitor a, RoundCompetitor b)
        {
            // Lower bib sorts first; this is also the last key in the chain.
            return a.Bib - b.Bib;
        }

        static int OrderStartPosition(RoundCompetitor a, RoundCompetitor b)
        {
            return a.StartPosition - b.StartPosition;
        }
        #region AssignRank

        /// <summary>
        /// resultlist must already be sorted by this class. Ranks are written into each entry's
        /// Rank and depend only on the preceding entry. startRankFrom sets the first rank of every
        /// group.
        /// </summary>
        public void AssignRanks(List<RoundCompetitor> resultlist, int startRankFrom = 1)
        {
            int curRank = startRankFrom;
          RoundCompetitor prevRankE = null;

            foreach (RoundCompetitor resultEntry in resultlist)
            {
                // A group change restarts numbering and forgets the previous entry, so ties never
                // span groups.
                if (prevRankE != null && prevRankE.Group != resultEntry.Group)
                {
                    curRank = startRankFrom;
                    prevRankE = null;
                }
                // Ranked entries are Classified ones, or any status other than None in a jump-off
                // round.
                if (resultEntry.Status == RoundCompetitorStatus.Classified || (resultEntry.Status != RoundCompetitorStatus.None &&
                    resultEntry.Round.Settings.IsJumpOff))
                {
                    bool equal = false;

                    // Ties are found only by exact TotalScore equality with the immediately
                    // preceding entry.
                    if (prevRankE != null && prevRankE.TotalScore == resultEntry.TotalScore)
                    {
                        //SAME SCORE -> CHECK IF EQUAL SCORE CONSIDER AS EQUAL OR SORT BY TIME IF EXIST
                        switch (resultEntry.Round.Settings.Tiebreaking)
                        {
                            case Tiebreakings.None:
                                equal = true;
                                break;
                            case Tiebreakings.AgainstTheClock:
                                if (prevRankE.Runtime.Value == resultEntry.Runtime.Value)
                                {
                                    equal = true;
                                }
                                break;
                            case Tiebreakings.DifferenceToIdealtime:
                                if (prevRankE.DifferenceToIdealTime.Value == resultEntry.DifferenceToIdealTime.Value)
                                {//if same fault = same time
                                    equal = true;
                                }
                                break;
                            default:
                                throw new NotImplementedException();
                        }
                    }

                    if (equal)
                    {
                        // curRank still advances on a tie, so three entries where the last two tie
                        // get 1, 2, 2 and the next gets 4.
                        resultEntry.Rank.Value = prevRankE.Rank.Value; // point to same position (1,2,2,4)

                        // The earlier entry is flagged too, so both sides of a tie show as equal.
                        prevRankE.Rank.Equal = true;
                        resultEntry.Rank.Equal = true;
                    }
                    else
                    {
                        resultEntry.Rank.Value = curRank;
                        resultEntry.Rank.Equal = false;
                    }

                    // This overwrites the rank chosen above with 1 but leaves the Equal flag as
                    // already set.
                    if (resultEntry.Round.Class.Settings.Type != ClassTypes.Team &&
                        resultEntry.Round.Class.Settings.Type != ClassTypes.Knockout &&
                        resultEntry.IsQualifiedForNextRoundAndNextRoundIsJumpOff)
                    {
                        //can have negative times in first round -> some can have ok with higher times than rank 1 -> quali 1st phase for UW -> have to asign first rank
                        resultEntry.Rank.Value = 1;
                    }
                }
                else if (resultEntry.Round.IsSecondRoundOrPhase)
                {
                    //set Rank "order of second round"
                    if (resultEntry.Status != RoundCompetitorStatus.Classified && resultEntry.Round.Class.Settings.TwoPhasesAllowWithPenaltiesToSecondPhase)
                    {
                        resultEntry.Rank.Equal = false;
                        resultEntry.Rank.Value = 0; //ignore in qualification to second round -> last
                    }
                    else if (prevRankE != null && prevRankE.Status != RoundCompetitorStatus.Classified) //other status had already a rank set "Order of second run"
                    {
                        // Consecutive non-classified entries in a second round or phase share one
                        // rank. With a classified entry at 3 followed by two eliminated ones, both
                        // get 4.
                        resultEntry.Rank.Equal = true;
                        resultEntry.Rank.Value = prevRankE.Rank.Value; // point to same position - check after ok list
                    }
                    else
                    {
                        resultEntry.Rank.Equal = false;
                        resultEntry.Rank.Value = curRank; //check after ok list
                    }
                }
                else
                {
                    resultEntry.Rank.Equal = false;
                    // Unranked entries get int.MaxValue so they fall after every real rank.
                    resultEntry.Rank.Value = int.MaxValue;
                }
                // Advances for every entry, ranked or not, so ranks count list positions within
                // the group.
                curRank += 1;
                prevRankE = resultEntry;
            }
        }

        #endregion AssignRank
    }
}
