/*
 * Builds a style-judged competition with first and second drop penalties of 0.5 and 1, and a
 * single points-table round from CreateCRound.
 */
using System;

namespace ShowJumping.Timing.RuleTemplates.Oeps
{
  [Serializable]
  public class Springpferdeprüfung : RuleTemplateBase
  {
    public Springpferdeprüfung()
    {
    }

    public override string Paragraph => "§203.3";

    public override string Name => "Springpferdeprüfung";

    public override ShowJumping.Timing.Exchange.Competition ToCompetition()
    {
      var competition = base.ToCompetition();
      competition.Settings.Type = Competition.ClassTypes.JudgeStyle;
      competition.Settings.FirstDropPenalties = .5m;
      competition.Settings.SecondDropPenalties = 1;
      CreateCRound(competition);

      return competition;
    }

    /// <summary>
    /// Appends a round named "Springpferdeprüfung" with no tiebreak, 0.5 default faults and 0.1
    /// penalty points per time unit. Unlike the TableA helpers, it leaves IsJumpOff untouched.
    /// </summary>
    internal static ShowJumping.Timing.Exchange.Round CreateCRound(ShowJumping.Timing.Exchange.Competition klasse)
    {
      var stage = CreateNewRound(klasse);
      stage.Name = "Springpferdeprüfung";
      stage.Settings.Table = Competition.Tables.Points;
      stage.Settings.Tiebreaking = Competition.Tiebreakings.None;
      stage.Settings.DefaultFaults = .5m;
      stage.Settings.TimePenaltyUnit = new evdaro.Competition.Time(10000);
      stage.Settings.TimePenaltyPoints = .1m;
      return stage;
    }
  }
}
