using System;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using evdaro.Communication;
using evdaro.Logging;
using Screens.Exchange.Packets;
using ScreensInternals;
using ScreensServer.Communication;
using Xunit;

namespace Screens.Tests
{
    /// <summary>
    /// A text client on 127.0.0.1 sends lines of TextPackets to the server's
    /// TextClientsCommunication, which turns each into the RenderManager call it names.
    /// </summary>
    public class TextProtocolTests : IDisposable
    {
        private readonly RecordingRenderManager renderManager = LayoutsOnMono.Create();
        private readonly TextClientsCommunication server;
        private readonly TcpClient client;

        public TextProtocolTests()
        {
            var settings = new ServerSettings();
            settings.TextClientsPort.TcpServerSettings.LocalPort = Net.FreePort();
            server = new TextClientsCommunication(renderManager, null, settings.TextClientsPort);
            server.Connect();
            // The client connects in its constructor, so it waits until the server reports
            // Connected.
            Assert.True(Net.WaitUntil(() => server.ConnectionState == enumConnectionState.Connected));
            client = new TcpClient("127.0.0.1", settings.TextClientsPort.TcpServerSettings.LocalPort);
        }

        public void Dispose()
        {
            client.Close();
            server.Disconnect();
        }

        private void SendLine(params string[] packets)
        {
            var bytes = Encoding.UTF8.GetBytes(string.Join("\u0004", packets) + "\r\n");
            client.GetStream().Write(bytes, 0, bytes.Length);
        }

        private static string Line(params string[] fields) => string.Join(TextPackets.Item, fields);

        [Fact]
        public void LinesBecomeTheRenderManagerCallsTheyName()
        {
            // Command names match in any case: "setproperty" gives a SetPropertyPacket just as
            // "SetProperty" does, and Show shows the layout as the only one.
            SendLine(Line("Show", "Main"), Line("setproperty", "Main", "wName.Text", "Anna", "System.String"));
            // The element is split from the property at the last dot: "*wRank.FontSize" keeps the
            // star in the element, "Main.wTime.Text" gives element "Main.wTime", and an empty type
            // name gives a String value.
            SendLine(Line("SetProperty", "Main", "*wRank.FontSize", "36.5", "Double"));
            SendLine(Line("SetProperty", "Main", "Main.wTime.Text", "61.20", ""));
            SendLine(Line("CallMethod", "Main", "wClock.Start", "System.Int32", "5", "10"));
            // A method name with no dot gives an empty element name, as in "Main//Reset(now)".
            SendLine(Line("CallMethod", "Main", "Reset", "String", "now"));

            // Six calls: one Show, three SetProperty and two CallMethod.
            Assert.True(Net.WaitUntil(() => renderManager.Calls.Count == 6));
            Assert.Equal(("Show", "Main", true), renderManager.Calls.First());
            Assert.Equal(
                new[] { "Main/wName/Text=Anna:String", "Main/*wRank/FontSize=36.5:Double", "Main/Main.wTime/Text=61.20:String" },
                renderManager.Calls.OfType<SetPropertyPacket>().Select(p => $"{p.LayoutName}/{p.ElementName}/{p.PropertyName}={p.Value}:{p.Value.GetType().Name}"));
            Assert.Equal(
                new[] { "Main/wClock/Start(5,10)", "Main//Reset(now)" },
                renderManager.Calls.OfType<CallMethodPacket>().Select(p => $"{p.LayoutName}/{p.ElementName}/{p.MethodName}({string.Join(",", p.Values)})"));
            // The type field "System.Int32" turns "5" and "10" into int values, not strings.
            Assert.All(renderManager.Calls.OfType<CallMethodPacket>().First().Values, v => Assert.IsType<int>(v));
        }

        [Fact]
        public void AValueThatDoesNotConvertIsLoggedAndTheNextLineIsAnswered()
        {
            // "big" does not convert to Double and "x" does not convert to Int32, so each is
            // logged and neither reaches the render manager, yet the following line is still
            // handled.
            SendLine(Line("SetProperty", "layout", "element.FontSize", "big", "System.Double"), Line("CallMethod", "layout", "wClock.Start", "Int32", "x"));
            SendLine(Line("SetProperty", "layout", "element.FontSize", "36", "System.Double"));

            Assert.True(Net.WaitUntil(() => renderManager.Calls.Count == 1));
            Assert.Equal(36.0, renderManager.Calls.OfType<SetPropertyPacket>().Single().Value);
            Assert.Equal(2, renderManager.Logs.Count(l => l.Type == LogTypes.Warning));
        }

        [Fact]
        public void LayoutLinesLoadShowAndUnload()
        {
            // PlayLayout only loads, and PlayLayoutInstantly loads and then shows the layout as
            // the only one.
            SendLine(Line("PlayLayout", "Start.xaml", "Start"), Line("PlayLayoutInstantly", "Results\\List.xaml", "List"));
            SendLine(Line("UnloadLayout", "Start"), Line("UnloadLayout", ""), Line("unloadall"));

            // The wait accepts six or more calls, and the exact comparison below rejects any extra
            // call.
            Assert.True(Net.WaitUntil(() => renderManager.Calls.Count >= 6));
            Assert.Equal(
                new object[]
                {
                    ("Load", "Start.xaml", "Start", false),
                    ("Load", "Results\\List.xaml", "List", false), ("Show", "List", true),
                    ("Get", "Start"), ("UnloadAll", (string)null),
                    ("UnloadAll", (string)null),
                },
                renderManager.Calls);
            // The recording GetLayoutByName returns null, so unloading "Start" by name ends in a
            // "layout not found" warning.
            Assert.Contains(renderManager.Logs, l => l.Type == LogTypes.Warning && l.Text.Contains("\"Start\", layout not found"));
        }

        [Fact]
        public void PacketsWithTooFewFieldsAreLoggedAndNotCalled()
        {
            // Each packet lacks a field or names no known command. The test waits for three
            // warnings, all starting "Can't call", and expects no recorded call.
            SendLine(Line("Show"), Line("SetProperty", "Main", "wName.Text", "Anna"), Line("CallMethod", "Main", "wClock.Start", "Int32"), Line("Unknown", "Main"));

            Assert.True(Net.WaitUntil(() => renderManager.Logs.Count(l => l.Type == LogTypes.Warning) == 3));
            Assert.Empty(renderManager.Calls);
            Assert.All(renderManager.Logs.Where(l => l.Type == LogTypes.Warning), l => Assert.StartsWith("Can't call", l.Text));
        }
    }
}
