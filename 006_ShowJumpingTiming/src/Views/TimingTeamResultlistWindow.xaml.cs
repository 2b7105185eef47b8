using ShowJumping.Timing.Competition;
using evdaro.Wpf;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace ShowJumping.Timing.Views
{
	/// <summary>
	/// Interaction logic for TimingTeamResultlistWindow.xaml
	/// </summary>
	public partial class TimingTeamResultlistWindow : WindowBase
	{
		#region Fields

		private App app;
		private Tournament tournament;

		#endregion

		#region Constructors

		public TimingTeamResultlistWindow()
		{
			InitializeComponent();
		}

		#endregion

		#region Event handlers
		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			this.app = System.Windows.Application.Current as App;
			if (this.app == null) return;
			//Set the tournament as data context for the window
			this.tournament = this.app.Database.SelectedTournament;
			this.DataContext = this.tournament;

			// The report is tied to the Report button and gets its class only through the Refresh
			// handler below.
			new Reports.TeamResultlistReport(null, this.TeamResultlistReportButton).Refresh += this.TeamResultlistReport_Refresh;
		
		}
		

		private void TeamResultlistReport_Refresh(object sender, evdaro.Reports.RefreshEventArgs e)
		{
			//Get the selected class
			Class c = this.app.Database.SelectedTournament.SelectedClass;
			// Cancelling the refresh stops the report when no class is selected.
			if (c == null)
			{
				//Not selectable - cancel it
				e.Cancel = true;
				return;
			}

			//Fill in all data the report needs
			(sender as Reports.TeamResultlistReport).Class = c;

		}

		private void UserControl_Closing(object sender, CancelEventArgs e)
		{
		}



		private void RefreshButton_Click(object sender, RoutedEventArgs e)
		{
			this.RefreshResultlist();
		}

		#endregion

		#region Private methods
		void RefreshResultlist()
		{
			Class c = this.tournament.SelectedClass;

			//Update the result list
			if (c != null) c.Update(true);
			// Publishing happens even when no class is selected, passing null in that case.
			this.app.InfosystemExchange.ClassChanged(this.tournament.SelectedClass);
			
		}
		#endregion
	}
}
