/*
 * Builds a single Table A round against the clock for hit-and-hurry. It adds CountObstacles
 * obstacles to that round.
 */
using ShowJumping.Timing.Competition;
using ShowJumping.Timing.Exchange;
using System;

namespace ShowJumping.Timing.RuleTemplates.Fei
{
    /// <summary>Hit-and-Hurry Competition gemäß §267</summary>
    [Serializable]
    public class HitAndHurryCompetition : RuleTemplateBase
    {
        /// <summary>Anzahl Hindernisse</summary>
        public int CountObstacles { get; set; }

        /// <summary>CTor</summary>
        public HitAndHurryCompetition() { }

        /// <summary>CTor</summary>
        public HitAndHurryCompetition(int countObstacles) : this()
        { CountObstacles = countObstacles; }

        /// <summary>Paragraph</summary>
        public override string Paragraph => "§267";
        /// <summary>Name</summary>
        public override string Name => "Hit-and-Hurry Competition";

        /// <summary>Erzeugt das konkrete Bewerb mit einer Runde</summary>
        public override Exchange.Competition ToCompetition()
        {
            Exchange.Competition klasse = base.ToCompetition();
            klasse.Settings.Type = ClassTypes.Standard;
            // isJumpOff is false, so only a normal round exists and no jump-off is created.
            CreateRound(klasse, false);
            return klasse;
        }

        /// <summary>
        /// Unlike the points-based templates, the round keeps the Table A setting from the helper
        /// and gets no joker default.
        /// </summary>
        private Round CreateRound(Exchange.Competition klasse, bool isJumpOff)
        {
            Round runde = TableA.CreateARound(klasse, true, isJumpOff);
            runde.Name = Name;
            for (int i = 0; i < CountObstacles; i++)
                Oeps.Punktespringprüfung.CreateObstacle(i + 1, 2, runde);
            return runde;
        }
    }
}
