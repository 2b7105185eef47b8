/*
 * Builds a single points round for TopScore. It starts from a Table A round against the clock,
 * adds CountObstacles obstacles, and sets the default joker points to 200.
 */
using ShowJumping.Timing.Competition;
using ShowJumping.Timing.Exchange;
using System;

namespace ShowJumping.Timing.RuleTemplates.Fei
{
    /// <summary>TopScore Competition gemäß §270</summary>
    [Serializable]
    public class TopScoreCompetition : RuleTemplateBase
    {
        /// <summary>
        /// Number of obstacles added to the round, numbered from 1. Zero or a negative value adds
        /// none.
        /// </summary>
        public int CountObstacles { get; set; }

        /// <summary>CTor</summary>
        public TopScoreCompetition() { }

        /// <summary>CTor</summary>
        public TopScoreCompetition(int countObstacles) : this()
        { CountObstacles = countObstacles; }

        /// <summary>Paragraph</summary>
        public override string Paragraph => "§270";
        /// <summary>Name</summary>
        public override string Name => "TopScore Competition";

        /// <summary>Erzeugt das konkrete Bewerb mit einer Runde</summary>
        public override Exchange.Competition ToCompetition()
        {
            Exchange.Competition klasse = base.ToCompetition();
            klasse.Settings.Type = ClassTypes.Standard;
            CreateRound(klasse, false);
            return klasse;
        }

        /// <summary>
        /// Called only with isJumpOff false. Name replaces the helper's "Round".
        /// </summary>
        private Round CreateRound(Exchange.Competition klasse, bool isJumpOff)
        {
            Round runde = TableA.CreateARound(klasse, true, isJumpOff);
            runde.Name = Name;
            // Set after CreateARound, because that helper sets the table to Table A. The Table A
            // time penalty defaults stay on the round.
            runde.Settings.Table = Tables.Points;
            for (int i = 0; i < CountObstacles; i++)
                Oeps.Punktespringprüfung.CreateObstacle(i + 1, 0, runde);
            runde.Settings.DefaultJokerPoints = 200;
            return runde;
        }
    }
}
