/*
 * Drives a six-line scoreboard over the inherited communication channel from a background thread
 * that polls the selected display mode. On each pass it fills LinesToSend from the tournament's
 * selected class, round and competitor, cleans and length-limits the lines in TrimAndClean, then
 * builds and sends a message whose form depends on the mode. List modes page through start, result
 * and team lists six entries at a time using listOffset, while live mode sends the competitor
 * block and the rank/time block as separate messages. lastMessage and lastMessageTime suppress
 * repeated sends in the list and clock modes, but an unchanged message is still sent again once
 * three seconds have passed. No mode is handled until a database loading event supplies the
 * tournament.
 */
using System;
using System.Linq;
using evdaro.Communication;
using ShowJumping.Timing.Competition;
using System.Threading;
using evdaro.Competition;
using evdaro.Assorted;

namespace ShowJumping.Timing.Communication
{
    public class ActDisplay : evdaro.Communication.Communication
    {
        /// <summary>
        /// Runs OnDisplay for the lifetime of the object; it is marked as a background thread, so
        /// it does not keep the process alive.
        /// </summary>
        Thread displayThread;
        App app;
        /// <summary>
        /// Stays null until OnLoadingChanged assigns it, and OnDisplay skips all mode handling
        /// while it is null.
        /// </summary>
        Competition.Tournament tournament;

        const int LineCount = 6;
        internal const int LongLineLength = 16;
        internal const int ShortLineLength = 12;
        /// <summary>
        /// Shared between OnDisplay and the fill methods: the fill methods write the six lines, and
        /// the send step reads them on the same pass.
        /// </summary>
        public string[] LinesToSend;
        /// <summary>
        /// Holds the last string passed to SendPlainSynchronous, from either the upper or the lower
        /// live send, and is used to skip identical messages.
        /// </summary>
        string lastMessage;
        DateTime lastMessageTime;
        /// <summary>
        /// Start index of the current page in list modes; FinalDisplay advances it by LineCount
        /// after every fill, and each list method wraps it to 0 once it reaches the list's count.
        /// </summary>
        internal int listOffset;
        /// <summary>
        /// Competitor whose upper block was last sent by OnLive; OnDisplay resets it to null
        /// whenever the mode is not Live.
        /// </summary>
        Competition.RoundCompetitor lastCompetitor;

        /// <summary>
        /// Needs System.Windows.Application.Current to be an App, because both the base call and
        /// the app field cast to it to obtain the dispatcher wrapper and the ActDisplay settings.
        /// </summary>
        public ActDisplay()
            : base(new evdaro.Wpf.SynchronizeInvokeWrapper(System.Windows.Application.Current.Dispatcher), (System.Windows.Application.Current as App).Settings.ActDisplay)
        {
            app = (System.Windows.Application.Current as App);
            LinesToSend = new string[LineCount];
            evdaro.Application.Entity.DatabaseContext.LoadingChanged += OnLoadingChanged;
            // The lines start out as empty strings, so formatting and sending never see null
            // before the first fill.
            for (var i = 0; i < LineCount; i++)
            {
                LinesToSend[i] = "";
            }
            displayThread = new Thread(OnDisplay);
            displayThread.Name = "ActDisplay";
            displayThread.IsBackground = true;
            displayThread.Start();
        }
        /// <summary>
        /// Takes the database's selected tournament only when the loading state's integer value
        /// equals 1; any other state leaves the current tournament in place.
        /// </summary>
        void OnLoadingChanged(object sender, evdaro.Application.Entity.DatabaseContextLoadingChanged e)
        {
            if ((int)e.LoadingState == 1)
                tournament = app.Database.SelectedTournament;
        }
        /// <summary>
        /// The message is recorded before the base send, but the time is stored only after the base
        /// send returns, so the three-second repeat interval counts from the end of the last send.
        /// </summary>
        public override void SendPlainSynchronous(string message)
        {
            lastMessage = message;
            base.SendPlainSynchronous(message);
            lastMessageTime = DateTime.Now;
        }
        void OnDisplay()
        {
            while (true)
            {
                // When disconnected, the loop only sleeps 300 ms and checks again; no lines are
                // built.
                if (ConnectionState == evdaro.Communication.enumConnectionState.Connected)
                {
                    // Clearing lastCompetitor here means OnLive sends the upper block on its first
                    // pass after the mode changes back to Live.
                    if (app.Settings.DisplayMode != DaldemexDisplay.DisplayModes.Live)
                        lastCompetitor = null;
                    if (tournament != null && app.Settings.DisplayMode != DaldemexDisplay.DisplayModes.Freetext)
                    {
                        var mode = app.Settings.DisplayMode;
                        // First switch fills LinesToSend for the mode; Live both fills and sends
                        // inside OnLive, and the other modes are sent by the second switch below.
                        switch (mode)
                        {
                            case DaldemexDisplay.DisplayModes.Clear:
                                Clear();
                                break;
                            case DaldemexDisplay.DisplayModes.Clock:
                                Clear();
                                OnClock();
                                break;
                            case DaldemexDisplay.DisplayModes.Live:
                                OnLive();
                                break;
                            case DaldemexDisplay.DisplayModes.Startlist:
                            case DaldemexDisplay.DisplayModes.Resultlist:
                            case DaldemexDisplay.DisplayModes.TeamResultlist:
                                FinalDisplay();
                                break;
                        }
                        TrimAndClean();
                        String message = "";
                        // Second switch builds the outgoing text; Live has no case body because
                        // OnLive has already sent its messages.
                        switch (mode)
                        {
                            case DaldemexDisplay.DisplayModes.Clear:
                            case DaldemexDisplay.DisplayModes.Freetext:
                            case DaldemexDisplay.DisplayModes.Test:
                            case DaldemexDisplay.DisplayModes.Startlist:
                            case DaldemexDisplay.DisplayModes.Resultlist:
                                message = "";
                                // Each line goes out as its 1-based number, a colon and the text,
                                // followed by CRLF, e.g. "1:" plus the text of LinesToSend[0].
                                for (int j = 0; j < LineCount; j++)
                                {
                                    message += string.Format("{0}:{1}\r\n", j + 1, LinesToSend[j]);
                                }
                                // An unchanged message is skipped, but it is sent again once at
                                // least 3 seconds have passed since the previous send finished.
                                if (message != lastMessage)
                                {
                                    SendPlainSynchronous(message);
                                }
                                else
                                {
                                    var now = System.DateTime.Now;
                                    var elapsed = now.Subtract(lastMessageTime);
                                    if (elapsed.TotalSeconds >= 3)
                                    {
                                        SendPlainSynchronous(message);
                                    }
                                }
                                // Only Startlist and Resultlist wait ActListChangeIntervalSeconds
                                // here, which controls how long each page stays up before the next
                                // one; for example, 2.5 gives a 2500 ms sleep.
                                if (app.Settings.DisplayMode == DaldemexDisplay.DisplayModes.Startlist || app.Settings.DisplayMode == DaldemexDisplay.DisplayModes.Resultlist)
                                {
                                    System.Threading.Thread.Sleep((int)(app.Settings.ActListChangeIntervalSeconds * 1000));
                                }
                                break;
                            case DaldemexDisplay.DisplayModes.Clock:
                                message += string.Format("{0}{1}", "31<STX>---- ", LinesToSend[3].Trim().Trim(ShortLineLength, StringExtensions.enumAlignment.Center, "", false));
                                if (message != lastMessage)
                                {
                                    SendPlainSynchronous(message);
                                }
                                else
                                {
                                    var now = System.DateTime.Now;
                                    var elapsed = now.Subtract(lastMessageTime);
                                    if (elapsed.TotalSeconds >= 3)
                                    {
                                        SendPlainSynchronous(message);
                                    }
                                }
                                break;
                            case DaldemexDisplay.DisplayModes.Live:
                                break;
                        }
                        // An active pass therefore waits about 1.1 s in total, with this 100 ms
                        // plus the 1000 ms below; when the tournament is null or the mode is
                        // Freetext, only the 1000 ms applies.
                        Thread.Sleep(100);
                    }
                    Thread.Sleep(1000);
                }
                else
                {
                    Thread.Sleep(300);
                }
            }
        }
        /// <summary>
        /// Runs after every fill, so each line is null-safe, free of special characters and trimmed
        /// to its length before the send step builds a message from it.
        /// </summary>
        internal void TrimAndClean()
        {
            for (var j = 0; j < LineCount; j++)
            {
                LinesToSend[j] = CleanString(LinesToSend[j]);
            }
            for (var j = 0; j < LineCount; j++)
            {
                var length = LongLineLength;
                switch (j)
                {
                    case 4:
                    case 5:
                        if (app.Settings.DisplayMode == DaldemexDisplay.DisplayModes.Live)
                            length = ShortLineLength;
                        break;
                }
                LinesToSend[j] = LinesToSend[j].Trim(length, StringExtensions.enumAlignment.Left, "", false);
            }
        }
        /// <summary>
        /// Maps null to an empty string, so names, nations and info fields that are null do not
        /// break formatting.
        /// </summary>
        string CleanString(string a)
        {
            if (a == null)
                return "";
            return a.RemoveSpecialCharacters();
        }
        /// <summary>
        /// Clear runs first, so on a short final page the unused lines go out empty instead of
        /// showing entries from the previous page.
        /// </summary>
        void FinalDisplay()
        {
            Clear();
            if (tournament.SelectedClass != null)
            {
                if (tournament.SelectedClass.SelectedRound != null)
                {
                    switch (app.Settings.DisplayMode)
                    {
                        case DaldemexDisplay.DisplayModes.Startlist:
                            OnStartlist();
                            break;
                        case DaldemexDisplay.DisplayModes.Resultlist:
                            OnResultlist();
                            break;
                        case DaldemexDisplay.DisplayModes.TeamResultlist:
                            OnTeamResultlist();
                            break;
                    }
                }
            }
            // The offset advances even when no class or round is selected. Example with 14
            // entries: the pages start at 0, 6 and 12, the last page fills two lines, and the next
            // offset of 18 is reset to 0.
            listOffset += LineCount;
        }
        void OnStartlist()
        {
            var startlist = tournament.SelectedClass.SelectedRound.Startlist;
            // The wrap check runs before paging, so an offset left over from another list or a
            // list that has shrunk starts again at the first entry.
            if (listOffset >= startlist.Count)
                listOffset = 0;
            var page = startlist.Skip(listOffset).Take(LineCount).ToList();
            for (var j = 0; j < page.Count; j++)
            {
                var competitor = page[j];
                // Each entry is built from the bib aligned right to 3 characters, the cleaned
                // horse name to 8 and the rider nation to 3.
                LinesToSend[j] = string.Format("{0}{1}{2}{3}{4}", competitor.BibString.Trim(3, StringExtensions.enumAlignment.Right, "", false), "", CleanString(competitor.HorseName).Trim(8, StringExtensions.enumAlignment.Left, "", false), "", CleanString(competitor.RiderNation).Trim(3, StringExtensions.enumAlignment.Left, "", false));
            }
        }
        void OnResultlist()
        {
            var resultlist = tournament.SelectedClass.Resultlist;
            if (listOffset >= resultlist.Count)
                listOffset = 0;
            var page = resultlist.Skip(listOffset).Take(LineCount).ToList();
            for (var j = 0; j < page.Count; j++)
            {
                var competitor = page[j];
                // The rank is aligned right to 3, followed by the horse name to 24 and the nation
                // to 3; TrimAndClean later applies its 16-character Trim to the whole line.
                LinesToSend[j] = string.Format("{0}{1}{2}{3}{4}", competitor.Rank.ToString().Trim(3, StringExtensions.enumAlignment.Right, "", false), "", CleanString(competitor.HorseName).Trim(24, StringExtensions.enumAlignment.Left, "", false), "", CleanString(competitor.RiderNation).Trim(3, StringExtensions.enumAlignment.Left, "", false));
            }
        }
        void OnTeamResultlist()
        {
            var teamResultlist = tournament.SelectedClass.TeamResultlist;
            if (listOffset >= teamResultlist.Count)
                listOffset = 0;
            var page = teamResultlist.Skip(listOffset).Take(LineCount).ToList();
            for (var j = 0; j < page.Count; j++)
            {
                var competitor = page[j];
                // Team lines contain only the rank, aligned right to 3, and the cleaned team name
                // to 28, again followed by the 16-character Trim in TrimAndClean.
                LinesToSend[j] = string.Format("{0}{1}{2}", competitor.Rank.ToString().Trim(3, StringExtensions.enumAlignment.Right, "", false), "", CleanString(competitor.Team).Trim(28, StringExtensions.enumAlignment.Left, "", false));
            }
        }
        void OnLive()
        {
            var selectedClass = tournament.SelectedClass;
            // Gets the selected competitor through the class and round, returning null if either
            // of them is missing.
            var competitor = (selectedClass == null ? null : selectedClass.SelectedRound == null ? null : selectedClass.SelectedRound.SelectedCompetitor);
            var rank = "";
            var runtime = "";
            var faults = "";
            if (competitor != null)
            {
                // Faults are shown only in jump-off rounds; in other rounds the faults field
                // stays empty.
                if (competitor.Round.Settings.IsJumpOff)
                    faults = competitor.TotalPointsOrFaultsForDisplayString;
                // A negative display runtime is replaced by a newly constructed Time, formatted
                // with the class's TimePrecision.
                if (competitor.RuntimeInCurrentPhaseForDisplay.Value >= 0)
                {
                    runtime = competitor.RuntimeInCurrentPhaseForDisplayString;
                }
                else
                {
                    runtime = new evdaro.Competition.Time().ToSecondsString(competitor.Round.Class.Settings.TimePrecision);
                }
                if (competitor.Status != RoundCompetitorStatus.Retired)
                {
                    rank = competitor.RankOrStateForDisplayString;
                }
            }
            else
            {
                // With no competitor the lines are cleared and nothing is sent; lastCompetitor is
                // left unchanged.
                Clear();
                return;
            }
            var info = "";
            // For two-round and two-phase classes the info line carries the round name, for team classes
            // the team; otherwise it is empty.
            if (tournament.SelectedClass.Settings.Type == ClassTypes.TwoRounds || tournament.SelectedClass.Settings.Type == ClassTypes.TwoPhase)
            {
                info = competitor.Round.Name;
            }
            if (tournament.SelectedClass.Settings.Type == ClassTypes.Team)
            {
                info = competitor.Team;
            }
            info = CleanString(info);
            var line = 0;
            LinesToSend[line++] = evdaro.Assorted.StringExtensions.Trim(CleanString(competitor.HorseName), LongLineLength, evdaro.Assorted.StringExtensions.enumAlignment.Left, "", false);
            LinesToSend[line++] = evdaro.Assorted.StringExtensions.Trim(CleanString(competitor.RiderName), LongLineLength, evdaro.Assorted.StringExtensions.enumAlignment.Left, "", false);

            // Without a valid state the lines between rider and rank are written empty, so the
            // rank stays on line 5 and no earlier values remain on lines 2 to 4.
            if (competitor.HasValidState)
            {
                LinesToSend[line++] = evdaro.Assorted.StringExtensions.Trim(info, LongLineLength, evdaro.Assorted.StringExtensions.enumAlignment.Center, "", false);
                // The bib is aligned left and the nation right, 8 characters each, filling the
                // 16-character long line.
                LinesToSend[line++] = evdaro.Assorted.StringExtensions.Trim(competitor.BibString, 8, evdaro.Assorted.StringExtensions.enumAlignment.Left, "", false) + evdaro.Assorted.StringExtensions.Trim(CleanString(competitor.RiderNation), 8, evdaro.Assorted.StringExtensions.enumAlignment.Right, "", false);
                // The faults and runtime take 6 characters each, 12 in total, which matches the
                // ShortLineLength used for this line in Live mode.
                LinesToSend[line++] = evdaro.Assorted.StringExtensions.Trim(faults, 6, evdaro.Assorted.StringExtensions.enumAlignment.Left, "", false) + evdaro.Assorted.StringExtensions.Trim(runtime, 6, evdaro.Assorted.StringExtensions.enumAlignment.Right, "", false);
            }
            else
            {
                LinesToSend[line++] = "";
                LinesToSend[line++] = "";
                LinesToSend[line++] = "";
            }
            LinesToSend[line++] = evdaro.Assorted.StringExtensions.Trim(rank, ShortLineLength, evdaro.Assorted.StringExtensions.enumAlignment.Center, "", false);

            String message = "";
            // The four upper lines are re-sent only when the selected competitor object changes
            // or live mode was left in between, so horse, rider, info and bib/nation updates for
            // the same competitor do not reach
            // the board until another competitor is selected.
            if (competitor != lastCompetitor)
            {
                message = "31<STX>";
                message += LinesToSend[0];
                message += LinesToSend[1];
                message += LinesToSend[2];
                message += LinesToSend[3];
                SendPlainSynchronous(message);
            }
            // The lower block is a "30" frame with the faults/runtime line followed by a "31"
            // frame with the rank line, ending in CRLF. Right after an upper send, lastMessage
            // holds the upper text, so this block always differs from it and is sent as well.
            message = String.Format("{0}{1}", "30<STX>", LinesToSend[4]);
            message += String.Format("{0}{1}\r\n", "31<STX>", LinesToSend[5]);
            if (message != lastMessage)
                SendPlainSynchronous(message);
            lastCompetitor = competitor;
        }
        void OnClock()
        {
            Clear();
            LinesToSend[3] = evdaro.Competition.Clock.CurrentDateTime.ToString("HH:mm:ss");
        }
        void Clear()
        {
            for (var j = 0; j < LineCount; j++)
            {
                LinesToSend[j] = "";
            }
        }
        void OnFreetext()
        {
        }
    }
}
