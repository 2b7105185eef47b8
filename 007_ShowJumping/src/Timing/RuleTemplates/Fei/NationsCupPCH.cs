/*
 * Builds the P/CH team class. Its regular Table A rounds are not against the clock, while the
 * final jump-off is. Later rounds start in reverse result order, and teams tied in the previous
 * round keep that round's relative order.
 */
using ShowJumping.Timing.Competition;
using ShowJumping.Timing.Exchange;
using System;

namespace ShowJumping.Timing.RuleTemplates.Fei
{
    /// <summary>Nations Cup P/CH gemäß §264.10.4</summary>
    [Serializable]
    public class NationsCupPCH : RuleTemplateBase
    {
        /// <summary>Nationsanzahl pro Runde</summary>
        public int CountMembersRound { get; set; }
        /// <summary>Nationsanzahl Jump-Off</summary>
        public int CountMembersJumpOff { get; set; }
        /// <summary>Anzahl Runden vor dem Jump-Off</summary>
        public int CountRounds { get; set; }

        /// <summary>CTor</summary>
        public NationsCupPCH()
        {
            // Defaults: two rounds of three members, and three members in the jump-off.
            CountRounds = 2;
            CountMembersRound = 3;
            CountMembersJumpOff = 3;
        }

        /// <summary>Paragraph</summary>
        public override string Paragraph => "§264.10.4";
        /// <summary>Name</summary>
        public override string Name => "Nations Cup P/CH";

        /// <summary>Erzeugt das konkrete Bewerb</summary>
        public override Exchange.Competition ToCompetition()
        {
            Exchange.Competition klasse = base.ToCompetition();
            klasse.Settings.Type = ClassTypes.Team;
            Round runde;
            // With CountRounds 0 or less, only the jump-off is created.
            for (int i = 0; i < CountRounds; i++)
            {
                // Created with tiebreaking None, unlike the other Nations Cup templates.
                runde = TableA.CreateARound(klasse, false);
                runde.Name = $"Round {i + 1}";
                runde.Settings.TeamMembersCount = CountMembersRound;
                if (i == 0)
                {
                    runde.Settings.StartingOrder = StartingOrders.Same;
                    runde.Settings.AdvancementFromPreviousRound = Advancements.All;
                }
                else
                {
                    runde.Settings.StartingOrder = StartingOrders.InverseResult;
                    runde.Settings.AdvancementFromPreviousRound = Advancements.All;
                    // For teams tied on the previous result, the order from the previous round is
                    // kept.
                    runde.Settings.StartingOrderForTiedPlacesInPreviousRound = StartingOrderForTiedPlacesInPreviousRounds.SameOrderAsPreviousRound;
                }
            }
            // The only round against the clock here. It is numbered 1 and open to teams with the
            // leader's penalties.
            runde = TableA.CreateARound(klasse, true, true, 1);
            runde.Name = "Jump-Off";
            runde.Settings.TeamMembersCount = CountMembersJumpOff;
            runde.Settings.StartingOrder = StartingOrders.InverseResult;
            runde.Settings.AdvancementFromPreviousRound = Advancements.SamePenaltiesAsLeader;
            return klasse;
        }
    }
}
