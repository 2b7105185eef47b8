/*
 * Orders team entries that share a rank value, first by latest-round bib and then by class bib.
 * Entries with different rank values compare as equal, so their relative order is left to the
 * sort.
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
			int diff = 0;
			if (x.Rank.Value == y.Rank.Value)
			{
				diff = SortByStartPos(x, y);
				if (diff != 0)
					return diff;

				diff = SortByBib(x, y);
				if (diff != 0)
					return diff;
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
