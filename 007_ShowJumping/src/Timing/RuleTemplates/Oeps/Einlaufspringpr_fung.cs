/*
 * Builds a standard competition with a single round from TableA.CreateA1Round, renamed to the
 * template's Name, so it keeps Table A scoring, no tiebreak and 0.25 time penalty points.
 */
using System;

namespace ShowJumping.Timing.RuleTemplates.Oeps
{
  [Serializable]
  public class Einlaufspringprüfung : RuleTemplateBase
  {
    public Einlaufspringprüfung()
    {
    }

    public override string Paragraph => "§218";

    public override string Name => "Einlaufspringprüfung";

    public override ShowJumping.Timing.Exchange.Competition ToCompetition()
    {
      var competition = base.ToCompetition();
      competition.Settings.Type = Competition.ClassTypes.Standard;
      var round = TableA.CreateA1Round(competition);
      round.Name = Name;

      return competition;
    }
  }
}
