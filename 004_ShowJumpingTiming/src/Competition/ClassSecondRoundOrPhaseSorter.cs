/*
 * Orders and ranks the competitors of a class run over two rounds or two phases. Compare picks a
 * path from the class type. Two-phase classes ranked by second phase then first phase compare each
 * phase's entry through RoundSorter.OrderInRanking. The aggregate ranking types share one generic
 * chain: status, total score, table-A runtime, latest-round bib and class bib. Any other class
 * type or ranking type throws NotSupportedException. AssignRanks walks a list in that order,
 * writes Rank.Value and Rank.Equal onto each competitor, and compares only neighbours.
 */
using System;
using System.Collections.Generic;

namespace ShowJumping.Timing.Competition
{
    public class ClassSecondRoundOrPhaseSorter : IComparer<ClassCompetitor>
    {

        private Class klasse;
        private RoundSorter roundSorter;
        /// <summary>
        /// Position in this list is the sort key for SortByStatus, with Classified first and None
        /// last. A status missing from the list gets an IndexOf of -1 and so would sort ahead of
        /// Classified.
        /// </summary>
        private static List<RoundCompetitorStatus> statusOrder = new List<RoundCompetitorStatus>()
        {
            RoundCompetitorStatus.Classified,
            RoundCompetitorStatus.Eliminated,
            RoundCompetitorStatus.Retired,
            RoundCompetitorStatus.Withdrawn,
            RoundCompetitorStatus.Disqualified,
            RoundCompetitorStatus.NotStarted,
            RoundCompetitorStatus.None,
        };

        public ClassSecondRoundOrPhaseSorter(Class klasse)
        {
            this.klasse = klasse;
            roundSorter = new RoundSorter();
        }

        public int Compare(ClassCompetitor x, ClassCompetitor y)
        {
            // The class type is read from x only, so both competitors are expected to belong to
            // the same class.
            if (x.Class.Settings.Type == ClassTypes.TwoRounds)
            {
                return SortByClassAsTwoRounds(x, y);
            }
            else if (x.Class.Settings.Type == ClassTypes.TwoPhase)
            {
                return SortByClassAsTwoPhases(x, y);
            }
            else
            {
                throw new NotSupportedException();
            }
        }


        private int SortByClassAsTwoPhases(ClassCompetitor a, ClassCompetitor b)
        {
            int result = 0;

            switch (a.Class.Settings.TwoPhasesRankingType)
            {
                case TwoPhasesRankingTypes.SecondPhase_FirstPhase:
                    // The latest round decides first. Only a tie there falls back to the entry
                    // from the round before it.
                    result = RoundSorter.OrderInRanking(a.LatestRoundCompetitor, b.LatestRoundCompetitor);
                    if (result != 0)
                    {
                        return result;
                    }

                    result = RoundSorter.OrderInRanking(a.LatestRoundCompetitor.PreviousRoundCompetitor, b.LatestRoundCompetitor.PreviousRoundCompetitor);
                    if (result != 0)
                    {
                        return result;
                    }

                    break;

                case TwoPhasesRankingTypes.AggregatePenalties_SecondPhaseRuntime:
                    return SortByClassAsTwoRoundsGeneric(a, b);

                default:
                    throw new NotSupportedException();
            }

            return 0;
        }

        private int SortByClassAsTwoRounds(ClassCompetitor a, ClassCompetitor b)
        {
            // All the listed aggregate types go through the same generic chain, so the variants do
            // not differ inside this comparer.
            TwoRoundsRankingTypes rankingType = a.Class.Settings.TwoRoundsRankingType;
            switch (rankingType)
            {
                case TwoRoundsRankingTypes.AggregatePenalties:
                case TwoRoundsRankingTypes.AggregatePenalties_FirstRoundRuntime:
                case TwoRoundsRankingTypes.AggregatePenalties_SecondRoundRuntime:
                case TwoRoundsRankingTypes.AggregatePenalties_AggregateRuntime:
                case TwoRoundsRankingTypes.AggregateTotaltimes:
                    return SortByClassAsTwoRoundsGeneric(a, b);

                default:
                    throw new NotSupportedException();
            }
        }

        private int SortByClassAsTwoRoundsGeneric(ClassCompetitor a, ClassCompetitor b)
        {
            int result = 0;

            // In a two-round class where both entries qualify for a jump-off that keeps the same
            // starting order, bib order alone decides and status and score are skipped. If only a
            // qualifies, or the starting order differs, the normal chain runs.
            if (a.Class.Settings.Type == ClassTypes.TwoRounds && a.LatestRoundCompetitor.IsQualifiedForNextRoundAndNextRoundIsJumpOff)
            {
                if (b.LatestRoundCompetitor.IsQualifiedForNextRoundAndNextRoundIsJumpOff && a.LatestRoundCompetitor.Round.NextRound.Settings.StartingOrder == StartingOrders.Same)
                {
                    return SortByBib(a, b);
                }
            }

            // Status
            result = SortByStatus(a, b);
            if (result != 0)
            {
                return result;
            }

            // Total score
            result = SortByTotalScore(a, b);
            if (result != 0)
            {
                return result;
            }

            // Tiebreaking
            result = SortByRuntimeFirstRound(a, b);
            if (result != 0)
            {
                return result;
            }
          
            // SortByStartPos compares the Bib values of the latest round entries.
            result = SortByStartPos(a, b);
            if (result != 0)
            {
                return result;
            }

            result = SortByBib(a, b);
            if (result != 0)
            {
                return result;
            }

            return 0;
        }

        private int SortByRuntimeFirstRound(ClassCompetitor a, ClassCompetitor b)
        {
            // Only the table of a's latest round is checked. Under table A the smaller
            // Runtime.Value ranks first, so 50 comes before 52. Under any other table, runtime
            // never decides here.
            if (a.LatestRoundCompetitor.Round.Settings.Table == Tables.TableA)
            {
                return a.Runtime.Value - b.Runtime.Value;
            }

            return 0;
        }

        private int SortByStatus(ClassCompetitor a, ClassCompetitor b)
        {
            // The result is the difference of list positions: Classified (0) against Retired (2)
            // gives -2, so the classified competitor comes first.
            int indexA = statusOrder.IndexOf(a.Status);
            int indexB = statusOrder.IndexOf(b.Status);
            return indexA - indexB;
        }

        /// <summary>
        /// Under the points table the higher TotalScore ranks first; under every other table the lower one
        /// does. The difference is scaled by 1000 before the cast so fractions still count: 0.25
        /// gives 250.
        /// </summary>
        private int SortByTotalScore(ClassCompetitor a, ClassCompetitor b)
        {
            if (a.LatestRoundCompetitor.Round.Settings.Table == Tables.Points)
            {
                return (int)((b.TotalScore - a.TotalScore) * 1000);
            }
            else
            {
                return (int)((a.TotalScore - b.TotalScore) * 1000);
            }
        }

      

        public static int SortByBib(ClassCompetitor x, ClassCompetitor y)
        {
            return x.Bib - y.Bib;
        }

        public static int SortByStartPos(ClassCompetitor x, ClassCompetitor y)
        {
            return x.LatestRoundCompetitor.Bib - y.LatestRoundCompetitor.Bib;
        }

     

        /// <summary>
        /// Ranks are written in list order, and a tie is detected only against the immediately
        /// preceding entry, so the list must already be sorted. The counter rises for every entry,
        /// tied or not, so ties leave gaps: scores 4, 4, 8 give ranks 1, 1, 3.
        /// </summary>
        public void AssignRanks(List<ClassCompetitor> resultlist, int rankFrom)
        {
            int rank = rankFrom;
            ClassCompetitor previous = null;
            foreach (ClassCompetitor competitor in resultlist)
            {
                if (competitor.Status == RoundCompetitorStatus.Classified)
                {
                    bool equal = false;
                    // A tie needs equal TotalScore plus equality of the key chosen by the round's
                    // tiebreaking setting: nothing further, runtime, or difference to ideal time.
                    // Any other setting throws NotImplementedException.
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
                                if (previous.LatestRoundCompetitor.DifferenceToIdealTime == competitor.LatestRoundCompetitor.DifferenceToIdealTime) {
                                    equal = true;
                                }
                                break;
                            default:
                                throw new NotImplementedException();
                        }
                    }

                    competitor.Rank.Equal = equal;
                    if (equal)
                    {
                        competitor.Rank.Value = previous.Rank.Value;
                        // The earlier entry is marked as tied too, so both carry Equal even though
                        // the earlier one was ranked before the tie was known.
                        previous.Rank.Equal = true;
                    }
                    else
                    {
                        competitor.Rank.Value = rank;
                        competitor.Rank.Equal = false;
                    }

                    // Jump-off qualifiers are forced to rank 1 after the tie check, and the Equal
                    // flag set above stays as it was.
                    if (competitor.LatestRoundCompetitor.IsQualifiedForNextRoundAndNextRoundIsJumpOff)
                    {
                        competitor.Rank.Value = 1;
                    }
                }
                else if (competitor.Status != RoundCompetitorStatus.Classified && competitor.Class.Settings.TwoPhasesAllowWithPenaltiesToSecondPhase)
                {
                    competitor.Rank.Equal = false;
                    competitor.Rank.Value = 0;
                }
                else if (previous != null && RoundSorter.OrderStatusToc(previous.Status) == RoundSorter.OrderStatusToc(competitor.Status))
                {
                    competitor.Rank.Equal = true;
                    competitor.Rank.Value = previous.Rank.Value;
                }
                else
                {
                    competitor.Rank.Equal = false;
                    competitor.Rank.Value = rank;
                }

                rank++;
                previous = competitor;
            }
        }
    }
}
