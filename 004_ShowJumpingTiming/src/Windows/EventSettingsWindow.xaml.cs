/*
 * Window that edits a competition's event settings by binding to it, fills two precision combo
 * boxes, and opens a further settings dialog for the same competition.
 */
using evdaro.UserInterface;
using ShowJumping.Timing.Competition;
using System.Windows;
using System.Windows.Input;

namespace ShowJumping.Timing.Windows
{
    /// <summary>
    /// Interaction logic for EventSettingsWindow.xaml
    /// </summary>
    public partial class EventSettingsWindow : Window
    {
        private MainCompetition competition;

        public EventSettingsWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor so InitializeComponent creates the combo boxes
        /// before they are filled; the parameterless one alone leaves competition null.
        /// </summary>
        public EventSettingsWindow(MainCompetition competition)
            : this()
        {
            this.competition = competition;
            DataContext = competition;
            evdaro.Communication.Timing.Timing.FillPrecision(TimePrecisionComboBox);
            evdaro.Communication.Timing.Timing.FillPrecision(PointsPrecisionComboBox);
        }

        /// <summary>
        /// Handles release of the left mouse button rather than a Click event.
        /// </summary>
        private void ConfigurationButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            EditSettings.ShowDialog(competition);
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
