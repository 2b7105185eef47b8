/*
 * Builds competitions from the Fei and Oeps rule templates and checks their shape. Build finds a
 * template by class name for a federation, sets editable properties through the descriptors
 * GetCompetitionProperties returns, and calls ToCompetition. Summary flattens the result into one
 * string, used by the theory, that holds the class type and, for each round, its name, table, a
 * jump-off mark and its advancement. Other tests cover the two-round formats, points templates
 * with joker values, the countdown in two-phase competitions, and copied round settings owning
 * their own obstacles.
 */
using ShowJumping.Timing.Exchange;
using ShowJumping.Timing.RuleTemplates;
using System.Linq;
using Xunit;

namespace ShowJumping.Exchange.Tests
{
    public class RuleTemplateTests
    {
        /// <summary>Class type, then per round: name, table, J for a jump-off, advancement.</summary>
        private static string Summary(Timing.Exchange.Competition c)
        {
            // For Fei TableC with one jump-off this yields "Standard: Round Table C TableC
            // TiedForFirstPlace; JumpOff1 Table C TableC J TiedForFirstPlace", where the round
            // name comes before the table value.
            return c.Settings.Type + ": " + string.Join("; ", c.Rounds.Select(r =>
                $"{r.Name} {r.Settings.Table}{(r.Settings.IsJumpOff ? " J" : "")} {r.Settings.AdvancementFromPreviousRound}"));
        }

        /// <summary>Builds a template as the template window does: found by federation, its editable properties set by name.</summary>
        private static Timing.Exchange.Competition Build(string federation, string name, params (string property, object value)[] values)
        {
            // The match is on the class name, such as "NationsCup", not the display Name "Nations
            // Cup". Single throws if no class or more than one class has that name.
            var template = RuleTemplateHelper.GetRuleTemplates(federation).Single(t => t.GetType().Name == name);
            var properties = RuleTemplateHelper.GetCompetitionProperties(template);
            foreach (var (property, value) in values)
                properties.Single(p => p.Name == property).SetValue(template, value);
            return template.ToCompetition();
        }

        [Theory]
        [InlineData("Fei", 16)]
        [InlineData("Oeps", 16)]
        public void EveryTemplateBuildsItsCompetitionWithObstacles(string federation, int count)
        {
            // Each federation must offer exactly 16 templates, so adding or removing one changes
            // this test.
            var templates = RuleTemplateHelper.GetRuleTemplates(federation);
            Assert.Equal(count, templates.Count);
            foreach (var template in templates)
            {
                // Only templates with an editable CountObstacles get 3 here. The Where yields at
                // most the descriptors of that name.
                foreach (var property in RuleTemplateHelper.GetCompetitionProperties(template).Where(p => p.Name == "CountObstacles"))
                    property.SetValue(template, 3);
                var competition = template.ToCompetition();
                Assert.Equal(template.Name, competition.Name);
                Assert.Equal(template.Paragraph, competition.Settings.Paragraph);
                Assert.NotEmpty(competition.Rounds);
                Assert.All(competition.Rounds, r =>
                {
                    Assert.NotNull(r.Settings.Obstacles);
                    Assert.NotNull(r.Settings.TimeAllowed);
                    Assert.NotNull(r.Settings.IdealTime);
                    Assert.NotNull(r.Settings.TimePenaltyUnit);
                    Assert.NotNull(r.Settings.AdvancementString);
                });
                // This check finds CountObstacles by reflection on the type. Templates that have
                // it must number their first-round obstacles 1, 2 and 3.
                if (template.GetType().GetProperty("CountObstacles") != null)
                    Assert.Equal(new[] { 1, 2, 3 }, competition.Rounds[0].Settings.Obstacles.Select(o => o.ObstacleNr));
            }
        }

        [Theory]
        [InlineData("Fei", "TableA", "Standard: Round TableA TiedForFirstPlace; JumpOff 1 TableA J SamePenaltiesAsLeader; JumpOff 2 TableA J SamePenaltiesAsLeader", "CountJumpOffs", 2)]
        [InlineData("Fei", "TableC", "Standard: Round Table C TableC TiedForFirstPlace; JumpOff1 Table C TableC J TiedForFirstPlace", "CountJumpOffs", 1)]
        [InlineData("Fei", "SixBar", "Standard: Round TableA TiedForFirstPlace; JumpOff 1 TableA J SamePenaltiesAsLeader; JumpOff 2 TableA J SamePenaltiesAsLeader; JumpOff 3 TableA J SamePenaltiesAsLeader; JumpOff 4 TableA J SamePenaltiesAsLeader")]
        [InlineData("Fei", "CompetitionInGroupsWithWinningRound", "CompetitionInGroups: Round TableA TiedForFirstPlace; Winning Round TableA TiedForFirstPlace")]
        [InlineData("Fei", "KnockoutCompetition", "Knockout: Round of 16 TableA TiedForFirstPlace; Quarter Finals TableA TiedForFirstPlace; Semi Finals TableA TiedForFirstPlace; Final TableA TiedForFirstPlace")]
        [InlineData("Fei", "NationsCup", "Team: Round 1 TableA All; Round 2 TableA All; Jump-Off TableA J SamePenaltiesAsLeader")]
        [InlineData("Fei", "FaultAndOutCompetition", "Standard: Fault-and-Out Competition TableA TiedForFirstPlace; Fault-and-Out Competition TableA J TiedForFirstPlace", "JumpOff", true)]
        [InlineData("Fei", "TakeYourOwnLineCompetition", "Standard: Take-your-own-line Competition Points TiedForFirstPlace")]
        [InlineData("Fei", "RelayCompetition", "Stafette: Relay Competition TableA TiedForFirstPlace")]
        [InlineData("Oeps", "TableA", "Standard: Umlauf A3 TableA TiedForFirstPlace", "TableAParagraph", Timing.RuleTemplates.Oeps.TableAParagraphs.A3)]
        [InlineData("Oeps", "TableA", "Standard: Umlauf A1 TableA TiedForFirstPlace; 1. Stechen A1 TableA J TiedForFirstPlace; 2. Stechen A2 TableA J TiedForFirstPlace", "TableAParagraph", Timing.RuleTemplates.Oeps.TableAParagraphs.AM4)]
        [InlineData("Oeps", "TableA", "Standard: Umlauf A2 TableA TiedForFirstPlace; 1. Stechen A2 TableA J TopX", "TableAParagraph", Timing.RuleTemplates.Oeps.TableAParagraphs.SR1)]
        [InlineData("Oeps", "Punktespringprüfung", "Standard: Punktespringprüfung Points TiedForFirstPlace; 1. Stechen A1 Points J SamePenaltiesAsLeader; 2. Stechen A1 Points J SamePenaltiesAsLeader", "CountJumpOffs", 2)]
        [InlineData("Oeps", "TableC", "Standard: Umlauf C TableC TiedForFirstPlace; 1. Stechen C TableC J TiedForFirstPlace", "CountJumpOffs", 1)]
        [InlineData("Oeps", "ZweiPhasenspringprüfung", "TwoPhase: 1. Phase TableA TiedForFirstPlace; 2. Phase TableC SamePenaltiesAsLeader", "UseTableCForSecondPhase", true)]
        [InlineData("Oeps", "ZweiUmläufespringprüfung", "TwoRounds: 1. Umlauf TableA TiedForFirstPlace; 2. Umlauf TableA AllValidFinishers")]
        [InlineData("Oeps", "Zweikampfspringprüfung", "Knockout: Round of 16 TableA TiedForFirstPlace; Quarter Finals TableA TiedForFirstPlace; Semi Finals TableA TiedForFirstPlace; Final TableA TiedForFirstPlace")]
        public void TemplateRoundsAndJumpOffs(string federation, string template, string expected, string property = null, object value = null)
        {
            // Rows with no property use the template's defaults. For Oeps TableA, paragraph A3
            // gives one round, AM4 adds two jump-offs, and SR1 adds one jump-off with TopX
            // advancement.
            var competition = property == null ? Build(federation, template) : Build(federation, template, (property, value));
            Assert.Equal(expected, Summary(competition));
        }

        [Fact]
        public void TwoRoundFormatsAddAJumpOffAndChooseTheRanking()
        {
            // With this format and placing, the test expects two rounds and no jump-off, no
            // tiebreak in the first round, against the clock in the second, and a ranking type set
            // by the placing.
            var format = Timing.RuleTemplates.Fei.CompetitionOverTwoRoundsFormats.P_3_3_2_NotAgainst_Against_NoJumpOff;
            var c = Build("Fei", "CompetitionOverTwoRounds", ("Format", format), ("Placings", Timing.RuleTemplates.Fei.CompetitionOverTwoRoundsPlacings.P_4_1_JumpOff_BothRoundsPenalties_FirstRoundTime));
            Assert.Equal("TwoRounds: 1. Runde TableA TiedForFirstPlace; 2. Runde TableA AllValidFinishers", Summary(c));
            Assert.Equal(Timing.Competition.Tiebreakings.None, c.Rounds[0].Settings.Tiebreaking);
            Assert.Equal(Timing.Competition.Tiebreakings.AgainstTheClock, c.Rounds[1].Settings.Tiebreaking);
            Assert.Equal(Timing.Competition.TwoRoundsRankingTypes.AggregatePenalties_FirstRoundRuntime, c.Settings.TwoRoundsRankingType);

            // This format adds a third round, a jump-off. Splitting the summary on ';' isolates
            // that last round.
            c = Build("Fei", "CompetitionOverTwoRounds", ("Format", Timing.RuleTemplates.Fei.CompetitionOverTwoRoundsFormats.P_3_1_Againt_NotAgainst_JumpOff));
            Assert.Equal("Jump-Off TableA J TiedForFirstPlace", Summary(c).Split(';').Last().Trim());
        }

        [Fact]
        public void PointsTemplatesGiveObstacleValuesAndJoker()
        {
            var c = Build("Oeps", "Punktespringprüfung", ("CountObstacles", 4));
            // With 4 obstacles the values run 1 to 4 and the joker is 8. The Fei accumulator with
            // 6 obstacles gives a joker of 12.
            Assert.Equal(new decimal[] { 1, 2, 3, 4 }, c.Rounds[0].Settings.Obstacles.Select(o => o.DefaultValue));
            Assert.Equal(8, c.Rounds[0].Settings.DefaultJokerPoints);
            Assert.Equal(Timing.Competition.Tiebreakings.DifferenceToIdealtime, c.Rounds[0].Settings.Tiebreaking);

            c = Build("Fei", "AccumulatorCompetition", ("CountObstacles", 6));
            Assert.Equal(6, c.Rounds[0].Settings.Obstacles.Count);
            Assert.Equal(12, c.Rounds[0].Settings.DefaultJokerPoints);
        }

        [Fact]
        public void TwoPhaseSecondPhaseStartsWithoutCountdown()
        {
            var c = Build("Fei", "CompetitionInTwoPhases", ("Format", Timing.RuleTemplates.Fei.CompetitionInTwoPhasesFormats.P_5_5_Against_TableC_SecondPhaseTotaltimeThenFirstPhasePenaltiesAndTime));
            Assert.Equal(Timing.Competition.Tables.TableC, c.Rounds[1].Settings.Table);
            // The first phase has a countdown above zero, and the second phase has none.
            Assert.True(c.Rounds[0].Settings.Countdown.Value > 0);
            Assert.Equal(0, c.Rounds[1].Settings.Countdown.Value);
        }

        [Fact]
        public void CopiedRoundSettingsOwnTheirObstacles()
        {
            var settings = Build("Oeps", "Punktespringprüfung", ("CountObstacles", 2)).Rounds[0].Settings;
            // The copy must own separate obstacles: changing a copied obstacle's value and
            // clearing the copy's list must leave the original's values 1 and 2 untouched.
            var copy = settings.Copy();
            copy.Obstacles[0].DefaultValue = 9;
            copy.Obstacles.Clear();
            Assert.Equal(new decimal[] { 1, 2 }, settings.Obstacles.Select(o => o.DefaultValue));
            // Scalar settings such as the joker points carry over to the copy.
            Assert.Equal(settings.DefaultJokerPoints, copy.DefaultJokerPoints);
        }
    }
}
