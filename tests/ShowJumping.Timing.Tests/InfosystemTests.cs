/*
 * Builds classes in memory and checks the snapshots that ToInfosystem gives for a class and for a
 * rider. This covers rank order, the selected rider as staged, the riders still to come, and the
 * time column for tables A and C.
 */
using System.Linq;
using ShowJumping.Timing.Competition;
using Xunit;
using static ShowJumping.Timing.Tests.Model;

namespace ShowJumping.Timing.Tests
{
    public class InfosystemTests
    {
        [Fact]
        public void ClassAndCurrentRiderSnapshots()
        {
            var klasse = NewClass(ClassTypes.Standard, Tables.TableA);
            klasse.CompetitionNrString = "7";
            var round = klasse.Rounds[0];
            round.Settings.Tiebreaking = Tiebreakings.AgainstTheClock;
            var c = Enumerable.Range(1, 3).Select(bib => Enter(round, bib)).ToArray();
            klasse.Initialize();
            klasse.SelectedRound = round;
            // Bib 1 rides 61.5 s with 4 faults and bib 2 rides a clear 63 s, so bib 2 ranks first.
            Ride(c[0], 61.5, 4);
            Ride(c[1], 63);
            round.SelectedCompetitor = c[1];

            var info = klasse.ToInfosystem();
            Assert.Equal("7.1 Class", info.Name);
            Assert.Equal(new[] { "2", "1" }, info.RecentResultlist.Entries.Take(2).Select(e => e.Bib));
            var first = info.RecentResultlist.Entries[0];
            Assert.Equal("1.", first.Rank);
            Assert.Equal(c[1].RuntimeString, first.Time);                 // table A: the runtime, not a total
            Assert.Equal(3, info.RecentStartlist.Entries.Count);
            // Entry 1 is bib 2, the selected competitor, so only bib 3 remains to come.
            Assert.True(info.RecentStartlist.Entries[1].IsStaged);
            Assert.Equal(new[] { "3" }, info.RecentRidersToCome.Entries.Select(e => e.Bib));

            var rider = c[0].ToInfosystem();
            Assert.Equal("1", rider.Bib);
            Assert.Equal("4", rider.Faults);
            Assert.False(rider.IsRunningTimeTicking);

            // table C shows the released total in the time column
            var tableC = NewClass(ClassTypes.Standard, Tables.TableC);
            var t = Enter(tableC.Rounds[0], 9);
            tableC.Initialize();
            tableC.SelectedRound = tableC.Rounds[0];
            // The total is released before the ride, so the time column can show it.
            t.IsTableCTotalReleased = true;
            Ride(t, 61.5, 4);
            Assert.Equal(t.TotalString, tableC.ToInfosystem().RecentResultlist.Entries[0].Time);
            // The expected total is 65.5 s: the 61.5 s ride plus 4 seconds for its 4 faults.
            Assert.Equal(65.5m, tableC.Resultlist[0].RuntimeForExchange.TotalSeconds);
        }
    }
}
