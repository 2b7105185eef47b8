/*
 * Feeds an older display from a background thread that waits until the connection is communicating
 * and a tournament has loaded. On each pass the mode handler fills the two payloads, which are
 * then padded and sent: the rank/runtime payload with prefix "1" and the bib/faults payload with
 * prefix "2". The thread then waits until two seconds have passed since the previous pass. The
 * tournament comes from the database loading event, and the display mode is the same setting
 * DaldemexDisplay reads.
 */
using evdaro.Competition;
using evdaro.Display;
using evdaro.Wpf;
using System;
using System.Threading;
using System.Windows;
using ShowJumping.Timing.Competition;
using evdaro.Application.Entity;
using evdaro.Communication;


namespace ShowJumping.Timing.Communication
{
    public partial class DaldemexOldDisplay : evdaro.Communication.Communication
    {

        private Thread onDisplayThread;
        private App app;
        private Tournament tournament;
        private const string sync = "2";
        public string RankRuntimeString;
        private const string exDisplayData = "1";
        public string BibFaultsString;

        public DaldemexOldDisplay()
          : base((System.ComponentModel.ISynchronizeInvoke)new
          SynchronizeInvokeWrapper(System.Windows.Application.Current.Dispatcher),
               ((App)App.Current).Settings.DaldemexOldDisplay)
        {
            this.app = (App)System.Windows.Application.Current;
            this.onDisplayThread = new Thread(new ThreadStart(this.OnDisplay));
            this.onDisplayThread.IsBackground = true;
            this.onDisplayThread.Name = "Daldemex Old Display";
            evdaro.Application.Entity.DatabaseContext.LoadingChanged += new EventHandler<DatabaseContextLoadingChanged>(this.OnTournamentChanged);
            this.onDisplayThread.Start();
        }

        /// <summary>
        /// Keeps the last loaded tournament for every other loading state.
        /// </summary>
        private void OnTournamentChanged(object sender, DatabaseContextLoadingChanged e)
        {
            if (e.LoadingState == evdaro.Application.Entity.DatabaseContextLoadingChanged.LoadingStates.Loaded)
                this.tournament = this.app.Database.SelectedTournament;
        }

        private void OnRoundChached(object sender, EventLoadedEventArgs e)
        {
        }

        private void OnDisplay()
        {
            // MinValue lets the first pass send without waiting.
            DateTime previousSendTime = DateTime.MinValue;
            while (true)
            {
                // Nothing is sent until the port communicates, and there is no path to the timing
                // device; the loop polls every 30 ms.
                if (this.ConnectionState == evdaro.Communication.enumConnectionState.Communicating && this.tournament != null)
                {
                    // Only Clear and Live have cases. Every other mode, Test included, goes to
                    // OnClock, which here blanks both payloads just as OnClear does.
                    switch (this.app.Settings.DisplayMode)
                    {
                        case DaldemexDisplay.DisplayModes.Clear:
                            this.OnClear();
                            break;
                        case DaldemexDisplay.DisplayModes.Live:
                            this.OnLive();
                            break;
                        default:
                            this.OnClock();
                            break;
                    }
                    // Each payload is padded to 36 characters before it is sent.
                    this.BibFaultsString = this.BibFaultsString.PadRight(36);
                    this.RankRuntimeString = this.RankRuntimeString.PadRight(36);
                    // Both payloads are sent on every pass, whether or not they changed.
                    this.SendEncapsulated("1" + this.RankRuntimeString);
                    this.SendEncapsulated("2" + this.BibFaultsString);
                    // Polls in 37 ms steps until two seconds have passed since the previous send,
                    // so passes run about every two seconds.
                    while (DateTime.Now.Subtract(previousSendTime).TotalSeconds < 2.0)
                        Thread.Sleep(37);
                    previousSendTime = DateTime.Now;
                    continue;
                }
                Thread.Sleep(30);
            }
        }

        private void OnClock()
        {
            this.BibFaultsString = "";
            this.RankRuntimeString = "";
        }

        private void OnClear()
        {
            this.BibFaultsString = "";
            this.RankRuntimeString = "";
        }
    }
}
