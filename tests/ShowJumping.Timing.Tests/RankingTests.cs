using System.Linq;
using evdaro.Competition;
using ShowJumping.Timing.Competition;
using Xunit;
using static ShowJumping.Timing.Tests.Model;

namespace ShowJumping.Timing.Tests
{
    public class RankingTests
    {
        static Class Round(Tables table, Tiebreakings tiebreak, out RoundCompetitor[] c, int count = 6)
        {
            var klasse = NewClass(ClassTypes.Standard, table);
            klasse.Rounds[0].Settings.Tiebreaking = tiebreak;
            c = Enumerable.Range(1, count).Select(bib => Enter(klasse.Rounds[0], bib)).ToArray();
            klasse.Initialize();
            return klasse;
        }

        /// <summary>
        /// Each entry is "bib:rank"; "-" means unranked (rank int.MaxValue) and "=" marks a shared
        /// rank.
        /// </summary>
        static string Order(Round round) => string.Join(",", round.Resultlist.Select(r => r.Bib + ":" + (r.Rank.Value == int.MaxValue ? "-" : r.Rank.Value.ToString()) + (r.Rank.Equal ? "=" : "")));

        [Fact]
        public void TableAAgainstTheClockWithTiesEliminatedRetiredAndRidersToCome()
        {
            var klasse = Round(Tables.TableA, Tiebreakings.AgainstTheClock, out var c, 7);
            Ride(c[0], 65);
            Ride(c[1], 62);
            Ride(c[2], 60, 4);
            c[3].Status = RoundCompetitorStatus.Retired;
            Ride(c[4], 62);
            c[5].Status = RoundCompetitorStatus.Eliminated;
            // bib 7 has not started: not in the result list
            Assert.Equal("2:1=,5:1=,1:3,3:4,6:-,4:-", Order(klasse.Rounds[0]));
        }

        [Fact]
        public void TiebreakNoneAndByIdealTime()
        {
            var none = Round(Tables.TableA, Tiebreakings.None, out var a, 3);
            Ride(a[0], 70);
            Ride(a[1], 60);
            Ride(a[2], 50, 4);
            // Without a tiebreak, all clear rounds share first whatever their time; the faulted
            // bib 3 is third.
            Assert.Equal("1:1=,2:1=,3:3", Order(none.Rounds[0]));

            var ideal = Round(Tables.TableA, Tiebreakings.DifferenceToIdealtime, out var b, 3);
            ideal.Rounds[0].Settings.IdealTime = S(60);
            Ride(b[0], 63);
            Ride(b[1], 58);
            Ride(b[2], 60, 4);
            // Distances to 60 s are 3 and 2, so bib 2 wins. Bib 3 hits 60 exactly but its 4 faults
            // put it last.
            Assert.Equal("2:1,1:2,3:3", Order(ideal.Rounds[0]));
        }

        [Fact]
        public void TableCLowestTotalTimeAndPointsHighestScore()
        {
            var tableC = Round(Tables.TableC, Tiebreakings.AgainstTheClock, out var c, 3);
            foreach (var comp in c) comp.IsTableCTotalReleased = true;   // the total shows once released
            Ride(c[0], 61.5, 4);
            Ride(c[1], 64);
            Ride(c[2], 70);
            // Totals are 65.5 (61.5 + 4), 64 and 70, so bib 2 wins with the lowest total, not the
            // fastest runtime.
            Assert.Equal("2:1,1:2,3:3", Order(tableC.Rounds[0]));

            var points = Round(Tables.Points, Tiebreakings.AgainstTheClock, out var p, 3);
            p[0].JudgeScore = 30; Ride(p[0], 50);
            p[1].JudgeScore = 45; Ride(p[1], 55);
            p[2].JudgeScore = 45; Ride(p[2], 52);
            // Highest score wins. The two scores of 45 are split by time: 52 s beats 55 s.
            Assert.Equal("3:1,2:2,1:3", Order(points.Rounds[0]));
        }

        [Fact]
        public void AutomaticTimeAllowedFromBestTime()
        {
            var klasse = Round(Tables.TableA, Tiebreakings.AgainstTheClock, out var c, 2);
            var settings = klasse.Tournament.Settings;
            settings.AutomaticTimeAllowedBasedOnBestTime = true;
            settings.AutomaticTimeAllowedPercentage = 20;
            settings.AutomaticTimeAllowedPrecision = Precision.p1_1;
            settings.AutomaticTimeAllowedRounding = RoundingMode.RoundUp;
            Ride(c[0], 61.3);
            Ride(c[1], 75);
            Assert.Equal(S(74).Value, klasse.Rounds[0].Settings.TimeAllowed.Value);   // 61.3 * 1.2 = 73.56, up to 74
            // 75 s exceeds the computed 74 s by less than one second, which gives 1 fault.
            Assert.Equal(1m, c[1].TimeExceedingFaults);
        }
    }
}
