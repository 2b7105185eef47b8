/*
 * Builds a knockout class with at least four rounds, each either a Table C round or a Table A
 * round against the clock. Rounds are created starting from the final and reversed at the end, so
 * the earliest stage comes first.
 */
using ShowJumping.Timing.Competition;
using ShowJumping.Timing.Exchange;
using System;

namespace ShowJumping.Timing.RuleTemplates.Fei
{
    /// <summary>Knockout Competition gemäß §272</summary>
    [Serializable]
    public class KnockoutCompetition : RuleTemplateBase
    {
        /// <summary>Tabelle C statt Tabelle A verwenden</summary>
        public bool UseTabelCInsteadOfTableA { get; set; }
        /// <summary>Anzahl Runden</summary>
        public int CountRounds { get; set; }

        /// <summary>CTor</summary>
        public KnockoutCompetition() { }

        /// <summary>Paragraph</summary>
        public override string Paragraph => "§272";
        /// <summary>Name</summary>
        public override string Name => "Knockout Competition";
        /// <summary>Verfügbar</summary>
        public override bool Available => true;

        /// <summary>Erzeugt das konkrete Bewerb mit mindestens 4 Runden</summary>
        public override Exchange.Competition ToCompetition()
        {
            Exchange.Competition klasse = base.ToCompetition();
            klasse.Settings.Type = ClassTypes.Knockout;
            // CountRounds below 4, including 0 or negative values, still produces four rounds.
            for (int i = 0; i < Math.Max(4, CountRounds); i++)
            {
                Round runde;
                string name = "";
                // Only the first four indices get a name. Any extra rounds from a higher
                // CountRounds keep an empty name.
                switch (i)
                {
                    case 0: name = "Final"; break;
                    case 1: name = "Semi Finals"; break;
                    case 2: name = "Quarter Finals"; break;
                    case 3: name = "Round of 16"; break;
                }
                if (UseTabelCInsteadOfTableA)
                    runde = TableC.CreateCRound(klasse);
                else
                    runde = TableA.CreateARound(klasse, true);
                // Overwrites the name the table helper gave, including with an empty string for
                // extra rounds.
                runde.Name = name;
            }
            // Creation order is Final, Semi Finals, Quarter Finals, Round of 16. With CountRounds
            // 5 a fifth unnamed round follows, and Reverse on Rounds puts that unnamed round first
            // and the Final last.
            klasse.Rounds.Reverse();
            return klasse;
        }
    }
}
