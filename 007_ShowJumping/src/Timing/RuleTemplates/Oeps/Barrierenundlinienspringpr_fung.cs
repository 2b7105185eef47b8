/*
 * Builds a standard competition with one Table A round that has no tiebreak and is renamed to the
 * template's Name, followed by four jump-off rounds. Each jump-off admits only riders tied for
 * first place, and every round hides the running time.
 */
using ShowJumping.Timing.Competition;
using ShowJumping.Timing.Exchange;
using System;
using evdaro.Competition;

namespace ShowJumping.Timing.RuleTemplates.Oeps
{
  [Serializable]
  public class BarrierenLinienspringprüfung : RuleTemplateBase
  {
    public BarrierenLinienspringprüfung()
    {
    }

    public override string Paragraph => "§223";
    
    public override string Name => "Barrieren- und Linienspringprüfung";

    public override Exchange.Competition ToCompetition()
    {
      var competition = base.ToCompetition();
      competition.Settings.Type = Competition.ClassTypes.Standard;
      var round = TableA.CreateA1Round(competition);
      round.Name = Name;
      round.Settings.HideRunningTime = true;
      // The loop runs a fixed four times, giving "1. Stechen A1" to "4. Stechen A1". Being
      // jump-offs, these rounds charge 1 time penalty point per unit instead of 0.25.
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
