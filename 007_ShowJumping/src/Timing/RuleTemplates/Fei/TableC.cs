/*
 * Defines the Table C template and its static CreateCRound helper. Other templates also use that
 * helper to get Table C rounds, which never tiebreak against the clock. ToCompetition creates a
 * main round followed by CountJumpOffs jump-offs.
 */
using ShowJumping.Timing.Competition;
using ShowJumping.Timing.Exchange;
using System;

namespace ShowJumping.Timing.RuleTemplates.Fei
{
    /// <summary>Artikel 239 Tabelle C</summary>
    [Serializable]
    public class TableC : RuleTemplateBase
    {
        /// <summary>Anzahl Stechenrunden (0-2)</summary>
        public int CountJumpOffs { get; set; }

        /// <summary>CTor</summary>
        public TableC() { }
        /// <summary>CTor</summary>
        public TableC(int countJumpOffs) : this()
        { CountJumpOffs = countJumpOffs; }

        /// <summary>Paragraph</summary>
        public override string Paragraph => "§239";
        /// <summary>Name</summary>
        public override string Name => "Table C";

        /// <summary>Erzeugt das konkrete Bewerb mit simpler Runde</summary>
        public override Exchange.Competition ToCompetition()
        {
            Exchange.Competition klasse = base.ToCompetition();
            klasse.Settings.Type = ClassTypes.Standard;
            CreateCRound(klasse);
            for (int i = 0; i < CountJumpOffs; i++)
                CreateCRound(klasse, true, i + 1).Settings.AdvancementFromPreviousRound = Advancements.TiedForFirstPlace;
            return klasse;
        }

        /// <summary>
        /// The jump-off flag sets the name, the default faults and the round's IsJumpOff.
        /// </summary>
        internal static Round CreateCRound(Exchange.Competition klasse, bool isJumpOff = false, int jumpOffNr = 0)
        {
            // Unlike TableA.CreateARound, no time penalty settings are applied here.
            Round runde = CreateNewRound(klasse);
            // Produces "Round Table C" for a normal round and, for example, "JumpOff1 Table C" for
            // jump-off 1, with no space before the number.
            runde.Name = $"{(isJumpOff ? $"JumpOff{ jumpOffNr}" : "Round")} Table C";
            runde.Settings.Table = Tables.TableC;
            runde.Settings.IsJumpOff = isJumpOff;
            runde.Settings.Tiebreaking = Tiebreakings.None;
            // A jump-off gets 3 default faults, and every other round gets 4.
            runde.Settings.DefaultFaults = isJumpOff ? 3 : 4;
            return runde;
        }
    }
}
