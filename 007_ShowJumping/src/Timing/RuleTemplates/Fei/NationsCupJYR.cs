/*
 * Builds the J/YR team class in the same shape as NationsCup, with CountRounds Table A rounds
 * against the clock and a final jump-off. It differs in defaulting to three jump-off members, and
 * its later rounds keep the against-the-clock tiebreaking.
 */
using ShowJumping.Timing.Competition;
using ShowJumping.Timing.Exchange;
using System;

namespace ShowJumping.Timing.RuleTemplates.Fei
{
    /// <summary>Nations Cup J/YR gemäß §264.10.3</summary>
    [Serializable]
    public class NationsCupJYR : RuleTemplateBase
    {
        /// <summary>Nationsanzahl pro Runde</summary>
        public int CountMembersRound { get; set; }
        /// <summary>Nationsanzahl Jump-Off</summary>
        public int CountMembersJumpOff { get; set; }
        /// <summary>Anzahl Runden vor dem Jump-Off</summary>
        public int CountRounds { get; set; }

        /// <summary>CTor</summary>
        public NationsCupJYR()
        {
            // Defaults: two rounds of three members, and a jump-off that also uses three members.
            CountRounds = 2;
            CountMembersRound = 3;
            CountMembersJumpOff = 3;
        }

        /// <summary>Paragraph</summary>
        public override string Paragraph => "§264.10.3";
        /// <summary>Name</summary>
        public override string Name => "Nations Cup J/YR";

        /// <summary>Erzeugt das konkrete Bewerb</summary>
        public override Exchange.Competition ToCompetition()
        {
            Exchange.Competition klasse = base.ToCompetition();
            klasse.Settings.Type = ClassTypes.Team;
            Round runde;
            // With CountRounds 0 or less, only the jump-off is created.
            for (int i = 0; i < CountRounds; i++)
            {
                runde = TableA.CreateARound(klasse, true);
                runde.Name = $"Round {i + 1}";
                runde.Settings.TeamMembersCount = CountMembersRound;
                if (i == 0)
                {
                    runde.Settings.StartingOrder = StartingOrders.Same;
                    runde.Settings.AdvancementFromPreviousRound = Advancements.All;
                }
                else
                {
                    // Unlike NationsCup, tiebreaking is not reset here, so later rounds stay
                    // against the clock as set by TableA.CreateARound.
                    runde.Settings.StartingOrder = StartingOrders.InverseResult;
                    runde.Settings.AdvancementFromPreviousRound = Advancements.All;
                }
            }
            // Always the last round. It is against the clock, numbered 1, and open only to teams
            // with the leader's penalties.
            runde = TableA.CreateARound(klasse, true, true, 1);
            runde.Name = "Jump-Off";
            runde.Settings.TeamMembersCount = CountMembersJumpOff;
            runde.Settings.StartingOrder = StartingOrders.InverseResult;
            runde.Settings.AdvancementFromPreviousRound = Advancements.SamePenaltiesAsLeader;
            return klasse;
        }
    }
}
