/*
 * Checks how a class's result list combines its two rounds for several class types and ranking
 * settings. Each test builds a class through the Model helpers, enters bibs in the first round and
 * a subset again in the second, and calls Initialize before any ride. It then compares Resultlist
 * with the compact string from Standings. Some tests change faults or settings after the rides and
 * read Resultlist again, calling Rounds[1].Update(true) where the test needs the list rebuilt.
 */
using System.Linq;
using ShowJumping.Timing.Competition;
using Xunit;
using static ShowJumping.Timing.Tests.Model;

namespace ShowJumping.Timing.Tests
{
    public class ClassStandingsTests
    {
        /// <summary>
        /// Shows Resultlist in its own order as "bib:rank", adding "=" when the rank is shared, so
        /// "1:2=" means bib 1 shares second place.
        /// </summary>
        static string Standings(Class klasse) => string.Join(",", klasse.Resultlist.Select(r => r.Bib + ":" + r.Rank.Value + (r.Rank.Equal ? "=" : "")));

        [Fact]
        public void TwoRoundsAddUpFaultsAndRankOnTheSecondRoundsTime()
        {
            // Settings are changed and competitors entered before Initialize; the rides come only
            // after it.
            var klasse = NewClass(ClassTypes.TwoRounds, Tables.TableA, Tables.TableA);
            klasse.Settings.TwoRoundsRankingType = TwoRoundsRankingTypes.AggregatePenalties_SecondRoundRuntime;
            klasse.Rounds[0].Settings.TimeAllowed = S(60);
            klasse.Rounds[1].Settings.Tiebreaking = Tiebreakings.AgainstTheClock;
            var first = Enumerable.Range(1, 4).Select(bib => Enter(klasse.Rounds[0], bib)).ToArray();
            var second = first.Take(3).Select(f => EnterAgain(klasse.Rounds[1], f)).ToArray();
            klasse.Initialize();
            // With time allowed 60, bib 1's 60.5 s and 4 faults give 5 in all, as the comment
            // says.
            Ride(first[0], 60.5, 4);  // 4 + 1 time fault
            Ride(first[1], 58);
            Ride(first[2], 59);
            Ride(first[3], 57, 8);    // not in the second round
            Ride(second[0], 55);
            Ride(second[1], 56, 4);
            Ride(second[2], 57);
            klasse.Rounds[1].Update(true);

            // Totals are bib 3 0+0, bib 2 0+4, bib 1 5+0. Bib 4 has 8 and no second round, and it
            // comes last.
            Assert.Equal("3:1,2:2,1:3,4:4", Standings(klasse));
            var one = klasse.Resultlist.Single(r => r.Bib == 1);
            Assert.Equal(5m, one.TotalPointsOrFaults);
            Assert.Equal(4m, one.TotalObstacleFaults);
            Assert.Equal(1m, one.TotalTimeFaults);
            // Under AggregatePenalties_SecondRoundRuntime, bib 1's runtime is its second-round 55
            // s, not the first round's 60.5 s.
            Assert.Equal(S(55).Value, one.Runtime.Value);

            // equal faults over both rounds: the second round's time decides
            second[2].PointsOrFaults = 5;
            // Bibs 1 and 3 now both total 5, and bib 1's 55 s beats bib 3's 57 s. This is asserted
            // with no Update call after the fault change.
            Assert.Equal("2:1,1:2,3:3,4:4", Standings(klasse));
            klasse.Rounds[1].Settings.Tiebreaking = Tiebreakings.None;
            klasse.Rounds[1].Update(true);
            // Without tiebreaking, bibs 1 and 3 share second, and bib 4 stays fourth because the
            // shared place uses up third.
            Assert.Equal("2:1,1:2=,3:2=,4:4", Standings(klasse));

            // ranked on the faster run: bib 1's first round beats a slower second round
            klasse.Settings.TwoRoundsRankingType = TwoRoundsRankingTypes.AggregateTotaltimes;
            Ride(second[0], 62);
            // With AggregateTotaltimes, a 62 s second round makes bib 1's runtime its first-round
            // 60.5 s.
            Assert.Equal(S(60.5).Value, klasse.Resultlist.Single(r => r.Bib == 1).Runtime.Value);
        }

        [Fact]
        public void SecondRoundEliminatedAndRetiredShareThePlaceAfterTheClassified()
        {
            var klasse = NewClass(ClassTypes.TwoRounds, Tables.TableA, Tables.TableA);
            var first = Enumerable.Range(1, 4).Select(bib => Enter(klasse.Rounds[0], bib)).ToArray();
            var second = first.Select(f => EnterAgain(klasse.Rounds[1], f)).ToArray();
            klasse.Initialize();
            foreach (var f in first) Ride(f, 60);
            // All four rode the first round clear in 60 s, so only the second round separates
            // them.
            Ride(second[0], 61, 4);
            second[1].Status = RoundCompetitorStatus.Retired;
            second[2].Status = RoundCompetitorStatus.Eliminated;
            Ride(second[3], 62);
            // Bib 4 is clear and bib 1 has 4 faults. Eliminated bib 3 and retired bib 2 share
            // third, with bib 3 listed first.
            Assert.Equal("4:1,1:2,3:3,2:3=", Standings(klasse));
        }

        [Fact]
        public void MedalJumpOffRanksItsRidersFromFirstPlace()
        {
            var klasse = NewClass(ClassTypes.Standard, Tables.TableA, Tables.TableA);
            var jumpOff = klasse.Rounds[1];
            jumpOff.Settings.IsJumpOff = true;
            jumpOff.Settings.JumpOffIsMedalJumpOff = true;
            // Only riders level with the leader's penalties go to the jump-off: bibs 1 and 2, both
            // clear in round one. Bib 3 had 4 faults.
            jumpOff.Settings.AdvancementFromPreviousRound = Advancements.SamePenaltiesAsLeader;
            jumpOff.Settings.Tiebreaking = Tiebreakings.AgainstTheClock;
            var first = Enumerable.Range(1, 3).Select(bib => Enter(klasse.Rounds[0], bib)).ToArray();
            var second = first.Take(2).Select(f => EnterAgain(jumpOff, f)).ToArray();
            klasse.Initialize();
            Ride(first[0], 60); Ride(first[1], 62); Ride(first[2], 58, 4);
            Ride(second[0], 40, 4); Ride(second[1], 42);
            // Bib 2's clear 42 s beats bib 1's faster 40 s with 4 faults, so the jump-off order
            // decides the top places.
            Assert.Equal("2:1,1:2,3:3", Standings(klasse));
        }

        [Fact]
        public void TwoPhasesRankOnTheSecondPhaseThenTheFirst()
        {
            var klasse = NewClass(ClassTypes.TwoPhase, Tables.TableA, Tables.TableA);
            klasse.Settings.TwoPhasesRankingType = TwoPhasesRankingTypes.SecondPhase_FirstPhase;
            foreach (var r in klasse.Rounds) r.Settings.Tiebreaking = Tiebreakings.AgainstTheClock;
            var first = Enumerable.Range(1, 3).Select(bib => Enter(klasse.Rounds[0], bib)).ToArray();
            var second = first.Take(2).Select(f => EnterAgain(klasse.Rounds[1], f)).ToArray();
            klasse.Initialize();
            // Bib 3 has the fastest first phase (29 s) but has 4 faults and no second phase.
            Ride(first[0], 30); Ride(first[1], 32); Ride(first[2], 29, 4);
            Ride(second[0], 25, 4); Ride(second[1], 28);
            // The second phase decides: bib 2 is clear in 28 s, ahead of bib 1 at 25 s with 4
            // faults.
            Assert.Equal("2:1,1:2,3:3", Standings(klasse));
            Assert.Same(klasse.Rounds[1], klasse.SecondPhase);
        }

        [Fact]
        public void GroupsRankTheFinalFirstThenEveryoneElseAcrossGroups()
        {
            var klasse = NewClass(ClassTypes.CompetitionInGroups, Tables.TableA, Tables.TableA);
            foreach (var r in klasse.Rounds) r.Settings.Tiebreaking = Tiebreakings.AgainstTheClock;
            var first = Enumerable.Range(1, 4).Select(bib => Enter(klasse.Rounds[0], bib)).ToArray();
            // Bibs 1 and 2 ride in group 1, bibs 3 and 4 in group 2. The final takes bib 1 and bib
            // 4.
            for (int i = 0; i < 4; i++) first[i].Group = i < 2 ? 1 : 2;
            var final = new[] { EnterAgain(klasse.Rounds[1], first[0]), EnterAgain(klasse.Rounds[1], first[3]) };
            klasse.Initialize();
            Ride(first[0], 60); Ride(first[1], 59, 4); Ride(first[2], 58, 4); Ride(first[3], 61);
            Ride(final[0], 50, 4); Ride(final[1], 52);
            // Finalists come first: bib 4 clear, then bib 1 with 4. Bib 3 (58 s, 4) ranks before
            // bib 2 (59 s, 4) across groups on time.
            Assert.Equal("4:1,1:2,3:3,2:4", Standings(klasse));
        }
    }
}
