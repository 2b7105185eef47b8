/*
 * Builds a standard competition with one round from TableA.CreateA2Round, renamed to the
 * template's Name, so equal penalties are separated against the clock. No jump-off rounds are
 * added.
 */
using ShowJumping.Timing.Competition;
using ShowJumping.Timing.Exchange;
using System;

namespace ShowJumping.Timing.RuleTemplates.Oeps
{
  [Serializable]
  public class Kombinationsspringprüfung : RuleTemplateBase
  {
    public Kombinationsspringprüfung()
    {
    }

    public override string Paragraph => "§224";
    
    public override string Name => "Springprüfung über Kombinationen";

    public override ShowJumping.Timing.Exchange.Competition ToCompetition()
    {
      var competition = base.ToCompetition();
      competition.Settings.Type = Competition.ClassTypes.Standard;
      var round = TableA.CreateA2Round(competition);
      round.Name = Name;

      return competition;
    }
  }
}
