/*
 * Builds a single points round for the take-your-own-line format. It adds CountObstacles obstacles
 * and sets the default joker points to 200.
 */
using ShowJumping.Timing.Competition;
using ShowJumping.Timing.Exchange;
using System;

namespace ShowJumping.Timing.RuleTemplates.Fei
{
    /// <summary>Take-your-own-line Competition gemäß §271</summary>
    [Serializable]
    public class TakeYourOwnLineCompetition : RuleTemplateBase
    {
        /// <summary>
        /// Number of obstacles added to the round, numbered from 1. Zero or a negative value adds
        /// none.
        /// </summary>
        public int CountObstacles { get; set; }

        /// <summary>CTor</summary>
        public TakeYourOwnLineCompetition() { }

        /// <summary>CTor</summary>
        public TakeYourOwnLineCompetition(int countObstacles) : this()
        { CountObstacles = countObstacles; }

        /// <summary>Paragraph</summary>
        public override string Paragraph => "§271";
        /// <summary>Name</summary>
        public override string Name => "Take-your-own-line Competition";

        /// <summary>Erzeugt das konkrete Bewerb mit einer Runde</summary>
        public override Exchange.Competition ToCompetition()
        {
            Exchange.Competition klasse = base.ToCompetition();
            // A standard class; the round is built on Table C and then switched to points.
            klasse.Settings.Type = ClassTypes.Standard;
            CreateRound(klasse, false);
            return klasse;
        }

        /// <summary>
        /// Called only with isJumpOff false, so the Table C helper gives 4 default faults and no
        /// clock tiebreaking. The helper's name is replaced by Name.
        /// </summary>
        private Round CreateRound(Exchange.Competition klasse, bool isJumpOff)
        {
            Round runde = TableC.CreateCRound(klasse, isJumpOff);
            runde.Name = Name;
            // Must come after CreateCRound, because that helper sets the table to Table C.
            runde.Settings.Table = Tables.Points;
            for (int i = 0; i < CountObstacles; i++)
                Oeps.Punktespringprüfung.CreateObstacle(i + 1, 0, runde);
            runde.Settings.DefaultJokerPoints = 200;
            return runde;
        }
    }
}
