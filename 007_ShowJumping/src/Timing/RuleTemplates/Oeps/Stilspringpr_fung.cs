/*
 * Builds a style-judged competition like Springpferdeprüfung, with the same drop penalties. Its
 * round breaks ties by difference to the ideal time, which it takes from IdealTime. IdealTime has
 * a public setter, so RuleTemplateHelper.GetCompetitionProperties lists it for editing before
 * ToCompetition runs.
 */
using System;

namespace ShowJumping.Timing.RuleTemplates.Oeps
{
  [Serializable]
  public class Stilspringprüfung : RuleTemplateBase
  {
    public evdaro.Competition.Time IdealTime { get; set; }

    public Stilspringprüfung()
    {
      // Zero means no ideal time until one is entered; the round reads its value.
      IdealTime = new evdaro.Competition.Time();
    }

    public Stilspringprüfung(evdaro.Competition.Time idealTime)
    {
      IdealTime = idealTime;
    }

    public override string Paragraph => "§204.4";

    public override string Name => "Stilspringprüfung";

    public override ShowJumping.Timing.Exchange.Competition ToCompetition()
    {
      var competition = base.ToCompetition();
      competition.Settings.Type = Competition.ClassTypes.JudgeStyle;
      competition.Settings.FirstDropPenalties = .5m;
      competition.Settings.SecondDropPenalties = 1;
      var round = CreateCRound(competition);
      // Copied after CreateCRound, so the round gets the value IdealTime holds when ToCompetition
      // runs. Later assignments to IdealTime do not reach this round.
      round.Settings.IdealTime = IdealTime;

      return competition;
    }

    internal static ShowJumping.Timing.Exchange.Round CreateCRound(ShowJumping.Timing.Exchange.Competition klasse)
    {
      var stage = CreateNewRound(klasse);
      stage.Name = "Stilspringprüfung/Springpferdeprüfung";
      stage.Settings.Table = Competition.Tables.Points;
      stage.Settings.Tiebreaking = Competition.Tiebreakings.DifferenceToIdealtime;
      stage.Settings.DefaultFaults = .5m;
      stage.Settings.TimePenaltyUnit = new evdaro.Competition.Time(10000);
      stage.Settings.TimePenaltyPoints = .1m;
      return stage;
    }
  }
}
