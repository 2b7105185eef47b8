/*
 * Builds a relay class made of one Table A round against the clock, marked with the Stafette class
 * type. ToCompetition does not read CountMembers.
 */
using ShowJumping.Timing.Competition;
using ShowJumping.Timing.Exchange;
using System;

namespace ShowJumping.Timing.RuleTemplates.Fei
{
    /// <summary>Stafettenspringprüfung gemäß §268</summary>
    [Serializable]
    public class RelayCompetition : RuleTemplateBase
    {
        /// <summary>Anzahl Mitglieder (in Klasse geben die Paare eines Vereins an)</summary>
        public int CountMembers { get; set; }

        /// <summary>CTor</summary>
        public RelayCompetition() { }

        /// <summary>CTor</summary>
        public RelayCompetition(int countMembers) : this()
        { CountMembers = countMembers; }

        /// <summary>Paragraph</summary>
        public override string Paragraph => "§268";
        /// <summary>Name</summary>
        public override string Name => "Relay Competition";

        /// <summary>Erzeugt das konkrete Bewerb mit einer Runde</summary>
        public override Exchange.Competition ToCompetition()
        {
            Exchange.Competition klasse = base.ToCompetition();
            // The Stafette type is set on the class, while the round itself stays a plain Table A
            // round.
            klasse.Settings.Type = ClassTypes.Stafette;
            CreateRound(klasse, false);
            return klasse;
        }

        /// <summary>
        /// Called only with isJumpOff false, and it renames the round from "Round" to Name.
        /// </summary>
        private Round CreateRound(Exchange.Competition klasse, bool isJumpOff)
        {
            Round runde = TableA.CreateARound(klasse, true, isJumpOff);
            runde.Name = Name;
            return runde;
        }
    }
}
