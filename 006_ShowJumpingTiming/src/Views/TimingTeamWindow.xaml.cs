/*
 * Shows the selected competitor's team result on the videowall and keeps it current. On
 * initialization the window takes the app's selected tournament as data context and subscribes to
 * its RoundUpdated event. The output button and that event both lead to UpdateResultWindow, which
 * unloads the layout it loaded before, loads the team layout named in settings, fills its fields
 * between BeginSetProperties and EndSetProperties, and shows it. The loaded layout is kept in
 * window, and only while that field is non-null do round updates redraw the wall.
 */
using ShowJumping.Timing.Competition;
using evdaro.Wpf;
using Screens.Exchange;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ShowJumping.Timing.Windows;

namespace ShowJumping.Timing.Views
{
	/// <summary>
	/// Interaction logic for TimingTeamWindow.xaml
	/// </summary>
	public partial class TimingTeamWindow : WindowBase
	{
		#region Fields

		private App app;
		private Tournament tournament;
		/// <summary>
		/// Null while no team layout is loaded; CloseWindow resets it and Tournament_RoundUpdated
		/// checks it.
		/// </summary>
		public ScreensClientLayout window;

		#endregion

		#region Constructors

		public TimingTeamWindow()
		{
			// Each construction overwrites Instance, so it refers to the most recently created
			// window.
			Instance = this;
			InitializeComponent();
		}

		#endregion

		#region Event handlers

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{

		}

		private void TimingWindow_Initialized(object sender, EventArgs e)
		{
			this.app = System.Windows.Application.Current as App;
			// Returning here also skips the RoundUpdated subscription below.
			if (this.app == null) return;

			//Set the tournament as data context for the window
			this.tournament = this.app.Database.SelectedTournament;
			this.DataContext = this.tournament;

			// The handler is attached to the tournament selected at this moment, the same object
			// stored in tournament.
			this.app.Database.SelectedTournament.RoundUpdated += this.Tournament_RoundUpdated;
		}

		private void TimingWindow_Closing(object sender, CancelEventArgs e)
		{
			
		}

		private void searchRiderButton_Click(object sender, RoutedEventArgs e)
		{
			NationsCountdownWindow w = new NationsCountdownWindow();

			w.ShowDialog();
		}

		public static TimingTeamWindow Instance { get; internal set; }
		#endregion
	
		private void OutputTeamButton_Click(object sender, RoutedEventArgs e)
		{
            this.UpdateResultWindow();
        }
        private void UpdateResultWindow()
        {
            // If no class, round or competitor is selected, cc is null and nothing on the wall
            // changes, so a previously shown layout stays loaded.
            var cc = this.tournament.SelectedClass?.SelectedRound?.SelectedCompetitor;
            if (cc != null)
            {
                var team = cc.TeamCompetitor;
                if (team != null)
                {
                    // Each press unloads the previous layout before loading a fresh one, so
                    // CloseWindow unloads the only one still loaded.
                    this.CloseWindow();
                    // The layout name comes from settings, so a different team layout needs no
                    // code change.
                    this.window = this.app.Videowall.LoadLayout(this.app.Settings.VideowallTeamLayout);
                    this.window.BeginSetProperties(false);
                    this.window.SetProperty("GC_ClassName", "TeamResult", cc.Round.Class.Name);

                    this.window.SetProperty("GC_StartOrder", "TeamResult", team.BibString);
                    this.window.SetProperty("GC_TeamName", "TeamResult", team.Team);
                    this.window.SetProperty("GC_TeamName_Top", "TeamResult_Top", team.Team);

                    // Ten slots with three rounds each are blanked first, so slots of a smaller
                    // team, or rounds without a ride, show empty text instead of the layout's own
                    // content. Field names join slot and round, e.g. slot 3, round 2 gives
                    // "GC_Runtime32".
                    for (int i = 0; i < 10; i++) {
                        this.window.SetProperty("GC_RiderName" + (i + 1), "TeamResult", "");
                        this.window.SetProperty("GC_Runtime" + (i + 1) + "1", "TeamResult", "");
                        this.window.SetProperty("GC_PointsFaults" + (i + 1) + "2", "TeamResult", "");
                        this.window.SetProperty("GC_Runtime" + (i + 1) + "2", "TeamResult", "");
                        this.window.SetProperty("GC_PointsFaults" + (i + 1) + "1", "TeamResult", "");
                        this.window.SetProperty("GC_Runtime" + (i + 1) + "3", "TeamResult", "");
                        this.window.SetProperty("GC_Rider" + (i + 1), "TeamResult", "");
                        this.window.SetProperty("GC_Horse" + (i + 1), "TeamResult", "");
                        this.window.SetProperty("GC_PointsFaults" + (i + 1) + "3", "TeamResult", "");
                    }

                    for (int i = 0; i < team.Members.Count; i++)
                    {
                        this.window.SetProperty("GC_RiderName" + (i + 1), "TeamResult", team.Members[i].RiderNameShort);
                        this.window.SetProperty("GC_Horse" + (i + 1), "TeamResult", team.Members[i].HorseName);
                        this.window.SetProperty("GC_Rider" + (i + 1), "TeamResult", team.Members[i].RiderNameForOutput);

                        for (int j = 0; j < team.TeamRounds.Count; j++)
                        {
                            // The member's ride in each team round is found by horse; with no
                            // match, that slot and round keep the blanks set above.
                            var rideResult = team.TeamRounds[j].Members.FirstOrDefault(c => c.Horse == team.Members[i].Horse);
                            if (rideResult != null)
                            {
                                // Unit suffixes are removed so only the figure shows, e.g. "4
                                // Fault(s)" becomes "4". Both fields of the ride are hidden when
                                // it does not count in the team.
                                this.window.SetProperty("GC_PointsFaults" + (i + 1) + (j + 1), "TeamResult", rideResult.TotalString.Replace(" Fault(s)", "").Replace(" point(s)", ""));
                                this.window.SetProperty("GC_PointsFaults" + (i + 1) + (j + 1), "Visible", rideResult.CountInTeam ? "True" : "False");

                                this.window.SetProperty("GC_Runtime" + (i + 1) + (j + 1), "TeamResult", rideResult.RuntimeString);
                                this.window.SetProperty("GC_Runtime" + (i + 1) + (j + 1), "Visible", rideResult.CountInTeam ? "True" : "False");
                            }
                        }
                    }

                    this.window.SetProperty("GC_Rank", "TeamResult", team.RankString);
                    this.window.SetProperty("GC_PointsFaults", "TeamResult", team.TotalPointsOrFaultsString);
                    this.window.SetProperty("GC_Runtime", "TeamResult", team.RuntimeString);


                    // Closes the batch opened by BeginSetProperties before the layout is shown.
                    this.window.EndSetProperties();
                    this.window.Show();
                }
            }
        }
        #region Private methods
        /// <summary>
        /// A team shown on the videowall is shown again with the updated results.
        /// </summary>
        private void Tournament_RoundUpdated(object sender, RoundUpdatedEventArgs e)
        {
            // Only redraws while a team is on the wall. If no competitor is selected anymore, the
            // layout is unloaded and not replaced, window stays null, and later updates stop
            // redrawing.
            if (this.window != null)
            {
                this.CloseWindow();
                this.UpdateResultWindow();
            }
        }

        internal void CloseWindow()
		{
			if (this.window != null) this.app.Videowall.UnloadLayout(this.window);
			this.window = null;
		}
		#endregion
	}
}
