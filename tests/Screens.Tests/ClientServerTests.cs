/*
 * Runs a ScreenClient against the server's ClientsCommunication on a loopback port and checks what
 * each side receives. The constructor gives every test a fresh server on a free port, with a
 * recording render manager and a temporary layouts folder, and one connected client. Both ends put
 * each received object into a queue, and the render manager logs the calls the server makes on it.
 * Sending is asynchronous, so each test polls with Net.WaitUntil before it asserts: first on the
 * connection, then on the packets or calls it expects.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using evdaro.Communication;
using Screens.Exchange;
using Screens.Exchange.Packets;
using ScreensInternals;
using ScreensServer.Communication;
using ScreensServer.Presentation;
using Xunit;

namespace Screens.Tests
{
    /// <summary>
    /// ScreenClient and the server's ClientsCommunication over 127.0.0.1, with the serialization
    /// both ends settle on by default.
    /// </summary>
    public class ClientServerTests : IDisposable
    {
        private readonly RecordingRenderManager renderManager;
        private readonly ClientsCommunication server;
        private readonly ScreenClient client;
        /// <summary>
        /// The ObjectReceived handlers fill these queues while the tests scan them. Enumerating a
        /// ConcurrentQueue reads a snapshot, so no lock is needed.
        /// </summary>
        private readonly ConcurrentQueue<object> serverReceived = new ConcurrentQueue<object>();
        private readonly ConcurrentQueue<object> clientReceived = new ConcurrentQueue<object>();
        /// <summary>
        /// A folder name unique to this instance, so tests never share layout files. The
        /// constructor does not create the folder, hence the Exists check in Dispose.
        /// </summary>
        private readonly string layoutsFolder = Path.Combine(Path.GetTempPath(), "screens-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own port, folder,
        /// server and client.
        /// </summary>
        public ClientServerTests()
        {
            var port = Net.FreePort();
            var settings = new ServerSettings { LayoutsFolder = layoutsFolder };
            settings.ClientsPort.TcpServerSettings.LocalPort = port;
            renderManager = LayoutsOnMono.Create(settings);
            server = new ClientsCommunication(renderManager, null, settings.ClientsPort);
            server.ObjectReceived += (s, e) => serverReceived.Enqueue(e.Object);
            server.Connect();
            // The server must be listening before the client connects. The assert fails the test
            // if the state never reaches Connected.
            Assert.True(Net.WaitUntil(() => server.ConnectionState == enumConnectionState.Connected));

            var clientSettings = new ScreensClientSettings();
            clientSettings.Ports[0].TcpClientSettings.Host = "127.0.0.1";
            clientSettings.Ports[0].TcpClientSettings.Port = port;
            client = new ScreenClient(null, clientSettings);
            client.ObjectReceived += (s, e) => clientReceived.Enqueue(e.Object);
            client.Connect();
        }

        public void Dispose()
        {
            client.Disconnect();
            server.Disconnect();
            if (Directory.Exists(layoutsFolder))
                Directory.Delete(layoutsFolder, true);
        }

        /// <summary>
        /// Filters the render manager's call log by type. Tuple entries such as ("Show", name,
        /// flag) are read by calling OfType with the tuple type directly.
        /// </summary>
        private List<T> Calls<T>() => renderManager.Calls.OfType<T>().ToList();

        [Fact]
        public void ClientPacketsArriveAsSentAndReachTheRenderManager()
        {
            // On connect the client asks for a preview and the server answers with its screenshot.
            Assert.True(Net.WaitUntil(() => clientReceived.OfType<PreviewPacket>().Any()));
            Assert.Equal(1920, clientReceived.OfType<PreviewPacket>().First().Width);

            var layout = client.LoadLayout("Timing.xaml");
            layout.Show();
            layout.SetProperty("wName", "Text", "Anna");
            var list = new ListData();
            list.Table.Columns.Add("wCol1", typeof(string));
            list.Table.Rows.Add(0, "Comet");                                 // wCol0, the row's position, comes with the table
            layout.SetProperty("wContent0", "DataContext", list);
            layout.CallMethod("wClock", "Start", 5, "s");
            layout.SetDataContextProperty(new { Rider = "Anna", Rank = 2 });
            // The anonymous object goes over the wire as a list, the List`1 below. It reaches the
            // render manager as a set of the Value property, seen below as Horse.Value=Comet.
            layout.SetProperties(new { Horse = "Comet" }, 1);
            layout.BeginSetProperties();
            layout.SetProperty("wTime", "Text", "61.20");
            layout.SetProperty("wFaults", "Text", "4");
            // While BeginSetProperties is open, SetProperty calls are held on the client. They are
            // then sent together as one BatchPacket, so the expected sequence has no
            // SetPropertyPacket of its own for wTime or wFaults.
            Assert.Equal(2, layout.GetDeferedSetpropertiesPackets().Count);
            layout.EndSetProperties();
            layout.Unload();
            client.UnloadAllWindows();

            // UnloadAllLayoutsPacket is the last packet sent, so once it has arrived the earlier
            // ones have arrived too.
            Assert.True(Net.WaitUntil(() => serverReceived.OfType<UnloadAllLayoutsPacket>().Any()));
            Assert.Equal(
                new[] { "RequestPreviewPacket", "LoadLayoutPacket", "ShowLayoutPacket", "SetPropertyPacket", "SetPropertyPacket", "CallMethodPacket",
                        "SetDataContextPropertyPacket", "List`1", "BatchPacket", "UnloadLayoutPacket", "UnloadAllLayoutsPacket" },
                serverReceived.Select(o => o.GetType().Name));

            // A generated layout name is one WPF accepts as an element name.
            Assert.Matches(new Regex("^Screen[0-9a-f]{32}$"), layout.UniqueName);
            var load = serverReceived.OfType<LoadLayoutPacket>().Single();
            Assert.Equal(("Timing.xaml", layout.UniqueName), (load.Filename, load.LayoutName));

            // Show() with no arguments reaches the render manager with the flag true; the batch
            // tests below send false.
            Assert.Equal(("Show", layout.UniqueName, true), renderManager.Calls.OfType<(string, string, bool)>().Single());
            // All five property sets arrive in send order, with the two batched ones unpacked
            // last.
            Assert.Equal(
                new[] { "wName.Text=Anna", "wContent0.DataContext=Screens.Exchange.Packets.ListData", "Horse.Value=Comet", "wTime.Text=61.20", "wFaults.Text=4" },
                Calls<SetPropertyPacket>().Select(p => p.ElementName + "." + p.PropertyName + "=" + p.Value));
            Assert.All(Calls<SetPropertyPacket>(), p => Assert.Equal(layout.UniqueName, p.LayoutName));
            // Index 1 is the wContent0 call. Its ListData arrives with the row intact, column
            // wCol1 holding Comet.
            Assert.Equal("Comet", ((ListData)Calls<SetPropertyPacket>()[1].Value).Table.Rows[0]["wCol1"]);
            var call = Calls<CallMethodPacket>().Single();
            Assert.Equal(("wClock", "Start"), (call.ElementName, call.MethodName));
            Assert.Equal(new object[] { 5, "s" }, call.Values);
            var context = Calls<SetDataContextPropertyPacket>().Single().Dictionary;
            // The anonymous object arrives as a name-to-value dictionary, and the value types are
            // kept: Rank is still an int.
            Assert.Equal(("Anna", 2), ((string)context["Rider"], (int)context["Rank"]));
        }

        [Fact]
        public void ServerListsTheLayoutFilesOnDisk()
        {
            // The files are written after the server has started, so the listing reflects the disk
            // when the request arrives.
            Directory.CreateDirectory(Path.Combine(layoutsFolder, "Lists"));
            File.WriteAllText(Path.Combine(layoutsFolder, "Timing.xaml"), "<Grid/>");
            File.WriteAllText(Path.Combine(layoutsFolder, "Lists", "Startlist.xaml"), "<Grid/>");
            File.WriteAllText(Path.Combine(layoutsFolder, "notes.txt"), "");

            Assert.True(Net.WaitUntil(() => client.Ports[0].IsConnected));
            client.Send(new RequestRenderLayoutsOnDiskPacket());

            Assert.True(Net.WaitUntil(() => client.AvailableRenderLayous.Layouts.Count > 0));
            // Only .xaml files are listed, and notes.txt is left out. Files in subfolders appear
            // as paths relative to the layouts folder, and Lists/Startlist.xaml comes before
            // Timing.xaml.
            Assert.Equal(new[] { Path.Combine("Lists", "Startlist.xaml"), "Timing.xaml" }, client.AvailableRenderLayous.Layouts);
        }

        [Fact]
        public void SequencePacketStartsTheSequenceDispatcher()
        {
            var dispatcher = renderManager.SequenceDispatcher;
            Assert.True(Net.WaitUntil(() => client.Ports[0].IsConnected));

            client.Send(new SequencePacket
            {
                SequenceName = "Breaks",
                Layouts =
                {
                    new SequenceLayout { Filename = "Sponsors.xaml", LayoutName = "Sponsors", SecondsElapsed = 10 },
                    new SequenceLayout { Filename = "Clock.xaml", LayoutName = "Clock", CountFinished = 1 },
                },
            });

            // The ?. lets the wait poll before any sequence has been set.
            Assert.True(Net.WaitUntil(() => dispatcher.CurrentLayouts?.Count == 2));
            // Unset values print as empty. Sponsors has SecondsElapsed 10 and no CountFinished,
            // giving "Sponsors:10:". Clock is the other way round, giving "Clock::1".
            Assert.Equal(new[] { "Sponsors:10:", "Clock::1" }, dispatcher.CurrentLayouts.Select(l => $"{l.LayoutName}:{l.SecondsElapsed}:{l.CountFinished}"));
            Assert.True(Net.WaitUntil(() => renderManager.Loaded.Count > 0));
            Assert.Equal("Sponsors", renderManager.Loaded.First().Layout);
            dispatcher.RunSequence("None", new List<SequenceLayout>());
        }

        [Fact]
        public void ServerSettingsKeepTheirPortsInTheFile()
        {
            // The file does not exist yet, so LoadFromFile starts from defaults and Save creates
            // the file at that path.
            var file = Path.Combine(Path.GetTempPath(), "ScreensServer-" + Guid.NewGuid().ToString("N") + ".xml");
            var settings = evdaro.Application.XmlSettings.LoadFromFile<ServerSettings>(file);
            settings.TextClientsPort.TcpServerSettings.LocalPort = 7000;
            settings.Save();
            var loaded = evdaro.Application.XmlSettings.LoadFromFile<ServerSettings>(file);
            File.Delete(file);

            // Only TextClientsPort was changed. After the round trip, ClientsPort keeps 6610 and
            // no serialization mode.
            Assert.Equal((6610, StreamSerializationModes.None, 7000), (loaded.ClientsPort.TcpServerSettings.LocalPort, loaded.ClientsPort.SerializationMode, loaded.TextClientsPort.TcpServerSettings.LocalPort));
            Assert.Equal(settings.LayoutsFolder, loaded.LayoutsFolder);
        }

        [Fact]
        public void PacketsBetweenBeginAndEndBatchAreHeldUntilTheEnd()
        {
            Assert.True(Net.WaitUntil(() => client.Ports[0].IsConnected));
            client.Send(new BeginBatchPacket());
            client.Send(new ChangeBrightnessPacket { Brightness = 0.5 });
            client.Send(new ShowLayoutPacket { LayoutName = "Main", ShouldBeOnlyLayout = false });
            // Waiting until the last packet has reached the server gives the empty call log its
            // meaning: the packets arrived but were held.
            Assert.True(Net.WaitUntil(() => serverReceived.OfType<ShowLayoutPacket>().Any()));
            Assert.Empty(renderManager.Calls);

            client.Send(new EndBatchPacket());
            Assert.True(Net.WaitUntil(() => renderManager.Calls.Count == 2));
            // After EndBatchPacket the held packets run in the order they were sent.
            Assert.Equal(new object[] { ("Brightness", 0.5), ("Show", "Main", false) }, renderManager.Calls);
        }

        [Fact]
        public void BatchesOfTwoClientsAreHeldApart()
        {
            var otherSettings = new ScreensClientSettings();
            otherSettings.Ports[0].TcpClientSettings.Host = "127.0.0.1";
            otherSettings.Ports[0].TcpClientSettings.Port = server.Settings.TcpServerSettings.LocalPort;
            var other = new ScreenClient(null, otherSettings);
            other.Connect();
            try
            {
                Assert.True(Net.WaitUntil(() => client.Ports[0].IsConnected && other.Ports[0].IsConnected));
                client.Send(new BeginBatchPacket());
                client.Send(new ChangeBrightnessPacket { Brightness = 0.5 });
                // Waiting until the server holds the brightness packet puts it inside the first
                // client's open batch before the other client's batch starts.
                Assert.True(Net.WaitUntil(() => serverReceived.OfType<ChangeBrightnessPacket>().Any()));

                other.Send(new BeginBatchPacket());
                other.Send(new ShowLayoutPacket { LayoutName = "Main", ShouldBeOnlyLayout = false });
                other.Send(new EndBatchPacket());
                Assert.True(Net.WaitUntil(() => renderManager.Calls.Count > 0));
                // The other client's complete batch runs at once, while the first client's change
                // is still held: batches are kept per connection.
                Assert.Equal(new object[] { ("Show", "Main", false) }, renderManager.Calls);

                client.Send(new EndBatchPacket());
                Assert.True(Net.WaitUntil(() => renderManager.Calls.Count == 2));
                // The held packet runs only on its own client's EndBatchPacket, so it comes after
                // the other client's show.
                Assert.Equal(new object[] { ("Show", "Main", false), ("Brightness", 0.5) }, renderManager.Calls);
            }
            finally
            {
                // The second client is disconnected even when an assert fails, since Dispose
                // handles only the first.
                other.Disconnect();
            }
        }
    }
}
