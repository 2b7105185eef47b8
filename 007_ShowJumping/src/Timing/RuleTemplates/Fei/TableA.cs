/*
 * Defines the Table A template and its static CreateARound helper. The other templates call that
 * helper to get a round preset with Table A faults, time penalties and clock mode, and then
 * override its name or settings. ToCompetition creates one main round plus CountJumpOffs
 * jump-offs, all using the same clock mode. Paragraph is derived from AgainstTheClock and
 * CountJumpOffs.
 */
using evdaro.Competition;
using ShowJumping.Timing.Competition;
using ShowJumping.Timing.Exchange;
using System;

namespace ShowJumping.Timing.RuleTemplates.Fei
{
    /// <summary>Artikel 238.1 und 238.2 Tabelle A</summary>
    [Serializable]
    public class TableA : RuleTemplateBase
    {
        /// <summary>Artikel 238.2a (nicht zukreuzen)</summary>
        public bool AgainstTheClock { get; set; }
        /// <summary>Anzahl Stechenrunden (0-2)</summary>
        public int CountJumpOffs { get; set; }

        /// <summary>CTor</summary>
        public TableA() { }
        /// <summary>CTor</summary>
        public TableA(bool againstTheClock, int countJumpOffs) : this()
        { AgainstTheClock = againstTheClock; CountJumpOffs = countJumpOffs; }

        /// <summary>Paragraph</summary>
        public override string Paragraph { get { return AgainstTheClock ? "§238 " + (CountJumpOffs == 1 ? "2.2" : "2.1.1") : "§238 " + (CountJumpOffs == 1 ? "1.2" : "1.1"); } }
        /// <summary>Name</summary>
        public override string Name => "Table A";

        /// <summary>Erzeugt das konkrete Bewerb mit simpler Runde</summary>
        public override Exchange.Competition ToCompetition()
        {
            Exchange.Competition klasse = base.ToCompetition();
            klasse.Settings.Type = ClassTypes.Standard;
            CreateARound(klasse, AgainstTheClock);
            // Jump-offs inherit AgainstTheClock from the main round and are numbered from 1. Only
            // riders with the leader's penalties advance to them.
            for (int i = 0; i < CountJumpOffs; i++)
                CreateARound(klasse, AgainstTheClock, true, i + 1).Settings.AdvancementFromPreviousRound = Advancements.SamePenaltiesAsLeader;
            return klasse;
        }

        /// <summary>
        /// CreateNewRound from the base class supplies the round for klasse, and this method sets
        /// the shared defaults. Callers that need another table, name or tiebreaking have to
        /// overwrite them after this call returns.
        /// </summary>
        internal static Round CreateARound(Exchange.Competition klasse, bool againstTheClock, bool isJumpOff = false, int jumpOffNr = 0)
        {
            Round runde = CreateNewRound(klasse);
            // For example, jumpOffNr 2 gives "JumpOff 2", while normal rounds are all named
            // "Round".
            runde.Name = isJumpOff ? $"JumpOff {jumpOffNr}" : "Round";
            runde.Settings.Table = Tables.TableA;
            runde.Settings.IsJumpOff = isJumpOff;
            runde.Settings.Tiebreaking = againstTheClock ? Tiebreakings.AgainstTheClock : Tiebreakings.None;
            // Default faults of 4 and one penalty point per time penalty unit. The unit is a Time
            // of 10000 at tenth-second precision.
            runde.Settings.DefaultFaults = 4;
            runde.Settings.TimePenaltyUnit = new Time(10000, Precision.p1_10);
            runde.Settings.TimePenaltyPoints = 1M;
            return runde;
        }
    }
}
