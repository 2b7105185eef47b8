/*
 * Builds the timing program's App with its device and feed objects on a dedicated thread, then
 * keeps that thread pumping the App's dispatcher so the tests can drive it. The constructor first
 * opens every loopback peer the program talks to: listeners the program connects to, UDP
 * receivers, and three servers it joins as a client. Start, running on the App thread, points the
 * settings at those ports, creates a database with a selected rider and connects every port. Tests
 * reach the App through OnApp and read what the peers receive with Accept, ReadUntil and
 * ReceiveUntil. Dispose disconnects both sides.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Threading;
using evdaro.Communication;
using evdaro.Tests.Entity;
using ShowJumping.Timing.Communication;
using ShowJumping.Timing.Competition;
using Entity = evdaro.Application.Entity;

namespace ShowJumping.Timing.Tests.Devices
{
    /// <summary>
    /// The timing program's device and feed classes created as App.OnStartup creates them, on a
    /// thread that runs the App's dispatcher; every peer is on 127.0.0.1: the timing device
    /// stand-in (a TCP peer sending impulse lines), the scoreboards' and feeds' listeners.
    /// </summary>
    public sealed class ProgramRun : IDisposable
    {
        /// <summary>The App; no member signature names its type, which loads only once WpfNamesOnMono stands in for WPF.</summary>
        public object App;
        /// <summary>
        /// This is the dispatcher of the App created on the App thread; OnApp queues work on it.
        /// </summary>
        public Dispatcher Dispatcher;
        /// <summary>
        /// These listeners on ephemeral loopback ports are where the program's timing, display-line
        /// and Act-display TCP clients connect.
        /// </summary>
        public TcpListener Device, DLine, Act;
        /// <summary>
        /// These UDP sockets are bound to ephemeral loopback ports and receive the program's
        /// old-display and external-exchange datagrams.
        /// </summary>
        public UdpClient OldDisplay, External;
        /// <summary>
        /// These are TCP servers on free ports that the program's infosystem, ride-exchange and
        /// screens clients connect to.
        /// </summary>
        public evdaro.Communication.Communication Infosystem, Ride, Screens;
        /// <summary>
        /// The program itself listens on this port as the TV-exchange server.
        /// </summary>
        public int TvPort;
        public DatabaseContext Database;
        /// <summary>
        /// This is the bib 12 competitor that Start selects in the first round.
        /// </summary>
        public RoundCompetitor Rider;

        public ProgramRun()
        {
            // Registration has to happen before any App or entity type is touched.
            foreach (var assembly in new[] { typeof(Entity.DatabaseContext).Assembly, typeof(RoundSettings).Assembly, typeof(Round).Assembly })
                WpfNamesOnMono.Register(assembly);
            Device = Listen();
            DLine = Listen();
            Act = Listen();
            OldDisplay = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            External = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            // FreePort only reserves a number, and the server binds it when Connect runs.
            var infosystemPort = FreePort();
            Infosystem = new evdaro.Communication.Communication(null, CommunicationSettings.CreateTcpServer(infosystemPort, true));
            Infosystem.Connect();
            TvPort = FreePort();
            // The Ride peer and the screens server (Binary objects) the program connects to.
            var ridePort = FreePort();
            Ride = new evdaro.Communication.Communication(null, CommunicationSettings.CreateTcpServer(ridePort, true));
            Ride.Connect();
            var screensPort = FreePort();
            Screens = new evdaro.Communication.Communication(null, CommunicationSettings.CreateTcpServer(screensPort, true));
            Screens.Connect();

            Exception error = null;
            var ready = new ManualResetEventSlim();
            // The App is created on this thread so that its dispatcher belongs to the thread that
            // later runs it. A failure in Start is stored and the dispatcher is skipped, which
            // lets the thread end.
            var thread = new Thread(() =>
            {
                try { Start(infosystemPort, ridePort, screensPort); }
                catch (Exception e) { error = e; }
                // The constructor resumes only once Start has finished or failed, so no caller
                // sees a half-built App.
                ready.Set();
                if (error == null)
                    Dispatcher.Run();
            }) { IsBackground = true, Name = "App" };
            thread.Start();
            // Any error from Start is rethrown on the constructing thread, so a broken setup fails
            // the test at once.
            ready.Wait();
            if (error != null)
                throw error;
        }

        private void Start(int infosystemPort, int ridePort, int screensPort)
        {
            // The local shadows the field so that the rest of Start uses the typed App; the field
            // keeps it as object.
            var App = new App();
            this.App = App;
            Dispatcher = App.Dispatcher;
            App.Log = new evdaro.Logging.Logging(new evdaro.Wpf.SynchronizeInvokeWrapper(Dispatcher), Path.GetTempPath(), "DevicesTests", false);
            // The display runs in live mode, the non-licensed edition flag is off, and
            // display-line data is also passed to timing.
            var s = new Settings { DisplayMode = DaldemexDisplay.DisplayModes.Live, IsDaldemexVersion = false, SendDLineDataToTiming = true };
            s.Timing.Type = CommunicationTypes.TcpClient;
            s.Timing.Device = evdaro.Communication.Timing.Devices.DaldemexTimy;
            s.Timing.TcpClientSettings.Host = "127.0.0.1";
            s.Timing.TcpClientSettings.Port = ((IPEndPoint)Device.LocalEndpoint).Port;
            s.DaldemexDisplay.Type = CommunicationTypes.TcpClient;
            s.DaldemexDisplay.TcpClientSettings.Host = "127.0.0.1";
            s.DaldemexDisplay.TcpClientSettings.Port = ((IPEndPoint)DLine.LocalEndpoint).Port;
            // The old display sends to the OldDisplay receiver with the literal line markers set
            // below.
            s.DaldemexOldDisplay = CommunicationSettings.CreateUdpSender("127.0.0.1", ((IPEndPoint)OldDisplay.Client.LocalEndPoint).Port, false, false);
            s.DaldemexOldDisplay.LineBegin = "<STX>";
            s.DaldemexOldDisplay.LineEnd = "<CR>";
            s.ActDisplay.Enabled = true;
            s.ActDisplay.TcpClientSettings.Host = "127.0.0.1";
            s.ActDisplay.TcpClientSettings.Port = ((IPEndPoint)Act.LocalEndpoint).Port;
            s.InfosystemExchange.TcpClientSettings.Host = "127.0.0.1";
            s.InfosystemExchange.TcpClientSettings.Port = infosystemPort;
            // Here the program is a server rather than a client, on the port picked in the
            // constructor.
            s.TvExchange.TcpServerSettings.LocalPort = TvPort;
            s.ExternalExchange = CommunicationSettings.CreateUdpSender("127.0.0.1", ((IPEndPoint)External.Client.LocalEndPoint).Port, false, false);
            s.RideExchange = CommunicationSettings.CreateTcpClient("127.0.0.1", ridePort, true);
            s.Screens.Ports = new[] { CommunicationSettings.CreateTcpClient("127.0.0.1", screensPort, true) };
            // A 200 ms reconnect interval on every port lets a connection that drops, or whose
            // peer is not yet accepting, come back well within the tests' 10 s waits.
            foreach (var port in new[] { s.RideExchange, s.Screens.Ports[0], s.Timing, s.DaldemexDisplay, s.DaldemexOldDisplay, s.ActDisplay, s.InfosystemExchange, s.TvExchange, s.ExternalExchange })
                port.ReconnectIntervalMilliseconds = 200;
            App.Settings = s;

            // As OnStartup: the database hook first, then the devices and feeds.
            Entity.DatabaseContext.LoadingChanged += (sender, e) =>
            {
                if (e.LoadingState == Entity.DatabaseContextLoadingChanged.LoadingStates.Loaded)
                    App.Database = (object)e.Context as DatabaseContext;
            };
            App.Timing = new Communication.Timing();
            App.DaldemexDisplay = new DaldemexDisplay();
            App.OldDaldemexDisplay = new DaldemexOldDisplay();
            App.ActDisplay = new ActDisplay();
            App.RideExchange = new RideExchange();
            App.Printer = new Printer();
            App.InfosystemExchange = new InfosystemExchange();
            // Its connection handler may show a WPF message box, which cannot run on Mono (the
            // Daldemex edition's licence warning): left out here.
            var handlers = typeof(evdaro.Communication.Communication).GetField("PortConnectionStateChanged", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            handlers.SetValue(App.InfosystemExchange, null);
            App.Videowall = new Videowall();
            App.TvExchange = new TvExchange();
            App.ExternalExchange = new ExternalExchange();

            // A competition with a selected rider (bib 12), as opening one from the File menu gives.
            Entity.DatabaseContext.Settings.ConnectionType = Entity.DatabaseContext.DatabaseConnectionTypes.SQLiteLocalFile;
            // The random temp path gives each run a fresh database file.
            Database = Entity.DatabaseContext.LoadOrCreate<DatabaseContext>(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".sqlite"));
            var klasse = Model.NewClass(Database.SelectedTournament, ClassTypes.Standard, Tables.TableA);
            Rider = Model.Enter(klasse.Rounds[0], 12);
            Rider.Rider.Firstname = "Jörg";
            klasse.Initialize();
            Database.SaveChanges();
            // Selecting the class, round and competitor here, after Initialize and the save,
            // leaves bib 12 as the current rider the feeds report.
            klasse.SelectedRound = klasse.Rounds[0];
            klasse.Rounds[0].SelectedCompetitor = Rider;
            Database.SelectedTournament.SelectedClass = klasse;

            // Ports are connected only after the settings, the objects and the database exist, so
            // the first data sent already describes the selected rider.
            foreach (var port in new evdaro.Communication.Communication[] { App.Timing.TimingPort, App.DaldemexDisplay, App.OldDaldemexDisplay, App.ActDisplay, App.InfosystemExchange, App.TvExchange, App.ExternalExchange, App.RideExchange })
                port.Connect();
            App.Videowall.Connect();                                        // as MainWindow connects these two
        }

        /// <summary>Runs the action on the App's thread (at most 10 s).</summary>
        public void OnApp(Action action)
        {
            // Because BeginInvoke only queues the action, the caller waits on done. An exception
            // from the action is carried back and rethrown on the caller's thread.
            Exception error = null;
            var done = new ManualResetEventSlim();
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() =>
            {
                try { action(); }
                catch (Exception e) { error = e; }
                done.Set();
            }));
            // If the dispatcher does not run the action within 10 s, Assert throws a
            // TimeoutException.
            Assert(done.Wait(10000), "the App's thread does not answer");
            if (error != null)
                throw error;
        }

        /// <summary>
        /// Port 0 lets the system choose a free loopback port, which the caller reads from
        /// LocalEndpoint.
        /// </summary>
        public static TcpListener Listen()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            return listener;
        }

        public static int FreePort()
        {
            // The listener is stopped at once, so the port number returned is free for a server to
            // bind.
            var listener = Listen();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>Accepts the program's connection (at most 10 s).</summary>
        public static Socket Accept(TcpListener listener)
        {
            // If no connection arrives within 10 s, Assert throws a TimeoutException.
            var accept = listener.AcceptSocketAsync();
            Assert(accept.Wait(10000), "no connection");
            // The receive timeout keeps a later blocking Receive on this socket from waiting
            // forever.
            accept.Result.ReceiveTimeout = 10000;
            return accept.Result;
        }

        /// <summary>Reads until the text holds the part (at most 10 s); the text read so far.</summary>
        public static string ReadUntil(Socket socket, Encoding encoding, string part)
        {
            var text = new StringBuilder();
            var buffer = new byte[4096];
            // The loop stops when the text holds the part, when the deadline passes, or when the
            // peer closes. In each case the text read so far is returned, so the caller checks it.
            var end = DateTime.Now.AddSeconds(10);
            while (!text.ToString().Contains(part) && DateTime.Now < end)
            {
                // Polling for 200 ms (200000 µs) before Receive keeps the deadline checked even
                // when nothing arrives.
                if (!socket.Poll(200000, SelectMode.SelectRead))
                    continue;
                int count = socket.Receive(buffer);
                // A zero-byte receive means the peer has closed, so reading stops.
                if (count == 0)
                    break;
                text.Append(encoding.GetString(buffer, 0, count));
            }
            return text.ToString();
        }

        /// <summary>
        /// Each datagram is checked on its own rather than added to earlier ones. An empty string
        /// means the deadline passed between datagrams without a match.
        /// </summary>
        public static string ReceiveUntil(UdpClient udp, string part)
        {
            var end = DateTime.Now.AddSeconds(10);
            // With the 10 s receive timeout, a silent sender ends Receive with a SocketException
            // instead of blocking.
            udp.Client.ReceiveTimeout = 10000;
            var from = new IPEndPoint(IPAddress.Any, 0);
            while (DateTime.Now < end)
            {
                string text = Encoding.UTF8.GetString(udp.Receive(ref from));
                if (text.Contains(part))
                    return text;
            }
            return "";
        }

        private static void Assert(bool condition, string message)
        {
            if (!condition)
                throw new TimeoutException(message);
        }

        public void Dispose()
        {
            // The stored object is cast back to App here, because only the methods name that type.
            var App = (App)this.App;
            // Both the program's ports and the test servers are disconnected, then the listeners
            // and UDP sockets are closed.
            foreach (var port in new evdaro.Communication.Communication[] { App.Timing.TimingPort, App.DaldemexDisplay, App.OldDaldemexDisplay, App.ActDisplay, App.InfosystemExchange, App.TvExchange, App.ExternalExchange, App.RideExchange, Infosystem, Ride, Screens })
                port.Disconnect();
            App.Videowall.Disconnect();
            Device.Stop(); DLine.Stop(); Act.Stop(); OldDisplay.Close(); External.Close();
        }
    }
}
