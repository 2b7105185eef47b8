using System;
using System.Collections.Concurrent;
using evdaro.Logging;
using Screens.Exchange.Packets;
using ScreensInternals;
using ScreensServer.Presentation;

namespace Screens.Tests
{
    /// <summary>
    /// The server's RenderManager without its window: what would go to the WPF thread runs at
    /// once, and the calls that reach it are recorded instead of rendered (WPF does not run under
    /// Mono).
    /// </summary>
    internal class RecordingRenderManager : RenderManager
    {
        public readonly ConcurrentQueue<object> Calls = new ConcurrentQueue<object>();
        public readonly ConcurrentQueue<LogEventArgs> Logs = new ConcurrentQueue<LogEventArgs>();

        public RecordingRenderManager(ServerSettings settings = null)
            : base(settings ?? new ServerSettings(), new Logging(null, null, "Screens", false))
        {
            Log.LogOccured += (s, e) => Logs.Enqueue(e);
        }

        public override void WindowInvoke(Action action) => action();

        public override void ShowLayout(string layoutName, bool shouldBeOnlyLayout) => Calls.Enqueue(("Show", layoutName, shouldBeOnlyLayout));

        public override void SetProperty(SetPropertyPacket packet) => Calls.Enqueue(packet);

        public override void CallMethod(CallMethodPacket packet) => Calls.Enqueue(packet);

        public override void SetDataContextProperty(SetDataContextPropertyPacket packet) => Calls.Enqueue(packet);

        public override void ChangeBrightness(double brightness) => Calls.Enqueue(("Brightness", brightness));

        public override PreviewPacket GetScreenshotPacket() => new PreviewPacket { Image = new byte[] { 137, 80, 78, 71 }, Width = 1920, Height = 1080 };
    }
}
