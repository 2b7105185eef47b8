/*
 * Builds a Table C competition: one main round plus CountJumpOffs jump-offs, each open to riders
 * tied for first place. ZweiPhasenspringprüfung also calls CreateCRound for its second phase.
 */
using ShowJumping.Timing.Exchange;
using System;

namespace ShowJumping.Timing.RuleTemplates.Oeps
{
  [Serializable]
  public class TableC : RuleTemplateBase
  {
    public int CountJumpOffs { get; set; }

    public TableC()
    {
    }

    public TableC(int countJumpOffs)
    {
      CountJumpOffs = countJumpOffs;
    }

    public override string Paragraph => "§204.3";

    public override string Name => "Richtverfahren C (Zeitspringen)";

    public override Exchange.Competition ToCompetition()
    {
      var competition = base.ToCompetition();
      competition.Settings.Type = Competition.ClassTypes.Standard;
      CreateCRound(competition);
      // CountJumpOffs 2 gives "Umlauf C", "1. Stechen C" and "2. Stechen C". A count of zero or
      // below gives only the main round.
      for (int i = 0; i < CountJumpOffs; i++)
      {
        var round = CreateCRound(competition, true, i + 1);
        round.Settings.AdvancementFromPreviousRound = Competition.Advancements.TiedForFirstPlace;
      }

      return competition;
    }

    internal static Round CreateCRound(Exchange.Competition klasse, bool isJumpOff = false, int jumpOffNr = 0)
    {
      var stage = CreateNewRound(klasse);
      stage.Name = ((isJumpOff ? jumpOffNr + ". Stechen" : "Umlauf") + " C");
      stage.Settings.IsJumpOff = isJumpOff;
      stage.Settings.Table = Competition.Tables.TableC;
      stage.Settings.Tiebreaking = Competition.Tiebreakings.None;
      stage.Settings.DefaultFaults = 4;
      stage.Settings.TimePenaltyUnit = new evdaro.Competition.Time(10000);
      // Unlike the TableA helpers, the 0.25 time penalty points apply in jump-offs too.
      stage.Settings.TimePenaltyPoints = .25m;
      return stage;
    }
  }
}
