/*
 * Builds a standard competition with one A2 round that is renamed to the template's Name and
 * switched to the points table. It has 15 default joker points, and ties are broken against the
 * clock.
 */
using ShowJumping.Timing.Competition;
using ShowJumping.Timing.Exchange;
using System;

namespace ShowJumping.Timing.RuleTemplates.Oeps
{
  [Serializable]
  public class Risikospringprüfung : RuleTemplateBase
  {
    public Risikospringprüfung()
    {
    }

    public override string Paragraph => "§221";

    public override string Name => "Risikospringprüfung";

    public override ShowJumping.Timing.Exchange.Competition ToCompetition()
    {
      var competition = base.ToCompetition();
      competition.Settings.Type = Competition.ClassTypes.Standard;
      var round = TableA.CreateA2Round(competition);
      round.Name = Name;
      // Set after CreateA2Round, so these values replace the Table A setting that the helper
      // wrote.
      round.Settings.Table = Competition.Tables.Points;
      round.Settings.DefaultJokerPoints = 15;
      round.Settings.Tiebreaking = Competition.Tiebreakings.AgainstTheClock;

      return competition;
    }
  }
}
