/*
 * Orders class competitors into groups: higher jump-off numbers come first, then entrants
 * qualified for a following jump-off ahead of the rest, ordered among themselves by start
 * position, and last the round comparison of their latest rounds. Ranks for the sorted list are
 * handed out by ClassSorter.
 */
using System.Collections.Generic;

namespace ShowJumping.Timing.Competition
{
	public class ClassGroupSorter : IComparer<ClassCompetitor>
	{
		private Class klasse;
		private RoundSorter roundSorter;
		private ClassSorter classSorter;

		public ClassGroupSorter(Class klasse)
		{
			this.klasse = klasse;
			classSorter = new ClassSorter();

			roundSorter = new RoundSorter();
			// Grouping is already settled by the first steps of Compare, so the round comparison
			// is told not to compare groups again.
			roundSorter.CompareGroups = false;
		}

		public int Compare(ClassCompetitor x, ClassCompetitor y)
		{
			int diff = 0;

			diff = SortByJumpOffNr(x, y);
			if (diff != 0)
				return diff;

			diff = SortByQualifiedForJumpOffQuali(x.LatestRoundCompetitor, y.LatestRoundCompetitor);
			if (diff != 0)
				return diff;

			diff = roundSorter.Compare(x.LatestRoundCompetitor, y.LatestRoundCompetitor);
			if (diff != 0)
				return diff;

			return 0;
		}

		private int SortByQualifiedForJumpOffQuali(RoundCompetitor a, RoundCompetitor b)
		{
			if (a.IsQualifiedForNextRoundAndNextRoundIsJumpOff && b.IsQualifiedForNextRoundAndNextRoundIsJumpOff)
			{
				return a.StartPosition - b.StartPosition;
			}

			if (a.IsQualifiedForNextRoundAndNextRoundIsJumpOff)
			{
				return -1;
			}

			if (b.IsQualifiedForNextRoundAndNextRoundIsJumpOff)
			{
				return 1;
			}

			return 0;
		}

		private int SortByJumpOffNr(ClassCompetitor a, ClassCompetitor b)
		{
			// Subtracting a from b sorts in descending order: a jump-off number of 2 against 1
			// gives -1, so the later jump-off comes first.
			return b.LatestRoundCompetitor.JumpOffNr - a.LatestRoundCompetitor.JumpOffNr;
		}

		internal void AssignRanks(List<ClassCompetitor> resultlist)
		{
			classSorter.AssignRanks(resultlist);
		}
	}
}
