/*
 * Builds a standard competition from an A1 round renamed to the template's Name, plus four A1
 * jump-offs that each admit riders tied for first place. Running time is hidden in every round.
 */
using ShowJumping.Timing.Competition;
using ShowJumping.Timing.Exchange;
using System;
using evdaro.Competition;

namespace ShowJumping.Timing.RuleTemplates.Oeps
{
  [Serializable]
  public class Mächtigkeitsspringprüfung : RuleTemplateBase
  {
    public Mächtigkeitsspringprüfung()
    {
    }

    public override string Paragraph => "§222";
    
    public override string Name => "Mächstigkeitsspringprüfung";

    public override ShowJumping.Timing.Exchange.Competition ToCompetition()
    {
      var competition = base.ToCompetition();
      competition.Settings.Type = Competition.ClassTypes.Standard;
      var round = TableA.CreateA1Round(competition);
      round.Name = Name;
      round.Settings.HideRunningTime = true;
      // Creates "1. Stechen A1" through "4. Stechen A1" in order. Each round's jump-off flag gives
      // it 1 time penalty point per unit, where the main round has 0.25.
      for (int i = 0; i < 4; i++)
      {
        var roundJumpOff = TableA.CreateA1Round(competition, true, i + 1);
        roundJumpOff.Settings.AdvancementFromPreviousRound = Competition.Advancements.TiedForFirstPlace;
        roundJumpOff.Settings.HideRunningTime = true;
      }

      return competition;
    }
  }
}
