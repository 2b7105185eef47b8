/*
 * Builds the fault-and-out setup. It creates one Table A round against the clock and, if JumpOff
 * is set, a second round flagged as a jump-off. Each round is given CountObstacles obstacles
 * through the Oeps helper.
 */
using ShowJumping.Timing.Competition;
using ShowJumping.Timing.Exchange;
using System;

namespace ShowJumping.Timing.RuleTemplates.Fei
{
    /// <summary>Fault-and-Out Competition gemäß §266</summary>
    [Serializable]
    public class FaultAndOutCompetition : RuleTemplateBase
    {
        /// <summary>Anzahl Hindernisse</summary>
        public int CountObstacles { get; set; }
        /// <summary>Mit Stechen</summary>
        public bool JumpOff { get; set; }

        /// <summary>CTor</summary>
        public FaultAndOutCompetition() { }

        /// <summary>CTor</summary>
        public FaultAndOutCompetition(int countObstacles, bool jumpOff) : this()
        { CountObstacles = countObstacles; JumpOff = jumpOff; }

        /// <summary>Paragraph</summary>
        public override string Paragraph => "§266";
        /// <summary>Name</summary>
        public override string Name => "Fault-and-Out Competition";

        /// <summary>Erzeugt das konkrete Bewerb mit simpler Runde</summary>
        public override Exchange.Competition ToCompetition()
        {
            Exchange.Competition klasse = base.ToCompetition();
            klasse.Settings.Type = ClassTypes.Standard;
            // The main round has to be created before the optional jump-off so the rounds keep
            // their riding order.
            CreateRound(klasse, false);
            if (JumpOff)
                CreateRound(klasse, true);
            return klasse;
        }

        /// <summary>
        /// Used for both rounds. The jump-off is created with jumpOffNr 0, and both rounds end up
        /// named Name, replacing the helper's defaults.
        /// </summary>
        private Round CreateRound(Exchange.Competition klasse, bool isJumpOff)
        {
            Round runde = TableA.CreateARound(klasse, true, isJumpOff);
            runde.Name = Name;
            // Each round gets its own full set of obstacles numbered from 1, each created with 2
            // as the second argument.
            for (int i = 0; i < CountObstacles; i++)
                Oeps.Punktespringprüfung.CreateObstacle(i + 1, 2, runde);
            return runde;
        }
    }
}
