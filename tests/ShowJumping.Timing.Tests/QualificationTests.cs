using System.Linq;
using ShowJumping.Timing.Competition;
using Xunit;
using static ShowJumping.Timing.Tests.Model;

namespace ShowJumping.Timing.Tests
{
    public class QualificationTests
    {
        static string Bibs(System.Collections.Generic.IEnumerable<RoundCompetitor> list) => string.Join(",", list.Select(c => c.Bib));

        /// <summary>
        /// First round results: 1 clear in 65, 2 with 4 faults in 60, 3 clear in 70, 4 clear in 62,
        /// 5 eliminated. Two places advance where a count applies.
        /// </summary>
        static Class FirstRoundRidden(out RoundCompetitor[] c, Advancements advancement, StartingOrders order, bool jumpOff)
        {
            var klasse = NewClass(ClassTypes.Standard, Tables.TableA, Tables.TableA);
            klasse.Rounds[0].Settings.Tiebreaking = Tiebreakings.AgainstTheClock;
            var next = klasse.Rounds[1].Settings;
            next.IsJumpOff = jumpOff;
            next.AdvancementFromPreviousRound = advancement;
            next.AdvancementCount = 2;
            next.StartingOrder = order;
            c = Enumerable.Range(1, 5).Select(bib => Enter(klasse.Rounds[0], bib)).ToArray();
            klasse.Initialize();
            Ride(c[0], 65);
            Ride(c[1], 60, 4);
            Ride(c[2], 70);
            Ride(c[3], 62);
            c[4].Status = RoundCompetitorStatus.Eliminated;
            return klasse;
        }

        [Fact]
        public void JumpOffTakesTheClearRoundsAndRanksThemFirst()
        {
            var klasse = FirstRoundRidden(out var c, Advancements.SamePenaltiesAsLeader, StartingOrders.Same, true);
            var first = klasse.Rounds[0];
            // The leader has 0 faults, so every clear round qualifies (1, 3, 4), listed in start
            // order because the order is Same.
            Assert.Equal("1,3,4", Bibs(klasse.Rounds[1].GetCandidatesForStartlist(first.Resultlist)));
            Assert.True(c[0].IsQualifiedForNextRoundAndNextRoundIsJumpOff);
            // With a jump-off to follow, the clear rounds share first place and time is not used.
            // Bib 2's 4 faults give rank 4, not 2.
            Assert.Equal(new[] { 1, 1, 1, 4 }, first.Resultlist.Take(4).Select(r => r.Rank.Value));

            // first place only: against the clock that is the fastest; without a tiebreak all clear rounds
            klasse.Rounds[1].Settings.AdvancementFromPreviousRound = Advancements.TiedForFirstPlace;
            // Update(true) recomputes the result list; without it the changed advancement would
            // see the old ranks.
            first.Update(true);
            // Against the clock, only the fastest clear round is first: bib 4 in 62.
            Assert.Equal("4", Bibs(klasse.Rounds[1].GetCandidatesForStartlist(first.Resultlist)));
            first.Settings.Tiebreaking = Tiebreakings.None;
            first.Update(true);
            Assert.Equal("1,3,4", Bibs(klasse.Rounds[1].GetCandidatesForStartlist(first.Resultlist)));
        }

        [Theory]
        [InlineData(Advancements.TopX, StartingOrders.Result, "1,4")]          // best of the two starts last
        [InlineData(Advancements.TopX, StartingOrders.InverseResult, "4,1")]
        [InlineData(Advancements.TopX, StartingOrders.Same, "1,4")]
        [InlineData(Advancements.AllValidFinishers, StartingOrders.Same, "1,2,3,4")]
        [InlineData(Advancements.All, StartingOrders.InverseResult, "4,1,3,2,5")]
        public void NextRoundCandidates(Advancements advancement, StartingOrders order, string bibs)
        {
            var klasse = FirstRoundRidden(out _, advancement, order, false);
            Assert.Equal(bibs, Bibs(klasse.Rounds[1].GetCandidatesForStartlist(klasse.Rounds[0].Resultlist)));
        }

        [Fact]
        public void GroupWinnersAndTheBestLuckyLoser()
        {
            var klasse = NewClass(ClassTypes.CompetitionInGroups, Tables.TableA, Tables.TableA);
            klasse.Rounds[0].Settings.Tiebreaking = Tiebreakings.AgainstTheClock;
            // Besides each group winner, one more rider qualifies as the best non-winner across
            // groups.
            klasse.Rounds[1].Settings.AdvancementLuckyLosersCount = 1;
            var c = Enumerable.Range(1, 6).Select(bib => Enter(klasse.Rounds[0], bib)).ToArray();
            // Bibs 1 to 3 form group 1 and bibs 4 to 6 form group 2.
            for (int i = 0; i < 6; i++) c[i].Group = i < 3 ? 1 : 2;
            klasse.Initialize();
            double[] times = { 61, 62, 63, 64, 60, 66 };
            decimal[] faults = { 0, 4, 0, 0, 0, 8 };
            for (int i = 0; i < 6; i++) Ride(c[i], times[i], faults[i]);
            // group 1: 1 wins, 3 (0/63) is the best loser before 4 (0/64); group 2: 5 wins
            Assert.Equal("1,5,3", Bibs(klasse.Rounds[1].GetCandidatesForStartlist(klasse.Rounds[0].Resultlist)));
        }

        [Fact]
        public void JumpOffAfterTwoRoundsTakesThoseClearInBoth()
        {
            var klasse = NewClass(ClassTypes.TwoRounds, Tables.TableA, Tables.TableA, Tables.TableA);
            klasse.Rounds[2].Settings.IsJumpOff = true;
            var first = Enumerable.Range(1, 3).Select(bib => Enter(klasse.Rounds[0], bib)).ToArray();
            // The same three competitors are entered again in the second round.
            var second = first.Select(f => EnterAgain(klasse.Rounds[1], f)).ToArray();
            klasse.Initialize();
            Ride(first[0], 60); Ride(first[1], 61, 4); Ride(first[2], 62);
            // Bib 2 was faulted in round one and bib 3 takes 1 fault in round two, so only bib 1
            // is clear in both.
            Ride(second[0], 60); Ride(second[1], 61); Ride(second[2], 62, 1);
            Assert.Equal("1", Bibs(klasse.Rounds[2].GetCandidatesForStartlist(klasse.Rounds[1].Resultlist)));
        }
    }
}
