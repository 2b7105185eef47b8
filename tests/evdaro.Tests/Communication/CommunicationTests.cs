/*
 * Runs the evdaro communication ports over real loopback sockets. The tests cover line framing,
 * object exchange in binary and JSON mode, recovery from malformed input, UDP sending, fan-out
 * over several ports, the keep-alive option and reconnecting after a refused connection. Event
 * handlers push into BlockingCollections. Net.Take reads from these with a timeout, so each
 * assertion waits for an asynchronous event and fails instead of hanging. Each test closes its
 * ports in finally, client before server.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using evdaro.Communication;
using evdaro.Communication.Tcp;
using evdaro.Logging;
using Xunit;

namespace evdaro.Tests.Communication
{
    public class CommunicationTests
    {
        [Fact]
        public void ServerAndClientExchangeFramedLinesAndReportConnectAndDisconnect()
        {
            // Handlers run on socket threads, so events reach the test thread through these
            // thread-safe queues.
            var clientStates = new BlockingCollection<enumConnectionState>();
            var serverLines = new BlockingCollection<LineReceivedEventArgs>();
            var clientLines = new BlockingCollection<string>();
            var portStates = new BlockingCollection<enumConnectionState>();
            // configure runs on both settings so that both sides frame lines the same way.
            // subscribe runs before Connect, so the first Connecting and Connected events are not
            // missed.
            var (server, client) = Net.Pair(false, s =>
            {
                s.LineBegin = "<STX>";
                s.LineEnd = "<ETX>";
                // ISO-8859-15 contains the euro sign, so "€" survives the round trip.
                s.Encoding = "ISO-8859-15";
            }, (s, c) =>
            {
                s.ClientConnectionStateChanged += (o, e) => clientStates.Add(e.ConnectionState);
                c.PortConnectionStateChanged += (o, e) => portStates.Add(e.ConnectionState);
            });
            // These line handlers are attached only after Pair returns, which is fine because
            // nothing has been sent yet.
            server.LineReceived += (o, e) => serverLines.Add(e);
            client.LineReceived += (o, e) => clientLines.Add(e.Line);
            try
            {
                Assert.Equal(enumConnectionState.Connecting, portStates.Take());
                Assert.Equal(enumConnectionState.Connected, portStates.Take());
                // The port reports Connecting and then Connected, and the server also reports its
                // new client as Connected.
                Assert.Equal(enumConnectionState.Connected, clientStates.Take());

                client.SendEncapsulated("Bib 12 €");
                var line = serverLines.Take();
                Assert.Equal("Bib 12 €", line.Line);
                // The line carries the server-side client it came from, so the reply below can go
                // to that client alone.
                Assert.NotNull(line.TcpServerClient);

                line.TcpServerClient.SendEncapsulated("ack");
                // The reply goes only to that client, while SendEncapsulatedSynchronous goes to
                // every connected client. The ack is sent first on the same connection, so it is
                // expected first.
                server.SendEncapsulatedSynchronous("to all");
                Assert.Equal("ack", clientLines.Take());
                Assert.Equal("to all", clientLines.Take());
            }
            finally
            {
                client.Disconnect();
            }
            // Both the client port and the server's view of that client must report Disconnected.
            Assert.Equal(enumConnectionState.Disconnected, portStates.Take());
            Assert.Equal(enumConnectionState.Disconnected, clientStates.Take());
            // The server is stopped only after it has dropped its client entry.
            Net.WaitFor(() => server.Clients.Count == 0);
            server.Disconnect();
        }

        [Theory]
        [InlineData(StreamSerializationModes.Binary)]
        [InlineData(StreamSerializationModes.Json)]
        public void ServerAndClientExchangeObjects(StreamSerializationModes mode)
        {
            var serverObjects = new BlockingCollection<ObjectReceivedEventArgs>();
            var clientObjects = new BlockingCollection<object>();
            var (server, client) = Net.Pair(true, s => s.SerializationMode = mode);
            server.ObjectReceived += (o, e) => serverObjects.Add(e);
            client.ObjectReceived += (o, e) => clientObjects.Add(e.Object);
            try
            {
                client.Send(new Packet { Text = "request", Number = 1 });
                var received = serverObjects.Take();
                Assert.Equal("request", Assert.IsType<Packet>(received.Object).Text);

                // The reply goes through the TcpServerClient from the event, so it reaches only
                // the client that sent the request.
                received.TcpServerClient.Send(new Packet { Text = "answer", Number = 2 });
                Assert.Equal(2, Assert.IsType<Packet>(clientObjects.Take()).Number);
            }
            finally
            {
                client.Disconnect();
                server.Disconnect();
            }
        }

        [Fact]
        public void PortsLeftOnAutoMeetInBinary()
        {
            // No configure is passed, so both sides keep their default mode, which the server
            // resolves to Binary.
            var (server, client) = Net.Pair(true);
            var serverObjects = new BlockingCollection<object>();
            server.ObjectReceived += (o, e) => serverObjects.Add(e.Object);
            try
            {
                Assert.Equal(StreamSerializationModes.Binary, server.Settings.SerializationMode);
                client.Send(new Packet { Text = "auto" });
                Assert.Equal("auto", ((Packet)serverObjects.Take()).Text);
            }
            finally
            {
                client.Disconnect();
                server.Disconnect();
            }
        }

        [Theory]
        [InlineData(StreamSerializationModes.Binary)]
        [InlineData(StreamSerializationModes.Json)]
        public void MalformedMessageRaisesDeserializationExceptionAndTheConnectionGoesOn(StreamSerializationModes mode)
        {
            int port = Net.FreePort();
            var settings = CommunicationSettings.CreateTcpServer(port, true);
            settings.SerializationMode = mode;
            // A server alone is used, because the client side must write bytes that no processor
            // would produce.
            var server = new evdaro.Communication.Communication(new InlineInvoke(), settings);
            var errors = new BlockingCollection<DeserializationExceptionEventArgs>();
            var objects = new BlockingCollection<object>();
            server.DeserializationException += (o, e) => errors.Add(e);
            server.ObjectReceived += (o, e) => objects.Add(e.Object);
            server.Connect();
            Net.WaitFor(() => server.ConnectionState == enumConnectionState.Connected);
            try
            {
                // The JSON case is valid JSON that names a type which cannot be resolved, ended by
                // CRLF.
                byte[] bad = mode == StreamSerializationModes.Binary
                    ? new byte[] { 5, 0, 0, 0, 1, 2, 3, 4, 5 }
                    : Encoding.UTF8.GetBytes("{\"$type\":\"No.Such.Type, Nowhere\"}\r\n");
                byte[] good = mode == StreamSerializationModes.Binary
                    ? new BinaryStreamSerializationProcessor(settings).GetSerializedObject(new Packet { Text = "after" })
                    : new JsonStreamSerializationProcessor(settings).GetSerializedObject(new Packet { Text = "after" });
                using (var raw = new TcpClient())
                {
                    raw.Connect(IPAddress.Loopback, port);
                    raw.GetStream().Write(bad, 0, bad.Length);
                    var error = errors.Take();
                    // The error event carries the exception and the client connection it came
                    // from.
                    Assert.NotNull(error.Exception);
                    Assert.NotNull(error.TcpServerClient);
                    raw.GetStream().Write(good, 0, good.Length);
                    Assert.Equal("after", ((Packet)objects.Take()).Text);
                    // The same socket still delivers a good object afterwards, and the server
                    // still lists exactly one client, so the bad message did not drop the
                    // connection.
                    Assert.Single(server.Clients);
                }
            }
            finally
            {
                server.Disconnect();
            }
        }

        [Fact]
        public void UdpSenderDatagramReachesLocalReceiver()
        {
            using (var receiver = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                int port = ((IPEndPoint)receiver.Client.LocalEndPoint).Port;
                // With this timeout Receive throws rather than blocking forever if no datagram
                // arrives.
                receiver.Client.ReceiveTimeout = (int)Net.Timeout.TotalMilliseconds;
                var sender = new evdaro.Communication.Communication(new InlineInvoke(), CommunicationSettings.CreateUdpSender("127.0.0.1", port, true, false));
                sender.Connect();
                try
                {
                    // A UDP sender reports Communicating rather than Connected once it is ready.
                    Net.WaitFor(() => sender.ConnectionState == enumConnectionState.Communicating);
                    sender.SendEncapsulated("{\"Bib\":\"7\"}");
                    IPEndPoint from = null;
                    // The datagram holds the text followed by CRLF, the default line end.
                    Assert.Equal("{\"Bib\":\"7\"}\r\n", Encoding.UTF8.GetString(receiver.Receive(ref from)));
                }
                finally
                {
                    sender.Disconnect();
                }
            }
        }

        [Fact]
        public void MultipleCommunicationSendsToEveryPortAndReportsEachPortsState()
        {
            // Both ports are chosen before either server binds.
            int port1 = Net.FreePort(), port2 = Net.FreePort();
            var servers = new[] { port1, port2 }.Select(p => new evdaro.Communication.Communication(new InlineInvoke(), CommunicationSettings.CreateTcpServer(p, true))).ToList();
            var received = new BlockingCollection<(evdaro.Communication.Communication, object)>();
            foreach (var server in servers)
            {
                var s = server;
                // Each object is tagged with the server that received it, so the test can check
                // that both servers were reached.
                s.ObjectReceived += (o, e) => received.Add((s, e.Object));
                s.Connect();
            }
            Net.WaitFor(() => servers.All(s => s.ConnectionState == enumConnectionState.Connected));

            var settings = new[] { CommunicationSettings.CreateTcpClient("127.0.0.1", port1, true), CommunicationSettings.CreateTcpClient("127.0.0.1", port2, true) };
            var multiple = new MultipleCommunication<evdaro.Communication.Communication, CommunicationSettings>(new InlineInvoke(), settings);
            var connected = new BlockingCollection<object>();
            // The sender o is the individual port, so this collects one entry per port that
            // connects.
            multiple.PortConnectionStateChanged += (o, e) =>
            {
                if (e.ConnectionState == enumConnectionState.Connected)
                    connected.Add(o);
            };
            multiple.Connect();
            try
            {
                var ports = new[] { connected.Take(), connected.Take() };
                // Arrival order is not fixed, so both sides are sorted by hash code to compare
                // them as sets.
                Assert.Equal(multiple.Ports.Cast<object>().OrderBy(p => p.GetHashCode()), ports.OrderBy(p => p.GetHashCode()));

                // One Send on the group must reach every server exactly once.
                multiple.Send(new Packet { Text = "all" });
                var got = new[] { received.Take(), received.Take() };
                Assert.Equal(servers.OrderBy(s => s.GetHashCode()), got.Select(g => g.Item1).OrderBy(s => s.GetHashCode()));
                Assert.All(got, g => Assert.Equal("all", ((Packet)g.Item2).Text));
            }
            finally
            {
                multiple.Disconnect();
                servers.ForEach(s => s.Disconnect());
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ServerSetsKeepAliveOnAcceptedSocketsAsSet(bool keepAlive)
        {
            var (server, client) = Net.Pair(false, s => s.TcpServerSettings.KeepAlive = keepAlive);
            try
            {
                // The accepted socket is read from the private field clientSocket; renaming that
                // field breaks this test.
                var socket = (Socket)typeof(TcpServerClient).GetField("clientSocket", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(server.Clients.Single());
                // GetSocketOption returns an int, and any nonzero value means keep-alive is on.
                Assert.Equal(keepAlive, (int)socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive) != 0);
            }
            finally
            {
                client.Disconnect();
                server.Disconnect();
            }
        }

        [Fact]
        public void RefusedConnectionIsLoggedAndRetriedUntilTheServerListens()
        {
            int port = Net.FreePort();
            // Nothing listens on this port yet, so the first attempt is refused.
            var settings = CommunicationSettings.CreateTcpClient("127.0.0.1", port, false);
            settings.ReconnectIntervalMilliseconds = 100;
            var client = new evdaro.Communication.Communication(new InlineInvoke(), settings);
            var logs = new BlockingCollection<LogEventArgs>();
            client.Log += (o, e) => logs.Add(e);
            client.Connect();
            // The server is created now but only started after the refusal has been seen.
            var server = new evdaro.Communication.Communication(new InlineInvoke(), CommunicationSettings.CreateTcpServer(port, false));
            try
            {
                // The refusal is logged as a warning, and the client then sits in Disconnected
                // between retries.
                Assert.Equal(LogTypes.Warning, logs.Take().Type);
                Net.WaitFor(() => client.ConnectionState == enumConnectionState.Disconnected);

                server.Connect();
                // Once the server listens, the client connects on a later retry without being told
                // to.
                Net.WaitFor(() => client.ConnectionState == enumConnectionState.Connected);
            }
            finally
            {
                client.Disconnect();
                server.Disconnect();
            }
        }
    }
}
