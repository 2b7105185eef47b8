using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using evdaro.Tests.Entity;
using evdaro.Logging;
using Screens.Exchange.Packets;
using ScreensInternals;
using ScreensServer.Presentation;

namespace Screens.Tests
{
    /// <summary>
    /// The server's RenderManager without its window: what would go to the WPF thread runs at
    /// once, and the calls that reach it are recorded instead of rendered (WPF does not run under
    /// Mono). Loaded layouts are RenderLayouts made without their constructor (no render window),
    /// so that ShowLayout runs as written on the WPF names WpfNamesOnMono stands in for; the class
    /// names RenderLayout, so it loads only after that: make it with LayoutsOnMono.Create.
    /// </summary>
    internal class RecordingRenderManager : RenderManager
    {
        public readonly ConcurrentQueue<object> Calls = new ConcurrentQueue<object>();
        public readonly ConcurrentQueue<LogEventArgs> Logs = new ConcurrentQueue<LogEventArgs>();
        public readonly ConcurrentQueue<(string Layout, TimeSpan At)> Loaded = new ConcurrentQueue<(string, TimeSpan)>();
        private readonly Stopwatch watch = Stopwatch.StartNew();

        public RecordingRenderManager(ServerSettings settings = null)
            : base(settings ?? new ServerSettings(), new Logging(null, null, "Screens", false))
        {
            Log.LogOccured += (s, e) => Logs.Enqueue(e);
        }

        public override RenderLayout LoadLayout(string filename, string layoutName, bool isBackgroundLayout)
        {
            Calls.Enqueue(("Load", filename, layoutName, isBackgroundLayout));
            Loaded.Enqueue((layoutName, watch.Elapsed));
            var layout = (RenderLayout)FormatterServices.GetUninitializedObject(typeof(RenderLayout));
            typeof(RenderLayout).GetProperty("_renderManager", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(layout, this);
            layout.XamlFilename = filename;
            return layout;
        }

        public override RenderLayout GetLayoutByName(string layoutName)
        {
            Calls.Enqueue(("Get", layoutName));
            return null;
        }

        public override void UnloadAllLayouts(RenderLayout except) => Calls.Enqueue(("UnloadAll", except?.XamlFilename));

        public override void WindowInvoke(Action action) => action();

        public override void ShowLayout(string layoutName, bool shouldBeOnlyLayout) => Calls.Enqueue(("Show", layoutName, shouldBeOnlyLayout));

        public override void SetProperty(SetPropertyPacket packet) => Calls.Enqueue(packet);

        public override void CallMethod(CallMethodPacket packet) => Calls.Enqueue(packet);

        public override void SetDataContextProperty(SetDataContextPropertyPacket packet) => Calls.Enqueue(packet);

        public override void ChangeBrightness(double brightness) => Calls.Enqueue(("Brightness", brightness));

        public override PreviewPacket GetScreenshotPacket() => new PreviewPacket { Image = new byte[] { 137, 80, 78, 71 }, Width = 1920, Height = 1080 };
    }

    internal static class LayoutsOnMono
    {
        /// <summary>A manager with its sequence dispatcher, as the server's App makes them.</summary>
        public static RecordingRenderManager Create(ServerSettings settings = null)
        {
            WpfNamesOnMono.Register(typeof(RenderManager).Assembly);
            return New(settings);
        }

        // A type named in a method body loads when the body compiles: after Register.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static RecordingRenderManager New(ServerSettings settings)
        {
            var manager = new RecordingRenderManager(settings);
            manager.SequenceDispatcher = new SequenceDispatcher(manager);
            return manager;
        }
    }
}
