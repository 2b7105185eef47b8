/*
 * Sends class data and the current rider's state to an infosystem connection. It builds on the
 * shared Communication base, which gets the app dispatcher and the InfosystemExchange settings.
 * ClassChanged converts a class, adds the configured message and arena id, and sends it.
 * CurrentRiderChanged converts the competitor but sends only when a throttle check finds something
 * new; that check relies on the last sent state, elapsed-time value and send time kept in fields
 * between calls. Without an infosystem license, horse and rider names are shuffled before anything
 * goes out.
 */
using System;
using System.Diagnostics;
using System.Windows;
using evdaro.Assorted;
using evdaro.Communication;
using evdaro.Wpf;
using ShowJumping.Timing.Competition;
using ShowJumping.Web.Exchange;

namespace ShowJumping.Timing.Communication
{
    public class InfosystemExchange : evdaro.Communication.Communication
    {
        private App app;
        private CurrentRider lastSentState;
        private CurrentRider lastState;
        private long? lastSentElapsedTime;
        private long? lastElapsedTime;
        /// <summary>
        /// Largest allowed gap between the last sent and the current elapsed-time values before a
        /// resend is forced.
        /// </summary>
        private const long ElapsedTimeTolerance = 1500;
        /// <summary>
        /// Starts at MinValue so the interval check never blocks the first send.
        /// </summary>
        private DateTime lastStateSendTime = DateTime.MinValue;

        public InfosystemExchange()
            :
            base(new SynchronizeInvokeWrapper((App.Current as App).Dispatcher),
                (App.Current as App).Settings.InfosystemExchange)
        {
            // The base class raises PortConnectionStateChanged, and this handler shows the license
            // warning.
            app = App.Current as App;
            base.PortConnectionStateChanged += InfosystemExchange_PortConnectionStateChanged;
        }

        private void InfosystemExchange_PortConnectionStateChanged(object sender, PortConnectionStateChangedEventArgs e)
        {
            // The license warning is shown only on the Daldemex build, and only when the connection
            // comes up.
            if (e.ConnectionState == enumConnectionState.Connected && this.app.Settings.IsDaldemexVersion)
            {
                // The message box is owned by the main window, so it appears on top of the app.
                if (!this.app.HasInfosystemLicense)
                {
                    MessageBox.Show(this.app.MainWindow, ShowJumping.Exchange.Localization.Strings.NoInfosystemLicensePresent, ShowJumping.Exchange.Localization.Strings.Warning, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
        }

        internal void ClassChanged(Competition.Class tclass)
        {
            ShowJumping.Web.Exchange.Class uclass = tclass.ToInfosystem();

            // The configured message and the arena id are set on the converted object, not on the
            // competition class.
            uclass.Message = this.app.Settings.InfosystemMessage;

            uclass.ArenaId = GetArenaId(tclass);

            // Names are shuffled on the converted lists. A null Horse or Rider becomes an empty
            // string, and a null list or entry set is skipped.
            if (!app.HasInfosystemLicense)
            {
                if (uclass.RecentStartlist?.Entries != null)
                {
                    foreach (StartlistCompetitor entry in uclass.RecentStartlist.Entries)
                    {
                        entry.Horse = entry.Horse?.Shuffle() ?? "";
                        entry.Rider = entry.Rider?.Shuffle() ?? "";
                    }
                }

                if (uclass.RecentResultlist?.Entries != null)
                {
                    foreach (ResultlistCompetitor entry in uclass.RecentResultlist.Entries)
                    {
                        entry.Horse = entry.Horse?.Shuffle() ?? "";
                        entry.Rider = entry.Rider?.Shuffle() ?? "";
                    }
                }

                if (uclass.RecentRidersToCome?.Entries != null)
                {
                    foreach (StartlistCompetitor entry in uclass.RecentRidersToCome.Entries)
                    {
                        entry.Horse = entry.Horse?.Shuffle() ?? "";
                        entry.Rider = entry.Rider?.Shuffle() ?? "";
                    }
                }

                if (uclass.RecentTeamResultlist?.Entries != null)
                {
                    foreach (TeamResultlistCompetitor entry in uclass.RecentTeamResultlist.Entries)
                    {
                        entry.Horse = entry.Horse?.Shuffle() ?? "";
                        entry.Rider = entry.Rider?.Shuffle() ?? "";
                    }
                }
            }

            Send(uclass);
        }

        private static readonly TimeSpan stateSendInterval = TimeSpan.FromSeconds(12);

        /// <summary>
        /// Converts the Stopwatch tick count into thirtieths of a second, so the result does not
        /// depend on the timer's frequency.
        /// </summary>
        private static long CurrentRiderUpdateTimestamp => System.Diagnostics.Stopwatch.GetTimestamp() * 30 / System.Diagnostics.Stopwatch.Frequency;

        private static long? CalculateElapsedTime(CurrentRider state, long currentUpdateTimestamp)
        {
            // A stopped clock or a missing running time gives null, and HaveTimesDiverged never
            // treats null as divergence.
            if (!state.IsRunningTimeTicking || state.RunningTimeMs == null)
                return null;
                
            // The running time is added when the clock counts down and subtracted when it counts
            // up.
            return state.TicksDown
                ? currentUpdateTimestamp + state.RunningTimeMs.Value
                : currentUpdateTimestamp - state.RunningTimeMs.Value;
        }

        private static bool HaveTimesDiverged(long? first, long? last)
        {
            // Example: first 10000 and last 11600 differ by 1600, which is above 1500, so they
            // have diverged. A difference of exactly 1500 has not.
            return first != null && last != null && Math.Abs(last.Value - first.Value) > ElapsedTimeTolerance;
        }

        private static bool HaveStatesDiverged(CurrentRider lastState, CurrentRider currentState)
        {
            // With nothing sent yet, the state always counts as changed.
            if (lastState == null) return true;
            if (lastState.Bib != currentState.Bib) return true;
            if (lastState.Rider != currentState.Rider) return true;
            if (lastState.Horse != currentState.Horse) return true;
            if (lastState.HeadNr != currentState.HeadNr) return true;
            if (lastState.Phase != currentState.Phase) return true;
            if (lastState.Rank != currentState.Rank) return true;
            if (lastState.Faults != currentState.Faults) return true;
            if (lastState.TeamRank != currentState.TeamRank) return true;
            if (lastState.Total != currentState.Total) return true;
            if (lastState.IsRunningTimeTicking != currentState.IsRunningTimeTicking) return true;
            if (lastState.TicksDown != currentState.TicksDown) return true;

            // Time is compared only while the clock is stopped. While it ticks, Time changes all
            // the time and is left to the elapsed-time check.
            if (!currentState.IsRunningTimeTicking && lastState.Time != currentState.Time)
                return true;

            return false;
        }

        /// <summary>
        /// Sends the current rider (as the CurrentRiders of its arena) when its state changed, its
        /// running time drifted beyond the tolerance, or stateSendInterval passed since the last
        /// send. Without an infosystem license the names sent are shuffled.
        /// </summary>
        internal void CurrentRiderChanged(RoundCompetitor competitor)
        {
            if (competitor == null)
                return;
            CurrentRider state = competitor.ToInfosystem();
            long? elapsedTime = CalculateElapsedTime(state, CurrentRiderUpdateTimestamp);
            lastState = state;
            lastElapsedTime = elapsedTime;
            // Returns early only when all three hold: no state change, no time drift, and less
            // than 12 seconds since the last send.
            if (!HaveStatesDiverged(lastSentState, state) && !HaveTimesDiverged(lastSentElapsedTime, elapsedTime)
                && DateTime.Now - lastStateSendTime < stateSendInterval)
                return;
            // Names are shuffled on the clone, not on state. State is kept as lastSentState for
            // later comparisons.
            CurrentRider sent = state.Clone();
            if (!app.HasInfosystemLicense)
            {
                sent.Horse = sent.Horse?.Shuffle() ?? "";
                sent.Rider = sent.Rider?.Shuffle() ?? "";
            }
            Send(new CurrentRiders { ArenaId = GetArenaId(competitor), Riders = new[] { sent } });
            lastSentState = state;
            lastSentElapsedTime = elapsedTime;
            lastStateSendTime = DateTime.Now;
        }

        private string GetArenaId(RoundCompetitor competitor)
        {
            // A null competitor gives an empty arena id.
            if (competitor == null) return "";
            return GetArenaId(competitor.Round.Class);
        }

        private string GetArenaId(Competition.Class tclass)
        {
            // When the class has no arena set (null or empty), the tournament's default arena id
            // is used instead.
            string arenaId = tclass.Settings.Arena;
            
            if (String.IsNullOrEmpty(arenaId))
                arenaId = tclass.Tournament.Settings.DefaultArenaId;

            return arenaId;
        }
    }
}
