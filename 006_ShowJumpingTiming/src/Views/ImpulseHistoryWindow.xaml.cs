/*
 * Shows the impulse history of the selected tournament next to a clock that refreshes every
 * second. OnInitialized binds the window to the tournament and starts a DispatcherTimer, which
 * Window_Closing stops. Clicking a timestamp passes it to the timing window, if one is open, and
 * copies its time. Clicking the clock or a menu item turns off the timing module's
 * SyncClockAllInputs flag. Delete All empties the timestamp list and saves the database.
 */
using evdaro.Competition;
using evdaro.Communication.Timing;
using ShowJumping.Timing.Competition;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace ShowJumping.Timing.Views
{
    /// <summary>
    /// Interaction logic for ImpulseHistoryWindow.xaml
    /// </summary>
    public partial class ImpulseHistoryWindow : evdaro.Wpf.WindowBase
    {
        App ap;
        Tournament ds;
        DispatcherTimer timer;
        DateTime dtime = DateTime.MinValue;

        public ImpulseHistoryWindow()
        {
            InitializeComponent();
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            ap = Application.Current as App;
            // Without an App instance no tournament is bound and the timer is never created.
            if (ap == null) return;

            ds = ap.Database.SelectedTournament;

            timer = new DispatcherTimer();
            // One tick per second matches the seconds shown on the clock.
            timer.Interval = TimeSpan.FromSeconds(1);
            timer.Tick += new EventHandler(timer_Tick);
            DataContext = ds;
            timer.Start();
        }

        static List<ChannelEventArgs> argsList = new List<ChannelEventArgs>();

        void timer_Tick(object sender, EventArgs e)
        {
            // The date, with the full month name, goes on the first line and the 24-hour time on
            // the second.
            ClockTextBlock.Text = Clock.CurrentDateTime.ToString("d MMMM yyyy\nHH:mm:ss");
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            timer.Stop();
        }

        private void UIElement_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            Timestamp ts = (sender as FrameworkElement).DataContext as Timestamp;
            if (ts != null)
            {
                var tw = ap.DockingManager.TimingWindow;
                if (tw != null)
                    tw.OnTimestampReceived(ts, true, false);
                // The copied text is the time at 1/1000 precision, rounded down, the same format
                // the channel control uses.
                Clipboard.SetText(ts.Time.ToString(Precision.p1_1000, false, RoundingMode.RoundDown));
            }

        }

        private void ClockBorder_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ap.Timing.SyncClockAllInputs = false;
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            ap.Timing.SyncClockAllInputs = false;
        }

        private void DeleteAll_Click(object sender, RoutedEventArgs e)
        {
            // The list is cleared first so that SaveChanges writes the removal to the database.
            ds.Timestamps.Clear();

            // The wait cursor shows only while the save runs and is set back to the arrow
            // afterwards.
            Cursor = Cursors.Wait;
            ap.Database.SaveChanges();
            Cursor = Cursors.Arrow;
        }
    }
}
