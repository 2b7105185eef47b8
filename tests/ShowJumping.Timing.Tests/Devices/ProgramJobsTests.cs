/*
 * Drives the running program end to end through the shared ProgramRun fixture, acting as its
 * timing device, scoreboards, infosystem, TV, Ride and Screens peers over 127.0.0.1. Actions
 * inside the program go through run.OnApp. Replies are gathered into BlockingCollections and
 * awaited with about ten-second timeouts, through WaitFor, Next or TryTake. A single accepted
 * device socket is kept in a static field and reused by every test instance. Tests that change the
 * clock, the selected class or the videowall's live pass put them back in finally blocks.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using evdaro.Communication;
using evdaro.Communication.Timing;
using evdaro.Competition;
using Newtonsoft.Json;
using ShowJumping.Exchange.Exchange;
using ShowJumping.Exchange.Tv;
using ShowJumping.Web.Exchange;
using ShowJumping.Timing.Competition;
using ShowJumping.Timing.Import;
using Xunit;
using RideEx = ShowJumping.Timing.Exchange;
using Screens.Exchange.Packets;

namespace ShowJumping.Timing.Tests.Devices
{
    /// <summary>The program's device, scoreboard, feed and licence jobs over 127.0.0.1.</summary>
    public class ProgramJobsTests : IClassFixture<ProgramRun>
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so the accepted device connection lives in
        /// static fields. The lock keeps it to a single Accept.
        /// </summary>
        private static readonly object deviceLock = new object();
        private static Socket device;
        private readonly ProgramRun run;

        public ProgramJobsTests(ProgramRun run)
        {
            // The first instance to get here accepts the program's connection on run.Device, and
            // later instances reuse that socket.
            this.run = run;
            lock (deviceLock)
                if (device == null)
                    device = ProgramRun.Accept(run.Device);
        }

        private static void Send(Socket socket, string text) => socket.Send(Encoding.ASCII.GetBytes(text));

        /// <summary>
        /// Polls every 20 ms for up to 10 s. It then checks the condition once more inside
        /// Assert.True, so a condition met at the deadline still passes.
        /// </summary>
        private static void WaitFor(Func<bool> condition)
        {
            var end = DateTime.Now.AddSeconds(10);
            while (!condition() && DateTime.Now < end)
                Thread.Sleep(20);
            Assert.True(condition());
        }

        [Fact]
        public void DeviceImpulseReachesChannelAndHeartbeatSetsTheClock()
        {
            var impulses = new BlockingCollection<Tuple<ChannelEventArgs, bool>>();
            // The handler records the event and whether it runs on the program's dispatcher
            // thread.
            run.OnApp(() => ((App)run.App).Timing.Channel += (s, e) => impulses.Add(Tuple.Create(e, run.Dispatcher.CheckAccess())));
            Send(device, " 0012 C1  12:34:56.7890 00\r");
            Assert.True(impulses.TryTake(out var impulse, 10000));
            Assert.Equal("C1", impulse.Item1.Channel);
            // The line's time 12:34:56.7890 is expected back as 12:34:56 and 789 ms.
            Assert.Equal(new TimeSpan(0, 12, 34, 56, 789), impulse.Item1.Time.ToTimeSpan());
            Assert.True(impulse.Item2);                                   // raised on the program's UI thread

            var now = DateTime.Now.TimeOfDay;
            // The device time is set 30 minutes away from local time so the clock change can be
            // seen. It is moved back only after 01:00, so it stays within the day; at 00:10 it
            // becomes 00:40.
            var deviceTime = now.TotalHours >= 1 ? now - TimeSpan.FromMinutes(30) : now + TimeSpan.FromMinutes(30);
            try
            {
                // new DateTime(ticks) puts that time of day on day one, so only HH:mm:ss.ffff
                // matters.
                Send(device, "HB " + new DateTime(deviceTime.Ticks).ToString("HH:mm:ss.ffff") + "\r");
                // The expected clock is the device time plus the time elapsed since now was read,
                // accepted within 2 s.
                WaitFor(() => Math.Abs((Clock.CurrentTime.ToTimeSpan() - (deviceTime + (DateTime.Now.TimeOfDay - now))).TotalSeconds) < 2);
            }
            finally
            {
                // Puts the program's clock back on local time for the tests that follow.
                Clock.Set(Time.FromDateTime(DateTime.Now));
            }
        }

        [Fact]
        public void PrinterLineAndDLineTextGoToTheDevice()
        {
            run.OnApp(() => ((App)run.App).Printer.PrintLine(12, "C1 12:34:56.78"));
            // Reads the device socket until the printed line's end arrives; text before it is kept
            // for the next asserts.
            string text = ProgramRun.ReadUntil(device, Encoding.ASCII, "12,C1 12:34:56.78\r");
            Assert.Contains(",12,C1 12:34:56.78\r", text);
            // On connecting, the device was asked to forward the D-Line board's data.
            Assert.Contains("DSET E0011", text);
            // The D-Line board's line is forwarded to the timing device too (SendDLineDataToTiming).
            Assert.Contains("DSET E3322", ProgramRun.ReadUntil(device, Encoding.ASCII, "DSET E3322"));
        }

        [Fact]
        public void ScoreboardsShowTheCurrentRider()
        {
            // D-Line: rank, "A1000", points, bib 012 between STX and CR.
            var dline = ProgramRun.Accept(run.DLine);
            // The digit fields are matched loosely, and only the board line, the fixed "A1000" and
            // bib 012 are pinned.
            Assert.Matches(new Regex("\u00022\\d{3}A1000\\d{8}012\r"), ProgramRun.ReadUntil(dline, Encoding.ASCII, "012\r"));

            // Older board (UDP here): line 2 is the bib and faults.
            Assert.StartsWith("\u00022 12", ProgramRun.ReceiveUntil(run.OldDisplay, "\u00022"));
            // Line 1, rank and runtime, goes out padded to 36 characters as well.
            Assert.Matches("^\u00021.{36}\r$", ProgramRun.ReceiveUntil(run.OldDisplay, "\u00021"));

            // ACT board: horse, rider, info and bib/nation after "31" and STX, in ISO-8859-15.
            var act = ProgramRun.Accept(run.Act);
            // The ACT board's bytes are decoded as ISO-8859-15, and reading stops after the "30"
            // line's STX.
            string board = ProgramRun.ReadUntil(act, Encoding.GetEncoding("ISO-8859-15"), "30\u0002");
            Assert.Contains("31\u0002Horse12", board);
            Assert.Contains("Rider12", board);
            Assert.Contains("30\u0002", board);                             // faults and time line
        }

        [Fact]
        public void InfosystemGetsClassAndCurrentRiderWithScrambledNamesInDemo()
        {
            var received = new BlockingCollection<object>();
            run.Infosystem.ObjectReceived += (s, e) => received.Add(e.Object);
            WaitFor(() => ((App)run.App).InfosystemExchange.IsConnected);
            Assert.False(((App)run.App).HasInfosystemLicense);
            // Without an infosystem licence the program runs as a demo and scrambles names.
            Assert.True(((App)run.App).ShuffleTextes);

            var klasse = run.Rider.Round.Class;
            run.OnApp(() => ((App)run.App).InfosystemExchange.ClassChanged(klasse));
            run.OnApp(() => ((App)run.App).InfosystemExchange.CurrentRiderChanged(run.Rider));
            Assert.True(received.TryTake(out var first, 10000));
            Assert.True(received.TryTake(out var second, 10000));
            // The two objects may arrive in either order, so each is picked out by type.
            var sent = new[] { first, second };
            var entry = sent.OfType<ShowJumping.Web.Exchange.Class>().Single().RecentStartlist.Entries.Single();
            Assert.Equal("12", entry.Bib);
            AssertScrambled("Horse12", entry.Horse);
            var rider = sent.OfType<CurrentRiders>().Single().Riders.Single();
            Assert.Equal("12", rider.Bib);
            AssertScrambled("Horse12", rider.Horse);
        }

        [Fact]
        public void ResultlistRefreshSendsTheClassToTheInfosystem()
        {
            var received = new BlockingCollection<object>();
            run.Infosystem.ObjectReceived += (s, e) => received.Add(e.Object);
            WaitFor(() => ((App)run.App).InfosystemExchange.IsConnected);
            run.OnApp(() =>
            {
                // The result-list pane as the timing layout shows it: loaded, Refresh clicked, closed.
                var window = new Views.TimingResultlistWindow();
                // Calls the window's private handlers in the order a user would trigger them, each
                // with null sender and null event args.
                foreach (var handler in new[] { "WindowLoaded", "RefreshButtonClick", "WindowClosing" })
                    typeof(Views.TimingResultlistWindow).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(window, new object[2]);
            });
            // Enumerating the BlockingCollection reads it without removing items, so the next line
            // finds the same Class.
            WaitFor(() => received.OfType<ShowJumping.Web.Exchange.Class>().Any());
            Assert.Equal("12", received.OfType<ShowJumping.Web.Exchange.Class>().First().RecentStartlist.Entries.Single().Bib);
        }

        private static void AssertScrambled(string name, string sent)
        {
            // The sent name must hold the same characters as the real one, in any order, but must
            // not equal it.
            Assert.Equal(name.OrderBy(c => c), sent.OrderBy(c => c));
            Assert.NotEqual(name, sent);
        }

        [Fact]
        public void TvRequestsAreAnsweredWithTheLists()
        {
            // Connects as a TV client to the program's TV port.
            var tv = new evdaro.Communication.Communication(null, CommunicationSettings.CreateTcpClient("127.0.0.1", run.TvPort, true));
            var received = new BlockingCollection<object>();
            tv.ObjectReceived += (s, e) => received.Add(e.Object);
            tv.Connect();
            try
            {
                WaitFor(() => tv.IsConnected);
                var round = run.Rider.Round;
                tv.Send(new RequestTvStartlist { RoundId = round.Id });
                // Next skips objects of other types, so unrelated traffic on the connection does
                // not break the check.
                var startlist = Next<TvStartlist>(received);
                Assert.Equal(round.Id, startlist.RoundId);
                Assert.Equal("12", startlist.Startlist.Single().Bib);
                tv.Send(new RequestTvResultlist { ClassId = round.Class.Id });
                Assert.Equal(round.Class.Id, Next<TvResultlist>(received).ClassId);
            }
            finally
            {
                tv.Disconnect();
            }
        }

        /// <summary>
        /// Takes objects until one is a T that passes match, and drops everything else. The wait
        /// left is worked out again on each try and held at zero, because TryTake does not accept a
        /// negative TimeSpan other than infinite. It throws TimeoutException naming T when none
        /// arrives in 10 s.
        /// </summary>
        private static T Next<T>(BlockingCollection<object> received, Func<T, bool> match = null)
        {
            var end = DateTime.Now.AddSeconds(10);
            while (received.TryTake(out var obj, end - DateTime.Now > TimeSpan.Zero ? end - DateTime.Now : TimeSpan.Zero))
                if (obj is T found && (match == null || match(found)))
                    return found;
            throw new TimeoutException(typeof(T).Name);
        }

        [Fact]
        public void ExternalExchangeSendsTheLivePacketByUdp()
        {
            // The external exchange sends JSON by UDP, and reading goes on until a datagram holds
            // the horse name.
            string json = ProgramRun.ReceiveUntil(run.External, "Horse12");
            var packet = JsonConvert.DeserializeObject<ExchangeLivePacket>(json.Trim());
            Assert.Equal("12", packet.Bib);
            Assert.Equal("Horse12", packet.HorseName);
        }

        [Fact]
        public void RideExchangeAnswerReachesTheImport()
        {
            var app = (App)run.App;
            var competition = new RideEx.Competition { RideId = 77, Name = "Grand Prix", CompetitionNr = 5 };
            competition.Rounds.Add(new RideEx.Round { RideId = 1, Name = "Round 1" });
            competition.Entries.Add(new RideEx.Entry { RideId = 11, Bib = 4, StartPosition = 4,
                Rider = new RideEx.Rider { RideId = 111, Lastname = "Adler" }, Horse = new RideEx.Horse { RideId = 211, Name = "Horse4" } });
            // The fake Ride peer answers each EventRequest with an Event holding competition 77.
            run.Ride.ObjectReceived += (s, e) => { if (e.Object is RideEx.EventRequest) run.Ride.Send(new RideEx.Event { Competitions = { competition } }); };
            var imported = new ManualResetEventSlim();
            bool onApp = false;
            // ClassesWindow.RideExchange_ObjectReceived → ProcessRecievedObject (a WPF window, whose
            // message box can't run on Mono): the same steps here.
            run.OnApp(() => app.RideExchange.ObjectReceived += (s, e) =>
            {
                // Records whether the program raised the event on its dispatcher thread.
                onApp = run.Dispatcher.CheckAccess();
                if (e.Object is RideEx.Event ev)
                    new RideImport(app.Database).Import(ev);
                // Set even when the object is not an Event, so the wait below ends on any reply.
                imported.Set();
            });
            WaitFor(() => app.RideExchange.IsConnected);
            run.OnApp(() => app.RideExchange.Send(new RideEx.EventRequest()));  // as "Import events from Ride"
            Assert.True(imported.Wait(10000));
            Assert.True(onApp);
            var klasse = run.Database.SelectedTournament.Classes.Single(c => c.RideId == 77);
            Assert.Equal("Grand Prix", klasse.Name);
            // The imported class's first-round start list holds the single entry as bib, rider
            // surname and horse.
            Assert.Equal("4:Adler:Horse4", klasse.Rounds[0].Startlist.Select(e => $"{e.Bib}:{e.Rider.Lastname}:{e.Horse.Name}").Single());
        }

        [Fact]
        public void VideowallShowsTheRiderWithScrambledNamesInDemo()
        {
            var app = (App)run.App;
            var received = new BlockingCollection<object>();
            run.Screens.ObjectReceived += (s, e) => received.Add(e.Object);
            WaitFor(() => app.Videowall.Ports.Any(p => p.IsConnected));
            Assert.True(app.ShuffleTextes);
            run.OnApp(() => app.Videowall.ShowTiming());                    // TimingDisplayWindow's timing button
            // ShowTiming's first BatchPacket must set the horse element's Text, and the value is
            // checked below.
            var horse = Next<BatchPacket>(received).Packets.OfType<SetPropertyPacket>().Single(p => p.ElementName == "wHorse");
            AssertScrambled("Horse12", (string)horse.Value);
            Assert.Equal("Text", horse.PropertyName);
        }

        [Fact]
        public void VideowallLivePassSendsTheRidersChangedFaults()
        {
            var app = (App)run.App;
            var received = new BlockingCollection<object>();
            run.Screens.ObjectReceived += (s, e) => received.Add(e.Object);
            WaitFor(() => app.Videowall.Ports.Any(p => p.IsConnected));
            // Ends any earlier live pass so ShowTiming starts a new one, with predictable batches.
            LeaveLive();
            run.OnApp(() => app.Videowall.ShowTiming());
            // The first batch comes from ShowTiming. The second, from the live loop, is the
            // baseline before the fault change.
            Next<BatchPacket>(received);                                    // ShowTiming's own; the live loop's follow
            var before = Next<BatchPacket>(received).Packets.OfType<SetPropertyPacket>().ToList();
            try
            {
                run.OnApp(() => run.Rider.PointsOrFaults = 4);              // a knock-down during the ride
                // Waits for the live batch where wFaults reads "4.00". Earlier batches are
                // dropped.
                var after = Next<BatchPacket>(received, b => b.Packets.OfType<SetPropertyPacket>().Any(p => p.ElementName == "wFaults" && (string)p.Value == "4.00"));
                // Compares each property with the baseline value of the same element and property.
                // First throws if the baseline lacks an element the later batch sets.
                var changed = after.Packets.OfType<SetPropertyPacket>().Where(p => !Equals(p.Value, before.First(b => b.ElementName == p.ElementName && b.PropertyName == p.PropertyName).Value));
                // Only the faults element may change when just the rider's faults change.
                Assert.Equal(new[] { "wFaults" }, changed.Select(p => p.ElementName).Distinct());
            }
            finally
            {
                run.OnApp(() => run.Rider.PointsOrFaults = 0);
                LeaveLive();
            }
        }

        [Fact]
        public void VideowallPodiumNamesTheWinnerOnTheFirstCard()
        {
            var app = (App)run.App;
            var received = new BlockingCollection<object>();
            run.Screens.ObjectReceived += (s, e) => received.Add(e.Object);
            WaitFor(() => app.Videowall.Ports.Any(p => p.IsConnected));
            var tournament = run.Database.SelectedTournament;
            var live = tournament.SelectedClass;
            try
            {
                // Bib 32 (60 s) wins over bib 31 (62 s), both clear.
                SelectNewClass(new[] { 31, 32 }, riders => { Model.Ride(riders[0], 62); Model.Ride(riders[1], 60); });
                LeaveLive();
                run.OnApp(() => app.Videowall.ShowPodium());                // TimingDisplayWindow's podium button
                // Next is called for card 1, then 2, then 3, and it drops any packet that doesn't
                // match. A later card that arrives before an earlier one is therefore lost. The
                // third card must be empty because only two riders rode.
                Assert.Equal(new object[] { "Winner", "Second", "" }, new[] { 1, 2, 3 }.Select(n => Next<SetPropertyPacket>(received, p => p.ElementName == "wCard" + n).Value));
            }
            finally
            {
                run.OnApp(() => tournament.SelectedClass = live);
            }
        }

        [Fact]
        public void DefaultKeysEachCarryOneCommand()
        {
            // As App's start: no saved bindings file gives the defaults.
            var bindings = new Communication.CommandBindings(System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName())).Bindings;
            // A fresh random path means no saved bindings file exists. Bound keys are grouped by
            // modifiers and key, and any group with more than one binding would fail the test.
            Assert.Empty(bindings.Where(b => b.Key != System.Windows.Input.Key.None).GroupBy(b => (b.Modifiers, b.Key)).Where(g => g.Count() > 1));
        }

        /// <summary>
        /// As selecting another class: a new Table A class with these bibs is saved, then ridden as
        /// given, and selected with its first round.
        /// </summary>
        private void SelectNewClass(int[] bibs, Action<RoundCompetitor[]> ride = null) => run.OnApp(() =>
        {
            var tournament = run.Database.SelectedTournament;
            var klasse = Model.NewClass(tournament, ClassTypes.Standard, Tables.TableA);
            var entries = bibs.Select(bib => Model.Enter(klasse.Rounds[0], bib)).ToArray();
            // The class is initialized and saved before the rides, and its first round is selected
            // before the class itself is selected.
            klasse.Initialize();
            run.Database.SaveChanges();
            ride?.Invoke(entries);
            klasse.SelectedRound = klasse.Rounds[0];
            tournament.SelectedClass = klasse;
        });

        /// <summary>As TimingDisplayWindow leaving Live: the last live pass is ended and the layout dropped.</summary>
        private void LeaveLive() => run.OnApp(() =>
        {
            ((App)run.App).Videowall.timingLayout?.EndSetProperties();
            ((App)run.App).Videowall.timingLayout = null;
        });

        [Fact]
        public void VideowallStartlistReachesTheScreensAsRows()
        {
            var app = (App)run.App;
            var received = new BlockingCollection<object>();
            run.Screens.ObjectReceived += (s, e) => received.Add(e.Object);
            WaitFor(() => app.Videowall.Ports.Any(p => p.IsConnected));
            var tournament = run.Database.SelectedTournament;
            var live = tournament.SelectedClass;
            try
            {
                SelectNewClass(new[] { 21, 22, 23 });
                LeaveLive();
                run.OnApp(() => app.Videowall.ShowStartlist());             // TimingDisplayWindow's start list button
                var list = (ListData)Next<SetPropertyPacket>(received, p => p.PropertyName == "DataContext").Value;
                // Each row's wCol0 holds the zero-based position and wCol2 the bib, so three rows
                // give 0:21, 1:22, 2:23.
                Assert.Equal(new[] { "0:21", "1:22", "2:23" }, list.Table.Rows.Cast<System.Data.DataRow>().Select(r => $"{r["wCol0"]}:{r["wCol2"]}"));
            }
            finally
            {
                run.OnApp(() => tournament.SelectedClass = live);
            }
        }

        [Fact]
        public void WithoutDongleOrKeyFileTheProgramIsADemo()
        {
            // The dongle check the licence provider runs (its timer and menu colours are WPF's).
            var dongles = new evdaro.ElneLia.DaldemexLicenceProvider<ShowjumpingUsbDongle>("0x1234", "0x5678");
            // No dongle is attached, so neither the InfoSystem key nor the Algemeeting key is
            // enabled.
            Assert.Empty(dongles.GetDongles());
            Assert.False(dongles.LicenceIsEnabled((int)ShowjumpingKeys.InfoSystem));
            Assert.False(dongles.LicenceIsEnabled((int)ShowjumpingKeys.Algemeeting));
            // A fresh temporary file gives NormTafeln no USB keys. Together with the dongle checks
            // above, this matches the program running as a demo.
            Assert.Empty(new NormTafeln(System.IO.Path.GetTempFileName(), "key").GetUsbKeys());
            Assert.True(((App)run.App).ShuffleTextes);
            Assert.False(((App)run.App).HasInfosystemLicense);
        }
    }
}
