/*
 * Builds a team class with CountRounds Table A rounds against the clock, followed by one jump-off.
 * Each round's settings record the team member count, the starting order and which teams advance.
 */
using ShowJumping.Timing.Competition;
using ShowJumping.Timing.Exchange;
using System;

namespace ShowJumping.Timing.RuleTemplates.Fei
{
    /// <summary>Nations Cup gemäß §264</summary>
    [Serializable]
    public class NationsCup : RuleTemplateBase
    {
        /// <summary>Nationsanzahl pro Runde</summary>
        public int CountMembersRound { get; set; }
        /// <summary>Nationsanzahl Jump-Off</summary>
        public int CountMembersJumpOff { get; set; }
        /// <summary>Anzahl Runden vor dem Jump-Off</summary>
        public int CountRounds { get; set; }

        /// <summary>CTor</summary>
        public NationsCup()
        {
            // Defaults: two rounds of three members each, and a jump-off with one member.
            CountRounds = 2;
            CountMembersRound = 3;
            CountMembersJumpOff = 1;
        }

        /// <summary>Paragraph</summary>
        public override string Paragraph => "§264";
        /// <summary>Name</summary>
        public override string Name => "Nations Cup";

        /// <summary>Erzeugt das konkrete Bewerb</summary>
        public override Exchange.Competition ToCompetition()
        {
            Exchange.Competition klasse = base.ToCompetition();
            klasse.Settings.Type = ClassTypes.Team;
            Round runde;
            // A CountRounds of 0 or less creates no regular rounds, so the class holds only the
            // jump-off.
            for (int i = 0; i < CountRounds; i++)
            {
                runde = TableA.CreateARound(klasse, true);
                runde.Name = $"Round {i + 1}";
                runde.Settings.TeamMembersCount = CountMembersRound;
                if (i == 0)
                {
                    // The first round keeps the same starting order.
                    runde.Settings.StartingOrder = StartingOrders.Same;
                    runde.Settings.AdvancementFromPreviousRound = Advancements.All;
                }
                else
                {
                    // Every later round starts in the reverse of the previous result and drops
                    // tiebreaking against the clock.
                    runde.Settings.StartingOrder = StartingOrders.InverseResult;
                    runde.Settings.AdvancementFromPreviousRound = Advancements.All;
                    runde.Settings.Tiebreaking = Tiebreakings.None;
                }
            }
            // Created after the loop, so the jump-off is always the last round. It is against the
            // clock and numbered 1, and it is reached only by teams with the leader's penalties.
            runde = TableA.CreateARound(klasse, true, true, 1);
            runde.Name = "Jump-Off";
            runde.Settings.TeamMembersCount = CountMembersJumpOff;
            runde.Settings.StartingOrder = StartingOrders.InverseResult;
            runde.Settings.AdvancementFromPreviousRound = Advancements.SamePenaltiesAsLeader;
            return klasse;
        }
    }
}
