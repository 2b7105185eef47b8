using evdaro.Competition;
using ShowJumping.Timing.Competition;
using Xunit;
using static ShowJumping.Timing.Tests.Model;

namespace ShowJumping.Timing.Tests
{
    public class ScoringTests
    {
        [Fact]
        public void FaultsTimeFaultsJokerObstaclesAndTables()
        {
            var klasse = NewClass(ClassTypes.Standard, Tables.TableA);
            var round = klasse.Rounds[0];
            round.Settings.TimeAllowed = S(60);
            var a = Enter(round, 1);
            klasse.Initialize();
            Ride(a, 62.3, 4);
            Assert.Equal(3m, a.TimeExceedingFaults);          // a fault for each second begun
            // 4 obstacle faults plus 3 time faults.
            Assert.Equal(7m, a.TotalPointsOrFaults);
            a.Joker = 2;
            // The joker is subtracted from the total only: 7 − 2 = 5, while TotalPointsOrFaults
            // stays 7.
            Assert.Equal(5m, a.TotalScore);

            // ideal time: the difference either way counts
            round.Settings.IdealTime = S(50);
            round.Settings.ApplyPenaltiesForDifferenceToIdealtime = true;
            a.Joker = 0;
            // This finish gives a runtime of 47.5 s, 2.5 under the ideal time of 50 and inside the
            // 60 s allowed.
            a.Finish = S(100 + 47.5);
            Assert.Equal(S(2.5).Value, a.DifferenceToIdealTime.Value);
            // 2.5 seconds off the ideal time, each second begun counting, gives 3 on top of the 4
            // faults.
            Assert.Equal(4m + 3m, a.TotalPointsOrFaults);

            // table C: faults become seconds on the runtime
            var tableC = NewClass(ClassTypes.Standard, Tables.TableC);
            var c = Enter(tableC.Rounds[0], 2);
            tableC.Initialize();
            Ride(c, 61.5, 4);
            // 61.5 s plus 4 faults counted as 4 seconds.
            Assert.Equal(65.5m, c.TotalScore);

            // points (table II): obstacle values for valid jumps, joker, minus faults
            var points = NewClass(ClassTypes.Standard, Tables.Points);
            points.Rounds[0].Settings.Obstacles.Add(new RoundObstacle { ObstacleNr = 1, DefaultValue = 10 });
            points.Rounds[0].Settings.Obstacles.Add(new RoundObstacle { ObstacleNr = 2, DefaultValue = 20 });
            var p = Enter(points.Rounds[0], 3);
            points.Initialize();
            p.Obstacles[0].ValidJumps = 1;
            p.Obstacles[1].ValidJumps = 2;
            p.Obstacles[1].InvalidJumps = 1;
            p.Joker = 5;
            Ride(p, 55, 4);
            // 1 × 10 + 2 × 20 = 50. The invalid jump adds nothing.
            Assert.Equal(50m, p.ObstacleScore);
            // 50 + joker 5 − 4 faults = 51.
            Assert.Equal(51m, p.TotalScore);
        }
    }
}
