/*
 * Lets the user edit the selected tournament's riders in a grid. Loading binds the window to that
 * tournament and picks the title by sports type; closing commits any open row edit and saves the
 * database. The copy button overwrites each rider's Nation with its State.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using ShowJumping.Timing.Competition;

namespace ShowJumping.Timing.Views
{
    /// <summary>
    /// Interaktionslogik für RidersWindow.xaml
    /// </summary>
    public partial class RidersWindow
    {
        #region Constructor

        public RidersWindow()
        {
            InitializeComponent();
        }

        #endregion

        #region Events

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            app = Application.Current as App;

            if (app == null)
            {
                return;
            }

            ds = app.Database.SelectedTournament;

            // Show jumping titles the window Riders; any other sports type gets the dog guide
            // string.
            Title = app.Settings.SportsType == SportsTypes.ShowJumping
                ? global::ShowJumping.Exchange.Localization.Strings.Riders
                : global::ShowJumping.Exchange.Localization.Strings.DogGuide;

            DataContext = ds;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Committing first puts a row still being edited into the saved changes.
            datagrid.CommitEdit(DataGridEditingUnit.Row, true);

            app.Database.SaveChanges();
        }

        private void CopyVerbandToNationButton_Click(object sender, RoutedEventArgs e)
        {
            foreach (Rider r in app.Database.SelectedTournament.Riders)
            {
                r.Nation = r.State;
                // By the PropertyChanged convention, an empty name refreshes every bound property
                // of the rider.
                r.OnPropertyChanged("");
            }
        }

        #endregion

        #region Variables

        App app;
        Tournament ds;

        #endregion
    }
}
