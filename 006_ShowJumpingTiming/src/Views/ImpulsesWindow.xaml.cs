/*
 * Hosts five channel controls, one for each configured timing channel, and binds itself to the
 * selected tournament. On load each control gets its channel name from the settings, and the
 * control's setter refreshes its header. Clear All empties the tournament's timestamp list but
 * does not call SaveChanges.
 */
using evdaro.Wpf;
using System.Windows;
using System.Windows.Controls;

namespace ShowJumping.Timing.Views
{
    /// <summary>
    /// Interaction logic for ImpulsesWindow.xaml
    /// </summary>
    public partial class ImpulsesWindow : WindowBase
    {
        App ap;

        public ImpulsesWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ap = Application.Current as App;
            if (ap == null) return;

            DataContext = ap.Database.SelectedTournament;

            // Each assignment goes through the Channel property, which also rebuilds that
            // control's header text.
            finishChannelControl.Channel = ap.Settings.ChannelFinish;
            resumeChannelControl.Channel = ap.Settings.ChannelResume;
            countdownStartChannelControl.Channel = ap.Settings.ChannelCountdownStart;
            startChannelControl.Channel = ap.Settings.ChannelStart;
            pauseChannelControl.Channel = ap.Settings.ChannelPause;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        private void ClearAll_Click(object sender, RoutedEventArgs e)
        {
            ap.Database.SelectedTournament.Timestamps.Clear();
        }
    }
}
