/*
 * Holds shared helpers for the communication tests. InlineInvoke is the synchronizing target,
 * Packet is the payload, and Net supplies free ports, timed takes, polling waits and connected
 * server-client pairs. Every wait is bounded by Timeout, so an exchange that breaks fails the test
 * rather than hanging it.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using evdaro.Communication;
using Xunit;

namespace evdaro.Tests.Communication
{
    /// <summary>Runs every call at once on the calling thread.</summary>
    internal class InlineInvoke : ISynchronizeInvoke
    {
        public bool InvokeRequired => false;
        public IAsyncResult BeginInvoke(Delegate method, object[] args) => throw new NotSupportedException();
        public object EndInvoke(IAsyncResult result) => throw new NotSupportedException();
        /// <summary>
        /// The delegate runs at once on the thread that raised the event. BeginInvoke is
        /// unsupported, so any code that needs asynchronous marshalling throws.
        /// </summary>
        public object Invoke(Delegate method, object[] args) => method.DynamicInvoke(args);
    }

    [Serializable]
    public class Packet
    {
        public string Text { get; set; }
        public int Number { get; set; }
    }

    internal static class Net
    {
        public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static T Take<T>(this BlockingCollection<T> items)
        {
            // TryTake waits up to 10 seconds; if nothing arrives the assertion fails with its
            // message.
            Assert.True(items.TryTake(out T item, Timeout), "nothing arrived in time");
            return item;
        }

        public static void WaitFor(Func<bool> condition)
        {
            // The condition is polled every 10 ms until it holds or the deadline passes.
            var end = DateTime.UtcNow + Timeout;
            while (!condition())
            {
                Assert.True(DateTime.UtcNow < end, "condition not met in time");
                Thread.Sleep(10);
            }
        }

        /// <summary>A server and a client on 127.0.0.1 with the same mode and framing, both open.</summary>
        public static (evdaro.Communication.Communication server, evdaro.Communication.Communication client) Pair(bool serialize, Action<CommunicationSettings> configure = null, Action<evdaro.Communication.Communication, evdaro.Communication.Communication> subscribe = null)
        {
            int port = FreePort();
            var serverSettings = CommunicationSettings.CreateTcpServer(port, serialize);
            var clientSettings = CommunicationSettings.CreateTcpClient("127.0.0.1", port, serialize);
            // A short retry interval keeps any reconnect attempt well inside Timeout.
            clientSettings.ReconnectIntervalMilliseconds = 100;
            configure?.Invoke(serverSettings);
            // Both sides get the same changes, so their mode and framing match.
            configure?.Invoke(clientSettings);
            var server = new evdaro.Communication.Communication(new InlineInvoke(), serverSettings);
            var client = new evdaro.Communication.Communication(new InlineInvoke(), clientSettings);
            // Handlers are attached before Connect, so the first state events reach them.
            subscribe?.Invoke(server, client);
            server.Connect();
            // The server must listen before the client connects, or the first attempt is refused.
            WaitFor(() => server.ConnectionState == enumConnectionState.Connected);
            client.Connect();
            // Both sides must be ready: the client reports Connected and the server has registered
            // exactly one client.
            WaitFor(() => client.ConnectionState == enumConnectionState.Connected && server.Clients.Count == 1);
            return (server, client);
        }
    }
}
