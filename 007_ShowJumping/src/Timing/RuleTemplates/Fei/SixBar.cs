/*
 * Builds a class with a Table A round against the clock followed by four jump-offs. All five
 * rounds hide the running time. Each jump-off is open only to riders with the leader's penalties.
 */
using ShowJumping.Timing.Competition;
using ShowJumping.Timing.Exchange;
using System;

namespace ShowJumping.Timing.RuleTemplates.Fei
{
    /// <summary>Six Bar gemäß §262.3</summary>
    [Serializable]
    public class SixBar : RuleTemplateBase
    {
        /// <summary>Paragraph</summary>
        public override string Paragraph => "§262.3";
        /// <summary>Name</summary>
        public override string Name => "Six Bar";

        /// <summary>Erzeugt das konkrete Bewerb mit simpler Runde</summary>
        public override Exchange.Competition ToCompetition()
        {
            Exchange.Competition klasse = base.ToCompetition();
            klasse.Settings.Type = ClassTypes.Standard;
            CreateRound(klasse).Settings.HideRunningTime = true;
            // Creates jump-offs numbered 1 to 4, which keep the helper's names "JumpOff 1" to
            // "JumpOff 4".
            for (int i = 0; i < 4; i++)
                CreateRound(klasse, true, i + 1);
            return klasse;
        }

        /// <summary>
        /// With the default arguments, the result is the main round named "Round", which has no
        /// advancement rule.
        /// </summary>
        private Round CreateRound(Exchange.Competition klasse, bool isJumpOff = false, int jumpOffNr = 0)
        {
            Round runde = TableA.CreateARound(klasse, true, isJumpOff, jumpOffNr);
            runde.Settings.HideRunningTime = true;
            if (isJumpOff)
                runde.Settings.AdvancementFromPreviousRound = Advancements.SamePenaltiesAsLeader;
            return runde;
        }
    }
}
