/*
 * Orders team start list entries that share a Rank.Value, first by their latest round entry's bib
 * and then by class bib. Entries with different Rank.Value values compare as 0, so this comparer
 * never separates them by rank.
 */
using System.Collections.Generic;

namespace ShowJumping.Timing.Competition
{
    public class ClassTeamStartlistSorter : IComparer<ClassCompetitor>
    {

        private Class klasse;

        public ClassTeamStartlistSorter(Class klasse)
        {
            this.klasse = klasse;
        }


        public int Compare(ClassCompetitor x, ClassCompetitor y)
        {
            int result = 0;

            // For example, two teams both at rank 2 with latest-round bibs 14 and 9 are ordered
            // with the bib-9 team first.
            if (x.Rank.Value == y.Rank.Value)
            {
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
            }

            return 0;
        }

        public static int SortByBib(ClassCompetitor x, ClassCompetitor y)
        {
            return x.Bib - y.Bib;
        }

        public static int SortByStartPos(ClassCompetitor x, ClassCompetitor y)
        {
            return x.LatestRoundCompetitor.Bib - y.LatestRoundCompetitor.Bib;
        }
    }
}
