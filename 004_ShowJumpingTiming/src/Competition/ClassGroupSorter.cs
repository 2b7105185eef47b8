/*
 * Orders class competitors for a grouped result list and then numbers them. Compare works through
 * three keys on each competitor's latest round entry: the higher jump-off number comes first, then
 * entries qualified for a following jump-off go ahead of the rest, and last comes the
 * RoundSorter's own ordering. AssignGroupRanks hands a list already in that order to
 * ClassSorter.AssignRanks, counting ranks from 1.
 */
using System.Collections.Generic;

namespace ShowJumping.Timing.Competition
{
    public class ClassGroupSorter : IComparer<ClassCompetitor>
    {
        private Class klasse;
        private RoundSorter roundComparer;
        private ClassSorter klassementSorter;

        public ClassGroupSorter(Class klasse)
        {
            this.klasse = klasse;
            klassementSorter = new ClassSorter();
            roundComparer = new RoundSorter();
            roundComparer.CompareGroups = false;
        }

        public int Compare(ClassCompetitor x, ClassCompetitor y)
        {
            int result = 0;
            result = CompareJumpOffNr(x, y);
            if (result != 0)
            {
                return result;
            }

            result = CompareNextRoundJumpOffStartpos(x.LatestRoundCompetitor, y.LatestRoundCompetitor);
            if (result != 0)
            {
                return result;
            }

            result = roundComparer.Compare(x.LatestRoundCompetitor, y.LatestRoundCompetitor);
            if (result != 0)
            {
                return result;
            }

            return 0;
        }

        private int CompareNextRoundJumpOffStartpos(RoundCompetitor a, RoundCompetitor b)
        {
            // Two qualified entries go by ascending start position, so 4 comes before 7. A single
            // qualified entry sorts ahead of an unqualified one. Two unqualified entries tie and
            // fall through to the next key.
            if (a.IsQualifiedForNextRoundAndNextRoundIsJumpOff && b.IsQualifiedForNextRoundAndNextRoundIsJumpOff)
            {
                return a.StartPosition - b.StartPosition;
            }
            else if (a.IsQualifiedForNextRoundAndNextRoundIsJumpOff)
            {
                return -1;
            }
            else if (b.IsQualifiedForNextRoundAndNextRoundIsJumpOff)
            {
                return 1;
            }


            return 0;
        }

        private int CompareJumpOffNr(ClassCompetitor x, ClassCompetitor y)
        {
            // The reversed subtraction gives descending order: JumpOffNr 2 against 1 yields -1, so
            // the later jump-off is listed first.
            return y.LatestRoundCompetitor.JumpOffNr - x.LatestRoundCompetitor.JumpOffNr;
        }

        internal void AssignGroupRanks(List<ClassCompetitor> resultlist)
        {
            klassementSorter.AssignRanks(resultlist, 1);
        }
    }
}
