/*
 * Shows the selected competitor's points, time faults, runtime, total and rank for the tournament
 * that was selected when the window loaded. Instead of binding to those values, a DispatcherTimer
 * polls every two seconds and copies their display strings into text blocks. The timer is created
 * and started in Window_Loaded and stopped in Window_Closing.
 */
using ShowJumping.Timing.Competition;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;

namespace ShowJumping.Timing.Views
{
    public partial class TimingOverviewWindow : evdaro.Wpf.WindowBase
    {
        private App ap;
        private Tournament _tournament;
        private DispatcherTimer _overviewTimer;

        public TimingOverviewWindow()
        {
            InitializeComponent();
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ap = Application.Current as App;
            if (ap == null)
                return;
            // Captured once; a tournament selected later is not followed, but its selected class,
            // round and competitor are re-read on every tick.
            _tournament = ap.Database.SelectedTournament;

            _overviewTimer = new DispatcherTimer();
            _overviewTimer.Tick += _overviewTimer_Tick;

            // Set datacontext
            this.DataContext = _tournament;

            _overviewTimer.Interval = TimeSpan.FromSeconds(2);

            _overviewTimer.Start();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Stops the ticks so the handler no longer writes to a closing window.
            _overviewTimer.Stop();
            _overviewTimer = null;
        }

        private void _overviewTimer_Tick(object sender, EventArgs e)
        {
            // Any missing link in tournament, class, round or competitor leaves rc null and blanks
            // every field.
            var cl = _tournament?.SelectedClass;
            RoundCompetitor rc = cl?.SelectedRound?.SelectedCompetitor;

            PointsTextBlock.Text = rc != null && rc.HasValidState ? rc.TotalPointsOrFaultsForDisplayString : "";

            TimeExceedingTextBlock.Text = rc != null && rc.HasValidState ? rc.TimeExceedingFaultsString : "";

            RuntimeTextBlock.Text = rc != null && rc.HasValidState ? rc.RuntimeInCurrentPhaseForDisplayString : "";

            // Unlike the other fields, the total is shown even when HasValidState is false.
            TotalTextBlock.Text = rc != null ? rc.TotalString : "";

            RankTextBlock.Text = rc != null && rc.HasValidState ? rc.RankForDisplayString : "";
        }
    }
}
