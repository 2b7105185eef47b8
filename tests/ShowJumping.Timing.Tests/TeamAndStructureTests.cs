using System.Collections.Generic;
using System.Linq;
using ShowJumping.Timing.Competition;
using Xunit;
using static ShowJumping.Timing.Tests.Model;

namespace ShowJumping.Timing.Tests
{
    public class TeamAndStructureTests
    {
        [Fact]
        public void TeamSumsTheBestMembersAndBreaksTiesOnTheirTime()
        {
            var klasse = NewClass(ClassTypes.Team, Tables.TableA, Tables.TableA);
            var round = klasse.Rounds[0];
            round.Settings.TeamMembersCount = 3;
            round.Settings.Tiebreaking = Tiebreakings.AgainstTheClock;
            // Bibs 1 to 4 are team A and bibs 5 to 8 are team B.
            var c = Enumerable.Range(1, 8).Select(bib => Enter(round, bib, bib <= 4 ? "A" : "B")).ToArray();
            klasse.Initialize();
            klasse.SelectedRound = round;
            double[] times = { 60, 61, 62, 63, 64, 65, 66, 67 };
            decimal[] faults = { 0, 4, 8, 0, 0, 0, 4, 4 };
            for (int i = 0; i < 8; i++) Ride(c[i], times[i], faults[i]);

            var teams = klasse.TeamResultlist;
            Assert.Equal(new[] { "A", "B" }, teams.Select(t => t.Team));
            Assert.Equal(new[] { 1, 2 }, teams.Select(t => t.Rank.Value));
            // Team B's best three (0 + 0 + 4) also make 4. The tie is broken by the counting
            // members' time: A 60 + 61 + 63 = 184, B 64 + 65 + 66 = 195.
            Assert.Equal(4m, teams[0].TotalPointsOrFaults);                 // 0 + 0 + 4, the 8 is dropped
            Assert.Equal(S(184).Value, teams[0].Runtime.Value);
            // Bib 3's 8 faults are the dropped result, so that member does not count.
            Assert.False(c[2].CountInTeam);
            Assert.Equal(2, round.ToInfosystemTeamResultlist().Entries.Count);

            // second round: the worse team first, its members in their order, one of each team in turn
            klasse.Rounds[1].Settings.AdvancementFromPreviousRound = Advancements.All;
            klasse.Rounds[1].Settings.StartingOrder = StartingOrders.Result;
            var startlist = klasse.Rounds[1].GetCandidatesForStartlist(round.Resultlist);
            Assert.Equal(new[] { 5, 1, 6, 2, 7, 3, 8, 4 }, startlist.Select(s => s.Bib));
        }

        [Fact]
        public void TopTeamsQualifyByRankingAndNoQualifiedTeamGivesAnEmptyStartlist()
        {
            var klasse = NewClass(ClassTypes.Team, Tables.TableA, Tables.TableA);
            var round = klasse.Rounds[0];
            round.Settings.TeamMembersCount = 2;
            // Bibs 1 and 2 are team B and bibs 3 and 4 are team A, so the better team started
            // second.
            var c = Enumerable.Range(1, 4).Select(bib => Enter(round, bib, bib <= 2 ? "B" : "A")).ToArray();
            klasse.Initialize();
            klasse.SelectedRound = round;
            decimal[] faults = { 4, 4, 0, 0 };
            // Team B totals 4 + 4 = 8 and team A totals 0 + 0 = 0.
            for (int i = 0; i < 4; i++) Ride(c[i], 60 + i, faults[i]);

            // the best team qualifies, though it started after the other one
            var next = klasse.Rounds[1].Settings;
            next.AdvancementFromPreviousRound = Advancements.TopX;
            next.StartingOrder = StartingOrders.Same;
            next.AdvancementCount = 1;
            // Whole teams qualify: both members of A, in their start order.
            Assert.Equal(new[] { 3, 4 }, klasse.Rounds[1].GetCandidatesForStartlist(round.Resultlist).Select(s => s.Bib));

            next.AdvancementCount = 0;
            // A count of 0 gives an empty start list, not an error.
            Assert.Empty(klasse.Rounds[1].GetCandidatesForStartlist(round.Resultlist));
        }

        [Fact]
        public void JumpOffAndStructureCopy()
        {
            var klasse = NewClass(ClassTypes.Standard, Tables.TableC);
            klasse.CompetitionNrString = "12";
            klasse.Rounds[0].Settings.TimeAllowed = S(70);
            var jumpOff = klasse.CreateJumpOff("Jump-off");
            Assert.True(jumpOff.Settings.IsJumpOff);
            // The jump-off takes over the table of the round before it.
            Assert.Equal(Tables.TableC, jumpOff.Settings.Table);
            Assert.Equal(Tiebreakings.AgainstTheClock, jumpOff.Settings.Tiebreaking);
            Assert.Equal(StartingOrders.Same, jumpOff.Settings.StartingOrder);
            Assert.Equal(2, jumpOff.Position);

            // a result copied into a jump-off with fewer obstacles keeps the obstacles it has room for
            klasse.Rounds[0].Settings.Obstacles = new List<RoundObstacle> { new RoundObstacle { ObstacleNr = 1 }, new RoundObstacle { ObstacleNr = 2 } };
            jumpOff.Settings.Obstacles = new List<RoundObstacle> { new RoundObstacle { ObstacleNr = 1 } };
            var rider = Enter(klasse.Rounds[0], 7);
            // The class is never initialized in this test, so the rider's obstacles are set up
            // directly before jumps are marked.
            rider.InitializeObstacles();
            rider.Obstacles.ForEach(o => o.ValidJumps = 1);
            Ride(rider, 60, 4);
            var target = Enter(jumpOff, 7);
            rider.CopyResultsTo(target);
            // Faults are copied whole, but only obstacle 1 fits the one-obstacle jump-off.
            Assert.Equal((4m, 1), (target.PointsOrFaults, target.Obstacles.Single().ValidJumps));

            var copy = klasse.CreateStructureCopy();
            Assert.Equal("12", copy.CompetitionNrString);
            Assert.Equal(new[] { false, true }, copy.Rounds.Select(r => r.Settings.IsJumpOff));
            // The copy gets its own settings objects; editing one class must not change the other.
            Assert.NotSame(klasse.Rounds[0].Settings, copy.Rounds[0].Settings);
            Assert.Equal(S(70).Value, copy.Rounds[0].Settings.TimeAllowed.Value);
            // The copied rounds point back to the copy, not to the source class.
            Assert.Same(copy, copy.Rounds[1].Class);
        }
    }
}
