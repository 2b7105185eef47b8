/*
 * Builds a two-phase competition ranked by the second phase, then the first, with
 * TwoPhasesAllowWithPenaltiesToSecondPhase turned off. Phase one is an A2 round.
 * UseTableCForSecondPhase chooses whether phase two is a Table C round or an A2 jump-off, and both
 * kinds then receive the same overrides.
 */
using ShowJumping.Timing.Competition;
using ShowJumping.Timing.Exchange;
using System;
using evdaro.Competition;

namespace ShowJumping.Timing.RuleTemplates.Oeps
{
  [Serializable]
  public class ZweiPhasenspringprüfung : RuleTemplateBase
  {
    public bool UseTableCForSecondPhase { get; set; }

    public ZweiPhasenspringprüfung()
    {
    }

    public override string Paragraph => "§220";

    public override string Name => "Zwei-Phasenspringprüfung";

    public override Exchange.Competition ToCompetition()
    {
      var competition = base.ToCompetition();
      competition.Settings.Type = Competition.ClassTypes.TwoPhase;
      competition.Settings.TwoPhasesRankingType = Competition.TwoPhasesRankingTypes.SecondPhase_FirstPhase;
      competition.Settings.TwoPhasesAllowWithPenaltiesToSecondPhase = false;
      var round = TableA.CreateA2Round(competition);
      round.Name = "1. Phase";
      // round is reassigned here, so the settings below touch only the second-phase round.
      if (UseTableCForSecondPhase)
        round = TableC.CreateCRound(competition);
      else
        round = TableA.CreateA2Round(competition, true);

      round.Name = "2. Phase";
      round.Settings.Countdown = new Time();
      round.Settings.AdvancementFromPreviousRound = Competition.Advancements.SamePenaltiesAsLeader;
      round.Settings.StartingOrder = Competition.StartingOrders.Same;
      // The A2 jump-off helper set 1 point per unit, so this restores 0.25, which the Table C
      // round already had.
      round.Settings.TimePenaltyPoints = .25m;
      round.Settings.TimePenaltyUnit = new evdaro.Competition.Time(10000);
      return competition;
    }
  }
}
