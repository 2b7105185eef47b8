/*
 * Holds two multi-round templates. Each turns its Format value into a concrete round list through
 * the shared TableA and TableC helpers. CompetitionOverTwoRounds reads Format twice, first for the
 * clock mode of round 1 and then for round 2. It also uses Format to decide whether a jump-off is
 * appended, and it maps Placings to the class's aggregate ranking type. CompetitionInTwoPhases
 * creates phase 1 without the clock, then fixes tiebreaking per format and builds phase 2 on Table
 * A or Table C. Any enum value not listed in a switch throws NotSupportedException, and by then
 * the rounds created earlier are already on klasse.
 */
using ShowJumping.Timing.Competition;
using ShowJumping.Timing.Exchange;
using System;

namespace ShowJumping.Timing.RuleTemplates.Fei
{
    /// <summary>Wettbewerb in 2 Runden gemäß §273</summary>
    [Serializable]
    public class CompetitionOverTwoRounds : RuleTemplateBase
    {
        /// <summary>Format</summary>
        public CompetitionOverTwoRoundsFormats Format { get; set; }
        /// <summary>Platzierung</summary>
        public CompetitionOverTwoRoundsPlacings Placings { get; set; }

        /// <summary>CTor</summary>
        public CompetitionOverTwoRounds() { }

        /// <summary>CTor</summary>
        public CompetitionOverTwoRounds(CompetitionOverTwoRoundsFormats format, CompetitionOverTwoRoundsPlacings placings) : this()
        { Format = format; Placings = placings; }

        /// <summary>Paragraph</summary>
        public override string Paragraph => "§273";
        /// <summary>Name</summary>
        public override string Name => "Competition with Two Rounds";

        /// <summary>Erzeugt das konkrete Bewerb mit zwei Runden</summary>
        public override Exchange.Competition ToCompetition()
        {
            Exchange.Competition klasse = base.ToCompetition();


            // Set before any round exists, so the class type is in place even when a later switch
            // throws.
            klasse.Settings.Type = ClassTypes.TwoRounds;

            // Reused after round 1 to hold the clock mode of round 2, so the name only fits its
            // first use.
            bool firstRoundIsAgainstTheClock;
            // The second word of each format name gives round 1's mode: Against means against the
            // clock. For example, P_3_3_2 gives false here.
            switch (Format)
            {
                case CompetitionOverTwoRoundsFormats.P_3_1_Againt_NotAgainst_JumpOff:
                    firstRoundIsAgainstTheClock = true;
                    break;
                case CompetitionOverTwoRoundsFormats.P_3_2_NotAgainst_NotAgainst_JumpOff:
                    firstRoundIsAgainstTheClock = false;
                    break;
                case CompetitionOverTwoRoundsFormats.P_3_3_1_Against_Against_NoJumpOff:
                case CompetitionOverTwoRoundsFormats.P_3_4_1_Against_Against_JumpOff:
                    firstRoundIsAgainstTheClock = true;
                    break;
                case CompetitionOverTwoRoundsFormats.P_3_3_2_NotAgainst_Against_NoJumpOff:
                case CompetitionOverTwoRoundsFormats.P_3_4_2_NotAgainst_Against_JumpOff:
                    firstRoundIsAgainstTheClock = false;
                    break;
                default:
                    throw new NotSupportedException();
            }
            // Round 1 is built with tiebreaking chosen by the flag and is then renamed from the
            // helper's "Round".
            TableA.CreateARound(klasse, firstRoundIsAgainstTheClock).Name = "1. Runde";

            // Round 2 is against the clock for every format except P_3_1 and P_3_2. P_3_3_2
            // therefore gives not against the clock, then against the clock.
            switch (Format)
            {
                case CompetitionOverTwoRoundsFormats.P_3_1_Againt_NotAgainst_JumpOff:
                case CompetitionOverTwoRoundsFormats.P_3_2_NotAgainst_NotAgainst_JumpOff:
                    firstRoundIsAgainstTheClock = false;
                    break;
                case CompetitionOverTwoRoundsFormats.P_3_3_1_Against_Against_NoJumpOff:
                case CompetitionOverTwoRoundsFormats.P_3_4_1_Against_Against_JumpOff:
                case CompetitionOverTwoRoundsFormats.P_3_4_2_NotAgainst_Against_JumpOff:
                case CompetitionOverTwoRoundsFormats.P_3_3_2_NotAgainst_Against_NoJumpOff:
                    firstRoundIsAgainstTheClock = true;
                    break;
                default:
                    throw new NotSupportedException();
            }
            Round runde = TableA.CreateARound(klasse, firstRoundIsAgainstTheClock);
            runde.Name = "2. Runde";
            // Every valid finisher of round 1 rides round 2.
            runde.Settings.AdvancementFromPreviousRound = Advancements.AllValidFinishers;
            // Sets how the class combines both rounds. P_4_3 and P_4_4 share the same ranking
            // type, so the presence of a jump-off does not come from Placings. It comes from
            // Format, in the switch below.
            switch (Placings)
            {
                case CompetitionOverTwoRoundsPlacings.P_4_1_JumpOff_BothRoundsPenalties_FirstRoundTime:
                    klasse.Settings.TwoRoundsRankingType = TwoRoundsRankingTypes.AggregatePenalties_FirstRoundRuntime;
                    break;
                case CompetitionOverTwoRoundsPlacings.P_4_2_JumpOff_BothRoundsPenalties:
                    klasse.Settings.TwoRoundsRankingType = TwoRoundsRankingTypes.AggregatePenalties;
                    break;
                case CompetitionOverTwoRoundsPlacings.P_4_3_BothRoundsPenalties_SecondRoundTime:
                case CompetitionOverTwoRoundsPlacings.P_4_4_JumpOff_BothRoundsPenalties_SecondRoundTime:
                    klasse.Settings.TwoRoundsRankingType = TwoRoundsRankingTypes.AggregatePenalties_SecondRoundRuntime;
                    break;
                default:
                    throw new NotSupportedException();
            }
            // Only P_3_3_1 and P_3_3_2 end after two rounds. All other supported formats add a
            // third round.
            switch (Format)
            {
                case CompetitionOverTwoRoundsFormats.P_3_1_Againt_NotAgainst_JumpOff:
                case CompetitionOverTwoRoundsFormats.P_3_2_NotAgainst_NotAgainst_JumpOff:
                case CompetitionOverTwoRoundsFormats.P_3_4_1_Against_Against_JumpOff:
                case CompetitionOverTwoRoundsFormats.P_3_4_2_NotAgainst_Against_JumpOff:
                    // The jump-off is always against the clock and numbered 1, whatever the clock
                    // mode of the earlier rounds.
                    Round runde2 = TableA.CreateARound(klasse, true, true, 1);
                    runde2.Name = "Jump-Off";
                    // Only riders tied for first after round 2 go on to the jump-off.
                    runde2.Settings.AdvancementFromPreviousRound = Advancements.TiedForFirstPlace;
                    break;
                case CompetitionOverTwoRoundsFormats.P_3_3_1_Against_Against_NoJumpOff:
                case CompetitionOverTwoRoundsFormats.P_3_3_2_NotAgainst_Against_NoJumpOff:
                    break;
                default:
                    throw new NotSupportedException();
            }
            return klasse;
        }
    }

    /// <summary>Wettbewerb in 2 Abschnitten gemäß §274</summary>
    [Serializable]
    public class CompetitionInTwoPhases : RuleTemplateBase
    {
        /// <summary>Format</summary>
        public CompetitionInTwoPhasesFormats Format { get; set; }

        /// <summary>CTor</summary>
        public CompetitionInTwoPhases() { }

        /// <summary>CTor</summary>
        public CompetitionInTwoPhases(CompetitionInTwoPhasesFormats format) : this()
        { Format = format; }

        /// <summary>Paragraph</summary>
        public override string Paragraph => "§274";
        /// <summary>Name</summary>
        public override string Name => "Competition in Two Phases";

        /// <summary>Erzeugt das konkrete Bewerb mit zwei Runden</summary>
        public override Exchange.Competition ToCompetition()
        {
            Exchange.Competition klasse = base.ToCompetition();


            // P_2_5_Special ranks by combined penalties plus phase-2 time. Every other format
            // ranks by phase 2 and then phase 1. This runs before Format is checked, so an
            // unsupported value has already set SecondPhase_FirstPhase when the switch below
            // throws.
            klasse.Settings.Type = ClassTypes.TwoPhase;
            if (Format == CompetitionInTwoPhasesFormats.P_2_5_Special)
                klasse.Settings.TwoPhasesRankingType = TwoPhasesRankingTypes.AggregatePenalties_SecondPhaseRuntime;
            else
                klasse.Settings.TwoPhasesRankingType = TwoPhasesRankingTypes.SecondPhase_FirstPhase;

            // Phase 1 is always created without the clock. The switch below then overwrites its
            // tiebreaking, so P_5_3 and P_5_5 end up against the clock after all.
            Round runde1 = TableA.CreateARound(klasse, false);
            runde1.Name = "1. Phase";
            switch (Format)
            {
                case CompetitionInTwoPhasesFormats.P_5_3_Against_Against_SecondPhasePenaltiesAndTimeThenFirstPhasePenaltiesAndTime:
                case CompetitionInTwoPhasesFormats.P_5_5_Against_TableC_SecondPhaseTotaltimeThenFirstPhasePenaltiesAndTime:
                    runde1.Settings.Tiebreaking = Tiebreakings.AgainstTheClock;
                    break;

                case CompetitionInTwoPhasesFormats.P_5_1_NotAgainst_NotAgainst_SecondPhasePenaltiesThenFirstPhasePenalties:
                case CompetitionInTwoPhasesFormats.P_5_2_NotAgainst_Against_SecondPhasePenaltiesAndTimeThenFirstPhasePenalties:
                case CompetitionInTwoPhasesFormats.P_5_4_NotAgainst_TableC_SecondPhaseTotaltimeThenFirstPhasePenalties:
                case CompetitionInTwoPhasesFormats.P_2_5_Special:
                    runde1.Settings.Tiebreaking = Tiebreakings.None;
                    break;
                default:
                    throw new NotSupportedException();
            }

            // Assigned in every branch that does not throw, which the rename after the switch
            // depends on.
            Round runde2;
            switch (Format)
            {
                case CompetitionInTwoPhasesFormats.P_5_2_NotAgainst_Against_SecondPhasePenaltiesAndTimeThenFirstPhasePenalties:
                case CompetitionInTwoPhasesFormats.P_5_3_Against_Against_SecondPhasePenaltiesAndTimeThenFirstPhasePenaltiesAndTime:
                case CompetitionInTwoPhasesFormats.P_2_5_Special:
                    // Table A phase 2 against the clock for P_5_2, P_5_3 and the special format.
                    runde2 = TableA.CreateARound(klasse, true);
                    runde2.Settings.Tiebreaking = Tiebreakings.AgainstTheClock;
                    if (Format == CompetitionInTwoPhasesFormats.P_2_5_Special)
                        klasse.Settings.TwoPhasesAllowWithPenaltiesToSecondPhase = true;
                    break;

                case CompetitionInTwoPhasesFormats.P_5_1_NotAgainst_NotAgainst_SecondPhasePenaltiesThenFirstPhasePenalties:
                    // P_5_1 creates the round against the clock and then resets tiebreaking to
                    // None, so it behaves like a round not against the clock.
                    runde2 = TableA.CreateARound(klasse, true);
                    runde2.Settings.Tiebreaking = Tiebreakings.None;
                    break;

                case CompetitionInTwoPhasesFormats.P_5_4_NotAgainst_TableC_SecondPhaseTotaltimeThenFirstPhasePenalties:
                case CompetitionInTwoPhasesFormats.P_5_5_Against_TableC_SecondPhaseTotaltimeThenFirstPhasePenaltiesAndTime:
                    // Table C rounds come with tiebreaking None from TableC.CreateCRound.
                    runde2 = TableC.CreateCRound(klasse);
                    break;
                default:
                    throw new NotSupportedException();
            }
            runde2.Name = "2. Phase";
            // Every phase 2 gets a freshly constructed evdaro Time as its countdown, whichever
            // table was used.
            runde2.Settings.Countdown = new evdaro.Competition.Time();

            return klasse;
        }
    }
}
