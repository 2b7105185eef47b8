/*
 * Orders and ranks the team entries of a class. Compare chains six keys and the first non-zero
 * result wins: higher jump-off number, status by enum value, total score, runtime when the round
 * breaks ties against the clock, latest round entry bib, and class bib. AssignTeamRanks then walks
 * a list in that order. Classified entries get counted ranks with ties, and everyone else gets
 * rank 0.
 */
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
            int result = 0;

            // Jump offs
            result = SortByJumpOff(x, y);
            if (result != 0)
            {
                return result;
            }

            // Status
            result = SortByStatus(x, y);
            if (result != 0)
            {
                return result;
            }

            // Total Score
            result = SortByTotalScore(x, y);
            if (result != 0)
            {
                return result;
            }

            // Timing
            result = SortByRuntimeTieBreaker(x, y);
            if (result != 0)
            {
                return result;
            }
            
            result = SortByStartPos(x, y);
            if (result != 0)
            {
                return result;
            }

            result = SortByBib(x, y);
            if (result != 0)
            {
                return result;
            }

            return 0;
        }

        private int SortByJumpOff(ClassCompetitor a, ClassCompetitor b)
        {
            // Subtracting a from b puts the higher jump-off number first: 3 against 1 gives -2.
            return b.JumpOffNr - a.JumpOffNr;
        }

        private int SortByRuntimeTieBreaker(ClassCompetitor a, ClassCompetitor b)
        {
            switch (a.LatestRoundCompetitor.Round.Settings.Tiebreaking)
            {
                // Only against-the-clock tiebreaking compares runtimes, with the shorter first. No
                // tiebreaking and difference to ideal time both return 0, so the later keys
                // decide. Any other setting throws NotImplementedException.
                case Tiebreakings.None:
                    return 0;
                case Tiebreakings.AgainstTheClock:
                    return a.Runtime.Value - b.Runtime.Value;
                case Tiebreakings.DifferenceToIdealtime:
                    return 0;
                default:
                    throw new System.NotImplementedException();
            }
        }

        private int SortByStatus(ClassCompetitor a, ClassCompetitor b)
        {
            // Subtracting the enums compares their underlying values, so the status with the lower
            // value sorts first; the order follows the enum's declared values.
            return a.Status - b.Status;
        }

        private int SortByTotalScore(ClassCompetitor a, ClassCompetitor b)
        {
            // Under the points table the higher score comes first, otherwise the lower one. The
            // difference is multiplied by 1000 and then truncated to int, so differences below
            // 0.001 count as ties: 0.0004 becomes 0.4 and then 0.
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

        public void AssignTeamRanks(List<ClassCompetitor> resultlist)
        {
            // Ranks always start at 1. The counter rises for every entry, ranked or not, so a
            // non-classified entry still uses up a number.
            int rank = 1;
            ClassCompetitor previous = null;

            foreach (ClassCompetitor competitor in resultlist)
            {
                // Tie detection restarts at each change of jump-off number, so teams on either
                // side of that boundary never share a rank.
                if (previous != null && previous.JumpOffNr != competitor.JumpOffNr)
                {
                    previous = null;
                }

                if (competitor.Status == RoundCompetitorStatus.Classified)
                {
                    bool equal = false;
                    int startingRank = rank;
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
                            // Any tiebreaking other than none or against the clock treats equal
                            // total scores as a full tie, and that includes difference to ideal
                            // time.
                            default:
                                equal = true;
                                break;
                        }
                    }

                    competitor.Rank.Equal = equal;
                    if (equal)
                    {
                        competitor.Rank.Value = previous.Rank.Value;
                        previous.Rank.Equal = true;
                    }
                    else
                    {
                        competitor.Rank.Value = startingRank;
                        competitor.Rank.Equal = false;
                    }

                    if (competitor.LatestRoundCompetitor.IsQualifiedForNextRoundAndNextRoundIsJumpOff && !competitor.LatestRoundCompetitor.IsQualifiedForNextRoundAndNextRoundIsMedalJumpOff)
                    {
                        competitor.Rank.Value = 1;
                    }
                }
                else
                {
                    // Non-classified teams all get rank 0 and no tie flag.
                    competitor.Rank.Equal = false;
                    competitor.Rank.Value = 0;
                }

                rank++;
                previous = competitor;
            }
        }
    }
}
