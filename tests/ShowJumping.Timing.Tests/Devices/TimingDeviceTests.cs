/*
 * Checks the timing device layer. The first two tests feed text lines straight to TimingEvents and
 * record each event as a short string. The third connects a real Timing port to a loopback
 * listener, closes the accepted socket, and expects the port to connect again and keep delivering
 * channel impulses.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using evdaro.Communication;
using evdaro.Communication.Timing;
using Xunit;

namespace ShowJumping.Timing.Tests.Devices
{
    /// <summary>The device layer: the line forms it reads, and a dropped device connection.</summary>
    public class TimingDeviceTests
    {
        /// <summary>
        /// Each raised event is formatted as one string in arrival order. Any line that Process
        /// rejects adds "unknown", so the caller compares a single list against both accepted and
        /// rejected lines.
        /// </summary>
        private static List<string> Read(params string[] lines)
        {
            var events = new List<string>();
            // No constructor argument is given, so this object only parses the lines handed to
            // Process.
            var timing = new TimingEvents(null);
            timing.Channel += (s, e) => events.Add(e.ChannelType + " " + e.Channel + " " + e.Time.ToTimeSpan() + " " + e.Bib);
            timing.Heartbeat += (s, e) => events.Add("Heartbeat " + e.Heartbeat.ToTimeSpan());
            timing.BibStaged += (s, bib, type) => events.Add(type + " " + bib);
            timing.SecondsOrPointsReceived += (s, e) => events.Add(e.Type + " " + e.Value);
            foreach (var line in lines)
                if (!timing.Process(line))
                    events.Add("unknown");
            return events;
        }

        [Fact]
        public void EachDeviceFormGivesItsEvent()
        {
            // For example, " 0012 C1  12:34:56.7890" is expected to give an impulse on C1 at
            // 12:34:56.789 for bib 12, and "SEC 0:02.5" is expected to give Seconds 2.5.
            Assert.Equal(new[]
            {
                "Impulse C1 12:34:56.7890000 12",            // Timy form
                "Impulse C0 08:00:01.5000000 7",             // Duatron / Sport Timing form
                "Clear C1 08:00:02 0",
                "Competition1Start S1 09:00:00 0",
                "Heartbeat 10:11:12.1000000",
                "Staged 15", "Unstaged 15",
                "Points 4.5", "Seconds 2.5",
            }, Read(" 0012 C1  12:34:56.7890", "C0,8:00:01.5,7", "C1X 8:00:02", "S1 9:00:00", "HB 10:11:12.1",
                    "N 15", "U 15", "PTS 4.5", "SEC 0:02.5"));
        }

        [Fact]
        public void OtherLinesGiveNoEvent()
        {
            // The expectations treat an unknown command, a time with trailing letters, a channel
            // with no time, an hour of 25, a non-numeric bib and an empty line as unreadable.
            Assert.Equal(new[] { "unknown", "unknown", "unknown", "unknown", "unknown", "unknown" },
                Read("DSET OK", "C1 12:34:56 XY", "C1", "HB 25:00:00", "N x", ""));
        }

        [Fact]
        public void ADroppedDeviceIsReconnected()
        {
            var listener = ProgramRun.Listen();
            var settings = new TimingSettings { Type = CommunicationTypes.TcpClient, ReconnectIntervalMilliseconds = 200 };
            settings.TcpClientSettings.Host = "127.0.0.1";
            settings.TcpClientSettings.Port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            // The port connects as a TCP client to the listener and retries every 200 ms after the
            // connection drops.
            var port = new evdaro.Communication.Timing.Timing(settings);
            // Blocking collections let the test wait up to 10 s for events raised on the port's
            // own threads.
            var channels = new BlockingCollection<string>();
            var states = new BlockingCollection<enumConnectionState>();
            port.TimingEvents.Channel += (s, e) => channels.Add(e.Channel);
            port.PortConnectionStateChanged += (s, e) => states.Add(e.ConnectionState);
            port.Connect();
            try
            {
                var first = ProgramRun.Accept(listener);
                // The line ends with a carriage return, which the port needs before it handles the
                // line.
                first.Send(Encoding.ASCII.GetBytes("C1 10:00:00\r"));
                Assert.True(channels.TryTake(out var channel, 10000));
                Assert.Equal("C1", channel);
                // Closing the accepted socket drops the device connection, and Accept below waits
                // for the port's retry.
                first.Close();

                var second = ProgramRun.Accept(listener);             // the port opens again
                second.Send(Encoding.ASCII.GetBytes("C2 10:00:01\r"));
                Assert.True(channels.TryTake(out channel, 10000));
                Assert.Equal("C2", channel);
                // A Disconnected state must have been reported between the two connections.
                Assert.Contains(enumConnectionState.Disconnected, states);
            }
            finally
            {
                // The finally block stops the port and the listener even when an assertion fails,
                // so no retry loop outlives the test.
                port.Disconnect();
                listener.Stop();
            }
        }
    }
}
