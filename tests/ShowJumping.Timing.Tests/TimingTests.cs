using evdaro.Competition;
using ShowJumping.Timing.Competition;
using Xunit;
using static ShowJumping.Timing.Tests.Model;

namespace ShowJumping.Timing.Tests
{
    public class TimingTests
    {
        [Fact]
        public void ImpulsesGivePhaseAndRuntime()
        {
            var klasse = NewClass(ClassTypes.Standard, Tables.TableA);
            var comp = Enter(klasse.Rounds[0], 1);
            klasse.Initialize();
            // A new competitor with no impulses is before the countdown.
            Assert.Equal(Phases.BeforeCountdown, comp.CurrentPhase);

            comp.CountdownStart = S(50);
            Assert.Equal(Phases.Countdown, comp.CurrentPhase);
            comp.Start = S(90);
            Assert.Equal(Phases.Started, comp.CurrentPhase);
            var pause = new PauseResumeTime(comp) { Pause = S(120) };
            comp.PauseResume.Add(pause);
            Assert.Equal(Phases.Paused, comp.CurrentPhase);
            // Started at 90 and paused at 120: the running time holds at 30 while paused.
            Assert.Equal(S(30).Value, comp.CurrentRuntime.Value);
            pause.Resume = S(130);
            Assert.Equal(Phases.Started, comp.CurrentPhase);
            comp.Finish = S(160.25);
            Assert.Equal(Phases.Finished, comp.CurrentPhase);
            // 160.25 − 90 − the 10 s pause = 60.25.
            Assert.Equal(S(60.25).Value, comp.Runtime.Value);
            Assert.Equal(RoundCompetitorStatus.Classified, comp.Status);

            comp.TimeCorrection = S(2);
            // The correction is added to the measured runtime: 60.25 + 2.
            Assert.Equal(S(62.25).Value, comp.Runtime.Value);
            comp.ManualRuntime = S(70);
            // A manual runtime replaces the measured and corrected value.
            Assert.Equal(S(70).Value, comp.Runtime.Value);
        }
    }
}
