using ShowJumping.Timing.Competition;
using ShowJumping.Timing.Exchange;
using System;

namespace ShowJumping.Timing.RuleTemplates.Oeps
{
    /// <summary>Stafettenspringprüfung gemäß §231</summary>
    [Serializable]
    public class Stafettenspringprüfung : RuleTemplateBase
    {
        /// <summary>Tabelle C wählen (sonst Tabelle A)</summary>
        public bool UseTableC { get; set; }
        /// <summary>Anzahl Mitglieder (in Klasse geben die Paare eines Vereins an)</summary>
        public int CountMembers { get; set; }

        /// <summary>CTor</summary>
        public Stafettenspringprüfung() { }

        /// <summary>CTor</summary>
        public Stafettenspringprüfung(bool useTableC, int countMembers) : this()
        { UseTableC = useTableC; CountMembers = countMembers; }

        /// <summary>Paragraph</summary>
        public override string Paragraph => "§231";
        /// <summary>Name</summary>
        public override string Name => "Stafettenspringprüfung";

        /// <summary>Erzeugt das konkrete Bewerb mit einer Runde</summary>
        public override Exchange.Competition ToCompetition()
        {
            // The base class supplies the class object; this method only adds the relay type and a
            // single round.
            Exchange.Competition klasse = base.ToCompetition();
            klasse.Settings.Type = ClassTypes.Stafette;
            // The round is built with its jump-off flag off and number 0, whichever table is
            // chosen, so this template always has exactly one round.
            Exchange.Round runde = UseTableC ? TableC.CreateCRound(klasse, false, 0) : TableA.CreateA2Round(klasse, false, 0);
            runde.Name = Name;
            // The team size is stored on the round, not on the class, so a zero here passes
            // through unchanged.
            runde.Settings.TeamMembersCount = CountMembers;
            return klasse;
        }
    }
}
