/*
 * Shows the selected tournament for editing: loading binds it as the data context and picks the
 * title, and closing commits any pending grid edit before saving the database.
 */
using System.Windows;
using System.Windows.Controls;
using ShowJumping.Exchange.Localization;
using ShowJumping.Timing.Competition;

namespace ShowJumping.Timing.Views
{
    public partial class HorsesWindow: evdaro.Wpf.WindowBase
    {

        private App app;

        private Tournament tournament;

        public HorsesWindow()
        {
            InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            app = Application.Current as App;
            if (app == null) {
                return;
            }
            tournament = app.Database.SelectedTournament;
            // A nonzero sports type gives the dogs title; zero gives horses.
            Title = ((int) app.Settings.SportsType != 0) ? Strings.Dogs : Strings.Horses;
            DataContext = tournament;
        }

        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Commit first so a row still in edit mode is included in the save.
            datagrid.CommitEdit(DataGridEditingUnit.Row, true);
            app.Database.SaveChanges();
        }

    }

}
