/*
 * Lets an operator fake timing impulses and send test lines to the printer. Each button looks up a
 * configured channel name and passes it to OnChannel. OnChannel raises a channel event, stamped
 * with the current clock time, on the timing port's event source, the same path a real impulse
 * takes.
 */
using evdaro.Competition;
using evdaro.Communication.Timing;
using evdaro.Wpf;
using System.Windows;
using System.Windows.Input;

namespace ShowJumping.Timing.Windows
{
    /// <summary>
    /// Interaction logic for DebugWindow.xaml
    /// </summary>
    public partial class DebugWindow : WindowBase
    {
        App ap;

        public DebugWindow()
        {
            InitializeComponent();

            // This is assigned once at construction, so every handler relies on
            // Application.Current being an App.
            ap = Application.Current as App;
        }

        private void ZeroButton_Click(object sender, RoutedEventArgs e)
        {
            OnChannel(ap.Settings.ChannelCountdownStart);
        }

        private void PauseButton_Click(object sender, RoutedEventArgs e)
        {
            OnChannel(ap.Settings.ChannelPause);
        }

        private void StartButton_Click(object sender, RoutedEventArgs e)
        {
            OnChannel(ap.Settings.ChannelStart);
        }

        private void FinishButton_Click(object sender, RoutedEventArgs e)
        {
            OnChannel(ap.Settings.ChannelFinish);
        }

        private void OnChannel(string channel)
        {
            // The event time is read at the moment of the click, so it matches the clock that real
            // impulses use.
            ap.Timing.TimingPort.TimingEvents.OnChannel(new ChannelEventArgs() { Channel = channel, Time = Clock.CurrentTime });
        }

        private void PrintTextBox_KeyUp(object sender, KeyEventArgs e)
        {
            // Only the Enter key prints. The text stays in the box, so pressing Enter again prints
            // the same line again.
            if (e.Key == Key.Enter)
            {
                ap.Printer.PrintLine(PrintTextBox.Text);
            }
        }

        private void ResumeButton_Click(object sender, RoutedEventArgs e)
        {
            OnChannel(ap.Settings.ChannelResume);
        }
    }
}
