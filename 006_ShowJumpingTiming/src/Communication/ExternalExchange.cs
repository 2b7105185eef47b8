/*
 * Streams the live timing state of the currently selected competitor as JSON through the inherited
 * communication channel. A background thread polls every 10 ms, but only after the database
 * loading event has stored the selected tournament; the tournament field is written on the event's
 * thread and read on the polling thread. Each poll builds a packet and drops it when a Countdown
 * or Finished time still shows the same whole second as the last sent packet. Otherwise the packet
 * is sent when its JSON differs from the previous poll, or when an identical state has gone 4
 * seconds without a send.
 */
using Newtonsoft.Json;
using ShowJumping.Exchange.Exchange;
using ShowJumping.Timing.Competition;
using System;
using System.Threading;
using System.Windows;

namespace ShowJumping.Timing.Communication
{
    public class ExternalExchange : evdaro.Communication.Communication
    {
        /// <summary>
        /// Null when the running application is not App; the constructor then returns before
        /// subscribing or starting the thread.
        /// </summary>
        private App app = Application.Current as App;
        private Thread thread;
        private Tournament tournament;
        /// <summary>
        /// JSON of the latest poll that reached the comparison, whether or not it was sent.
        /// </summary>
        private string lastJson;
        /// <summary>
        /// Time of the last actual send, used for the 4-second repeat rule.
        /// </summary>
        private DateTime lastSuccess;
        /// <summary>
        /// Last packet actually sent; only its Time is compared.
        /// </summary>
        private ExchangeLivePacket _lastPacket;

        public ExternalExchange() : base(new evdaro.Wpf.SynchronizeInvokeWrapper(Application.Current.Dispatcher), (Application.Current as App).Settings.ExternalExchange)
        {
            if (app == null)
            {
                return;
            }
            evdaro.Application.Entity.DatabaseContext.LoadingChanged += DatabaseContext_LoadingChanged;
            thread = new Thread(OnDisplay);
            thread.Start();
            thread.IsBackground = true;
        }

        private void DatabaseContext_LoadingChanged(object sender, evdaro.Application.Entity.DatabaseContextLoadingChanged e)
        {
            if (e.LoadingState == evdaro.Application.Entity.DatabaseContextLoadingChanged.LoadingStates.Loaded)
            {
                // Until loading reaches Loaded, tournament stays null and the polling loop does
                // nothing.
                tournament = app.Database.SelectedTournament;
            }
        }

        /// <summary>
        /// ThreadAbortException ends the loop, while any other exception is swallowed so a failing
        /// poll only skips that iteration.
        /// </summary>
        private void OnDisplay()
        {
            while (true)
            {
                try
                {
                    if (tournament != null)
                    {
                        OnDisplaySafe();
                    }
                }
                catch (ThreadAbortException)
                {
                    break;
                }
                catch (Exception)
                {
                }
                Thread.Sleep(10);
            }
        }

        private void OnDisplaySafe()
        {
            var c = tournament.SelectedClass;
            var r = c?.SelectedRound;
            var rc = r?.SelectedCompetitor;
            // With no selected class, round or competitor, nothing is sent.
            if (rc == null)
            {
                return;
            }
            // Rank is kept only for 1 to 9, e.g. rank 12 or 0 becomes null. Negative points or
            // faults are clamped to 0.
            ExchangeLivePacket packet = new ExchangeLivePacket()
            {
                Rank = (rc.RankForDisplay != null && rc.RankForDisplay.Value > 0 && rc.RankForDisplay.Value < 10) ? rc.RankForDisplay.Value : (int?)null,
                Bib = rc.BibString,
                Faults = rc.TotalPointsOrFaults > 0 ? rc.TotalPointsOrFaults : 0,
                HeadNr = rc.HorseHeadNr,
                HorseName = rc.HorseName,
                RiderFirstname = rc.RiderFirstname,
                RiderLastname = rc.RiderLastname,
                RiderNation = rc.RiderNation,
                State = rc.Status,
                TimingPhase = rc.CurrentPhase,
            };
            // In Countdown and Finished the time is truncated to whole seconds, e.g. 45.7 becomes
            // 45; other phases keep the fraction.
            if (packet.TimingPhase == Phases.Countdown || packet.TimingPhase == Phases.Finished)
            {
                packet.Time = (int)rc.RuntimeInCurrentPhaseForDisplay.TotalSeconds;
            }
            else
            {
                packet.Time = rc.RuntimeInCurrentPhaseForDisplay.TotalSeconds;
            }
            // A ticking countdown or a finished time is sent only when its displayed second
            // changes against the last sent packet.
            if(_lastPacket != null)
            {
                if (packet.TimingPhase == Phases.Countdown || packet.TimingPhase == Phases.Finished)
                {
                    if(packet.Time == _lastPacket.Time)
                    {
                        return;
                    }
                }
            }
            string json = JsonConvert.SerializeObject(packet);
            // If the JSON is unchanged and a poll comes 2.5 s after the last send, it is skipped.
            // At 4.1 s it is sent and the timer restarts.
            if (json != lastJson)
            {
                lastSuccess = DateTime.Now;
            }
            else
            {
                var interval = (DateTime.Now).Subtract(lastSuccess);
                if (interval.TotalSeconds < 4)
                {
                    lastJson = json;
                    return;
                }
                lastSuccess = DateTime.Now;
            }
            lastJson = json;
            SendEncapsulated(json);
            this._lastPacket = packet;
        }
    }
}
