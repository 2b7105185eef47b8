using evdaro.Assorted;
using ShowJumping.Timing.Competition;

namespace ShowJumping.Timing.Communication
{
    public partial class DaldemexOldDisplay
    {
        /// <summary>
        /// Live mode of the older board: line 1 the rank and running time, line 2 the bib and
        /// faults, each field right aligned (rank 3, time 8, bib 3, faults 6 characters). Without a
        /// selected competitor both lines are blank; an invalid state (eliminated, retired, ...)
        /// shows its rank-or-state text instead of the time.
        /// </summary>
        private void OnLive()
        {
            RoundCompetitor competitor = this.tournament.SelectedClass?.SelectedRound?.SelectedCompetitor;
            if (competitor == null)
            {
                OnClear();
                return;
            }
            string runtime = competitor.RuntimeInCurrentPhaseForDisplay.Value >= 0
                ? competitor.RuntimeInCurrentPhaseForDisplayString
                : new evdaro.Competition.Time().ToSecondsString(competitor.Round.Class.Settings.TimePrecision);
            string rank = competitor.RankForDisplay != null && competitor.RankForDisplay.Value > 0 ? competitor.RankForDisplay.Value.ToString() : "";
            if (!competitor.HasValidState)
            {
                rank = "";
                runtime = competitor.RankOrStateForDisplayString;
            }
            this.RankRuntimeString = rank.Trim(3, StringExtensions.enumAlignment.Right, " ", false)
                + (runtime ?? "").Trim(8, StringExtensions.enumAlignment.Right, " ", false);
            this.BibFaultsString = competitor.BibString.Trim(3, StringExtensions.enumAlignment.Right, " ", false)
                + (competitor.TotalPointsOrFaultsForDisplayString ?? "").Trim(6, StringExtensions.enumAlignment.Right, " ", false);
        }
    }
}
