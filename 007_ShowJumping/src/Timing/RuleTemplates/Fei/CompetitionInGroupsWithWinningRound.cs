/*
 * Builds a group competition with a qualifying Table A round against the clock, followed by a
 * second round named "Winning Round". Both rounds come from the shared TableA helper.
 */
using ShowJumping.Timing.Competition;
using ShowJumping.Timing.Exchange;
using System;

namespace ShowJumping.Timing.RuleTemplates.Fei
{
    /// <summary>Wettbewerb mit Gruppen gemäß §275</summary>
    [Serializable]
    public class CompetitionInGroupsWithWinningRound : RuleTemplateBase
    {
        /// <summary>Paragraph</summary>
        public override string Paragraph => "§275";
        /// <summary>Name</summary>
        public override string Name => "Competition in Groups with Winning Round";

        /// <summary>Erzeugt das konkrete Bewerb</summary>
        public override Exchange.Competition ToCompetition()
        {
            Exchange.Competition klasse = base.ToCompetition();
            klasse.Settings.Type = ClassTypes.CompetitionInGroups;
            // The qualifying round keeps the helper's default name "Round".
            TableA.CreateARound(klasse, true);
            // isJumpOff is false, so the round is not flagged as a jump-off even though jumpOffNr
            // is 1. The helper's name "Round" is overwritten right away.
            TableA.CreateARound(klasse, true, false, 1).Name = "Winning Round";
            return klasse;
        }
    }
}
