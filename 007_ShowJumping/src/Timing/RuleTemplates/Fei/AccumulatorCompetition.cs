/*
 * Builds the single-round setup for the accumulator format. It starts from a Table A round against
 * the clock, switches the round to the points table, and adds CountObstacles obstacles. It then
 * sets the round's default joker points from that obstacle count.
 */
using ShowJumping.Timing.Competition;
using ShowJumping.Timing.Exchange;
using System;

namespace ShowJumping.Timing.RuleTemplates.Fei
{
    /// <summary>Accumulator Competition gemäß §269</summary>
    [Serializable]
    public class AccumulatorCompetition : RuleTemplateBase
    {
        /// <summary>
        /// Number of obstacles that CreateRound adds. It also drives the joker default: 6 obstacles
        /// give 12 joker points. Zero or a negative value adds no obstacles.
        /// </summary>
        public int CountObstacles { get; set; }

        /// <summary>CTor</summary>
        public AccumulatorCompetition() { }

        /// <summary>CTor</summary>
        public AccumulatorCompetition(int countObstacles) : this()
        { CountObstacles = countObstacles; }

        /// <summary>Paragraph</summary>
        public override string Paragraph => "§269";
        /// <summary>Name</summary>
        public override string Name => "Accumulator Competition";

        /// <summary>Erzeugt das konkrete Bewerb mit einer Runde</summary>
        public override Exchange.Competition ToCompetition()
        {
            Exchange.Competition klasse = base.ToCompetition();
            klasse.Settings.Type = ClassTypes.Standard;
            CreateRound(klasse, false);
            return klasse;
        }

        /// <summary>
        /// Only ever called with isJumpOff false here. Any jump-off name from TableA.CreateARound
        /// is replaced by Name.
        /// </summary>
        private Round CreateRound(Exchange.Competition klasse, bool isJumpOff)
        {
            Round runde = TableA.CreateARound(klasse, true, isJumpOff);
            runde.Name = Name;
            // Must come after CreateARound, because that helper sets the table to Table A.
            runde.Settings.Table = Tables.Points;
            for (int i = 0; i < CountObstacles; i++)
                Oeps.Punktespringprüfung.CreateObstacle(i + 1, i + 1, runde);
            runde.Settings.DefaultJokerPoints = CountObstacles * 2;
            return runde;
        }
    }
}
