/*
 * Drives a D-Line scoreboard from a background thread that runs for the life of the object. Each
 * pass, the thread lets the handler for the current display mode rebuild both public payload
 * strings. It then sends each payload when it changes or when its resend interval has passed, over
 * the base-class connection and, when configured, to the timing device. The live view reads a
 * tournament that is set by a database loading event, and the loop idles until one has loaded.
 */
using evdaro.Competition;
using evdaro.Display;
using System;
using System.Globalization;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using ShowJumping.Timing.Competition;
using evdaro.Application.Entity;
using evdaro.Communication;
using evdaro.Wpf;

namespace ShowJumping.Timing.Communication
{
    public class DaldemexDisplay : GazDLine
    {
        /// <summary>
        /// Selected through the application settings. The send loop below handles Live, Test and
        /// Clear and shows the clock for every other value, and DaldemexOldDisplay reads the same
        /// setting.
        /// </summary>
        public enum DisplayModes
        {
            Clear,
            Clock,
            Freetext,
            Live,
            Test,
            Startlist,
            Resultlist,
            TeamResultlist,
            Podium
        }


        /// <summary>
        /// Minimum seconds between sends of a changed first payload and the resend period of the
        /// second payload. OnLive also uses it to hold back a changed points value.
        /// </summary>
        private const double MESSAGE_INTERVAL = 2.0;
        private Thread onDisplayThread;
        private App app;
        private Tournament tournament;
        /// <summary>
        /// Sent with a "2" prefix; the active mode handler rewrites it on every loop pass.
        /// </summary>
        public string BibRankFaultsString;
        /// <summary>
        /// Sent without a prefix; a null value is sent as an empty string.
        /// </summary>
        public string FaultsRuntimeString;
        /// <summary>
        /// Fifteen digits from 0 to 9 that OnTest advances together.
        /// </summary>
        private int[] testArray;
        private DateTime previousTime;
        /// <summary>
        /// With lastValue and lastRuntime, records the points value OnLive last accepted, when it
        /// accepted it and the runtime text at that moment.
        /// </summary>
        private DateTime lastChange;
        private decimal? lastValue;
        private string lastRuntime;
        /// <summary>
        /// Fixed culture so the points text always uses a period as the decimal separator, whatever
        /// the machine culture is.
        /// </summary>
        private static CultureInfo _enUsCulture = new CultureInfo("en-US");

        /// <summary>
        /// Starts the send thread at once. It idles until the port is communicating (or D-Line
        /// text goes to the timing device) and a tournament has loaded.
        /// </summary>
        public DaldemexDisplay()
            : base(new SynchronizeInvokeWrapper(System.Windows.Application.Current.Dispatcher),
                ((App)System.Windows.Application.Current).Settings.DaldemexDisplay)
        {
            this.app = (App)System.Windows.Application.Current;
            this.testArray = new int[15];
            this.previousTime = DateTime.Now;
            // Subscribes to a static event, so the tournament field is filled when a database load
            // completes; until then the send loop idles.
            evdaro.Application.Entity.DatabaseContext.LoadingChanged += new EventHandler<DatabaseContextLoadingChanged>(this.OnTournamentChanged);
            this.onDisplayThread = new Thread(new ThreadStart(this.OnDisplay));
            // A background thread does not keep the process alive when the application exits.
            this.onDisplayThread.IsBackground = true;
            this.onDisplayThread.Name = "Daldemex Display";
            this.onDisplayThread.Start();
        }



        /// <summary>
        /// Ignores every other loading state, so this handler never sets the tournament back to
        /// null.
        /// </summary>
        private void OnTournamentChanged(object sender, DatabaseContextLoadingChanged e)
        {
            if (e.LoadingState == evdaro.Application.Entity.DatabaseContextLoadingChanged.LoadingStates.Loaded)
                this.tournament = this.app.Database.SelectedTournament;
        }

        

        private void OnDisplay()
        {
            // The send times start at MinValue, so both payloads go out on the first pass.
            DateTime lastSendRankRuntime = DateTime.MinValue;
            string lastSendRankRuntimeString = "";
            DateTime lastSendFaultsRuntime = DateTime.MinValue;
            string lastSendFaultsRuntimeString = "";
            while (true)
            {
                try
                {
                    // Proceeds when the port is communicating or either D-Line forwarding setting
                    // is on; otherwise it polls again after 30 ms.
                    if (this.ConnectionState != evdaro.Communication.enumConnectionState.Communicating
                        && !(
                            this.app.Settings.SendDLineDataToTiming
                            || this.app.Settings.SendDLineDataToTimyUsb))
                    {
                        Thread.Sleep(30);
                        continue;
                    }
                    if (this.tournament == null)
                    {
                        Thread.Sleep(30);
                        continue;
                    }
                    // Each handler writes both payload strings before they are compared below.
                    switch (this.app.Settings.DisplayMode)
                    {
                        case DisplayModes.Live:
                            this.OnLive();
                            break;
                        case DisplayModes.Test:
                            this.OnTest();
                            break;
                        case DisplayModes.Clear:
                            this.OnClear();
                            break;
                        default:
                            this.OnClock();
                            break;
                    }
                    DateTime now1 = DateTime.Now;
                    TimeSpan timeSpan1 = now1.Subtract(lastSendRankRuntime);
                    double totalSeconds = timeSpan1.TotalSeconds;
                    bool rankRuntimeChanged = lastSendRankRuntimeString != this.BibRankFaultsString;
                    // Sends when the payload changed and at least MESSAGE_INTERVAL has passed, or
                    // every 5 seconds regardless. A value that changes on every pass is therefore
                    // sent at most every 2 seconds.
                    if ((rankRuntimeChanged && totalSeconds >= MESSAGE_INTERVAL) || totalSeconds >= 5.0)
                    {
                        string command = "2" + this.BibRankFaultsString;
                        this.SendEncapsulatedSynchronous(command);
                        lastSendRankRuntime = DateTime.Now;
                        lastSendRankRuntimeString = this.BibRankFaultsString;
                        // The same command, including the "2" prefix, is forwarded to the timing
                        // device when either setting is on.
                        if (this.app.Settings.SendDLineDataToTiming || this.app.Settings.SendDLineDataToTimyUsb)
                            this.app.Timing.SendToUsbOnThread(command);
                    }
                    DateTime now2 = DateTime.Now;
                    TimeSpan timeSpan2 = now2.Subtract(lastSendFaultsRuntime);
                    // Unlike the first payload, a change here is sent at once, and an unchanged
                    // payload is repeated every MESSAGE_INTERVAL.
                    if (timeSpan2.TotalSeconds >= MESSAGE_INTERVAL
                        || lastSendFaultsRuntimeString != this.FaultsRuntimeString)
                    {
                        string defVal = this.FaultsRuntimeString;

                        string s = defVal == null ? "" : defVal;
                        this.SendEncapsulatedSynchronous(s);
                        lastSendFaultsRuntime = DateTime.Now;
                        // Stores the raw field, so a null field compares equal to a stored null
                        // and is resent only on the interval.
                        lastSendFaultsRuntimeString = this.FaultsRuntimeString;
                        if (this.app.Settings.SendDLineDataToTiming || this.app.Settings.SendDLineDataToTimyUsb)
                            this.app.Timing.SendToUsbOnThread(s);
                    }
                    // The short pause limits the loop to roughly 100 passes per second at most.
                    Thread.Sleep(10);
                    continue;
                }
                catch (ThreadAbortException)
                {
                    // A thread abort ends the loop; any other exception is logged and the loop
                    // starts its next pass.
                    break;
                }
                catch (Exception ex)
                {
                    this.app.Log
                        .Log("DaldemexDisplay.OnDisplay", ex, (object)null, true);
                }
            }
        }


        private void OnTest()
        {
            DateTime now = DateTime.Now;
            TimeSpan timeSpan = now.Subtract(this.previousTime);
            int num;
            // After more than 3 seconds, all fifteen digits advance by one and 9 wraps to 0;
            // starting from zeros, they all read 1 after the first advance.
            if (timeSpan.TotalSeconds > 3.0)
            {
                for (num = 0; num < this.testArray.Length; ++num)
                    this.testArray[num] = (this.testArray[num] + 1) % 10;
                this.previousTime = DateTime.Now;
            }
            // Each get call yields one digit, and together the two payloads use each of the
            // fifteen digits exactly once.
            this.BibRankFaultsString = this.get(0) + this.get(1) + this.get(2) + "255" + this.get(7) + this.get(8) + this.get(9);
            this.FaultsRuntimeString = "999" + this.get(3) + this.get(4) + "999" + this.get(10) + "999" + this.get(11) + this.get(12)
                + "999" + this.get(13) + this.get(14) + "999" + this.get(5) + this.get(6);
        }

        private string get(int index) => this.testArray[index].ToString();

        private void OnLive()
        {
            // Both flags are true when the setting is off; flag2 puts the rank first and flag1
            // selects the runtime ending applied below.
            bool flag1 = !app.Settings.IsDaldemexVersion;
            bool flag2 = !app.Settings.IsDaldemexVersion;
            bool runningTenths = app.Settings.DLineRunningTenths;
            Competition.Class selectedClass = tournament.SelectedClass;
            RoundCompetitor selectedCompetitor = selectedClass != null ? selectedClass.SelectedRound?.SelectedCompetitor : null;
            // num1 holds the bib and num2 the rank; zero becomes an empty string before padding.
            int num1 = 0;
            int num2 = 0;
            decimal? nullable1 = new decimal?();
            string runtimeString = "";
            if (selectedCompetitor != null)
            {
                num1 = selectedCompetitor.Bib;
                // Points are read only once the competitor has started, paused or finished, and
                // decimal.MinValue from the competitor is treated as no value.
                switch (selectedCompetitor.CurrentPhase)
                {
                    case Phases.Started:
                    case Phases.Paused:
                    case Phases.Finished:
                        nullable1 = new decimal?(selectedCompetitor.TotalPointsOrFaultsForDisplay);
                        if (nullable1.Value == decimal.MinValue)
                            nullable1 = new decimal?();
                        break;
                }
                Time timeForDisplay = selectedCompetitor.RuntimeInCurrentPhaseForDisplay;
                // A negative runtime is replaced by a default Time formatted with the class time
                // precision.
                if (timeForDisplay.Value >= 0)
                {
                    runtimeString = selectedCompetitor.GetRuntimeInCurrentPhaseForDaldemexDisplayString(timeForDisplay, runningTenths ? Precision.p1_10 : Precision.p1_1);
                    if (runtimeString.EndsWith(":00"))
                        runtimeString = runtimeString.Substring(0, runtimeString.Length - 4) + (flag1 ? ":0" : ":00");
                }
                else
                    runtimeString = new Time().ToDaldemexGazSecondsString(selectedCompetitor.Round.Class.Settings.TimePrecision);
                // The rank stays zero, and so blank, for a first-phase competitor who qualified
                // for the second phase and for an eliminated competitor.
                if (selectedCompetitor.Round.IsFirstPhase && selectedCompetitor.QualifyForSecondPhase)
                    num2 = 0;
                else if (selectedCompetitor.Status != RoundCompetitorStatus.Eliminated)
                    num2 = selectedCompetitor.RankForDisplay.Value;
            }
            // Trim is given width 3, right alignment and a '0' fill; a zero or negative bib passes
            // an empty string.
            string bib = evdaro.Assorted.StringExtensions.Trim(0 < num1 ? num1.ToString() : "", 3, evdaro.Assorted.StringExtensions.enumAlignment.Right, "0", false);
            string rank = evdaro.Assorted.StringExtensions.Trim(0 < num2 ? num2.ToString() : "", 3, evdaro.Assorted.StringExtensions.enumAlignment.Right, "0", false);
            bool flag3 = true;
            // Values of 30 or more are divided by 20 and flag3 is cleared, which later strips
            // "250" from the points text; for example, 36 becomes 1.8.
            if (nullable1.HasValue && nullable1.Value >= 30M)
            {
                nullable1 = nullable1 / 20M;
                flag3 = false;
            }
            if (nullable1.HasValue)
                nullable1 = new decimal?(decimal.Truncate(nullable1.Value * 20M) / 20M);
            DateTime now1 = DateTime.Now;
            string str;
            // A new points value is accepted only MESSAGE_INTERVAL after the last accepted change,
            // unless the runtime text changed, in which case it is accepted at once. Otherwise the
            // previously accepted value is shown.
            if ((this.lastValue != nullable1 && now1.Subtract(this.lastChange).TotalSeconds >= MESSAGE_INTERVAL)
                || runtimeString != this.lastRuntime)
            {
                this.lastValue = nullable1;
                this.lastChange = now1;
                this.lastRuntime = runtimeString;
            }
            else
                nullable1 = this.lastValue;
            string points;
            // Points stay empty when there is no value or SendFaultsToDLineWithRankAndBib is off;
            // otherwise they use two decimals, so 4.35 gives "4.35".
            if (!nullable1.HasValue || !app.Settings.SendFaultsToDLineWithRankAndBib)
                points = "";
            else
                points = nullable1.Value.ToString("0.00", _enUsCulture);
            str = evdaro.Assorted.StringExtensions.Trim(points, 7, evdaro.Assorted.StringExtensions.enumAlignment.Right, "0", false);
            // Needs str to have at least 7 characters; for abcdefg the result is ab0cdefg.
            str = str.Substring(0, 2) + "0" + str.Substring(2, 5);
            if (!flag3)
                str = str.Replace("250", "0");
            // flag2 puts the rank first and the bib last; otherwise the order is reversed.
            if (flag2)
                BibRankFaultsString = rank + "A1000" + str + bib;
            else
                BibRankFaultsString = bib + "A1000" + str + rank;
            string points1;
            // The second payload holds the whole part of the points and the fraction counted in
            // twentieths as two digits, whatever SendFaultsToDLineWithRankAndBib is. For example,
            // 4.35 gives 4 and "07", and 1.8 gives 1 and "16".
            if (nullable1.HasValue)
            {
                decimal num6 = Math.Truncate(nullable1.Value);
                points1 = num6.ToString();
            }
            else
                points1 = "";
            string str1 = evdaro.Assorted.StringExtensions.Trim(points1, 3, evdaro.Assorted.StringExtensions.enumAlignment.Right, "0", false);
            string str2;
            if (nullable1.HasValue)
            {
                decimal fraction = (nullable1.Value - Math.Truncate(nullable1.Value)) * 20M;
                str2 = fraction.ToString("00");
            }
            else
                str2 = "0";
            string seconds = str2;
            // Without a competitor in a valid state, the payload is "0" trimmed to width 35, and
            // the ?? guards against a null result.
            if (selectedCompetitor != null && selectedCompetitor.HasValidState)
                FaultsRuntimeString = str1 + "'" + runtimeString + seconds;
            else
                FaultsRuntimeString = evdaro.Assorted.StringExtensions.Trim("0", 35, evdaro.Assorted.StringExtensions.enumAlignment.Left, "0", false) ?? "";
        }






        private void OnClock()
        {
            this.BibRankFaultsString = evdaro.Display.GazDLine.GetGazStringForDLine("");
            DateTime currentDateTime = Clock.CurrentDateTime;
            // The separator alternates each second: "_" on even seconds and "-" on odd ones. Hour
            // and minute are not padded, so 9:05 gives "9_5".
            int num = currentDateTime.Second % 2 == 0 ? 1 : 0;
            string str = num != 0 ? "_" : "-";
            this.FaultsRuntimeString = string.Format("{0}{1}{2}", (object)currentDateTime.Hour, (object)str, (object)currentDateTime.Minute);
        }

        /// <summary>
        /// Uses the same D-Line helper for both payloads that OnClock uses for the first one.
        /// </summary>
        private void OnClear()
        {
            this.BibRankFaultsString = evdaro.Display.GazDLine.GetGazStringForDLine("");
            this.FaultsRuntimeString = evdaro.Display.GazDLine.GetGazStringForDLine("");
        }
    }
}
