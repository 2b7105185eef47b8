using System.Collections.Generic;
using System.Linq;
using Screens.Exchange.Packets;
using Xunit;

namespace Screens.Tests
{
    /// <summary>
    /// A sequence (SequenceDispatcher, as SequencePacket starts it) loads and shows its layouts
    /// in turn, each for the seconds it names, and starts again from the first.
    /// </summary>
    public class SequenceTests
    {
        private readonly RecordingRenderManager manager = LayoutsOnMono.Create();

        [Fact]
        public void ASequenceShowsItsLayoutsInTurnBySecondsElapsed()
        {
            var layouts = new List<SequenceLayout>
            {
                new SequenceLayout { Filename = "Start.xaml", LayoutName = "Start", SecondsElapsed = 1 },
                new SequenceLayout { Filename = "Result.xaml", LayoutName = "Result", SecondsElapsed = 0 },
            };
            try
            {
                manager.SequenceDispatcher.RunSequence("Loop", layouts);
                Assert.True(Net.WaitUntil(() => manager.Loaded.Count >= 3, 5000));
            }
            finally
            {
                manager.SequenceDispatcher.RunSequence("None", new List<SequenceLayout>());
            }

            var loaded = manager.Loaded.Take(3).ToArray();
            Assert.Equal(new[] { "Start", "Result", "Start" }, loaded.Select(l => l.Layout));
            Assert.InRange((loaded[1].At - loaded[0].At).TotalSeconds, 1, 2.5);
            Assert.InRange((loaded[2].At - loaded[1].At).TotalSeconds, 0, 0.9);
            // Each is shown as the only layout.
            Assert.Equal(new object[] { ("UnloadAll", "Start.xaml"), ("UnloadAll", "Result.xaml") }, manager.Calls.Where(c => c.ToString().StartsWith("(UnloadAll")).Take(2));
        }
    }
}
