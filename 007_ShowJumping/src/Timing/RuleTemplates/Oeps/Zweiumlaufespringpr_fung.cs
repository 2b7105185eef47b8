/*
 * Builds a two-round competition from two A2 rounds, where the second admits all valid finishers.
 * UseTimeAddition chooses the ranking: aggregate penalties first, then aggregate runtime when set,
 * or second-round runtime when not.
 */
using ShowJumping.Timing.Competition;
using ShowJumping.Timing.Exchange;
using System;
using evdaro.Competition;

namespace ShowJumping.Timing.RuleTemplates.Oeps
{
  [Serializable]
  public class ZweiUmläufespringprüfung : RuleTemplateBase
  {
    public bool UseTimeAddition { get; set; }

    public ZweiUmläufespringprüfung()
    {
    }

    public ZweiUmläufespringprüfung(bool useTimeAddition)
    {
      UseTimeAddition = useTimeAddition;
    }

    public override string Paragraph => "§225";
    
    public override string Name => "Springprüfung mit zwei Umläufen";

    public override Exchange.Competition ToCompetition()
    {
      var competition = base.ToCompetition();
      competition.Settings.Type = ClassTypes.TwoRounds;
      if (UseTimeAddition)
        competition.Settings.TwoRoundsRankingType = TwoRoundsRankingTypes.AggregatePenalties_AggregateRuntime;
      else
        competition.Settings.TwoRoundsRankingType = TwoRoundsRankingTypes.AggregatePenalties_SecondRoundRuntime;

      var round = TableA.CreateA2Round(competition);
      round.Name = "1. Umlauf";
      // Created with isJumpOff false, so this round keeps 0.25 time penalty points and is named
      // "Umlauf A2" until it is renamed below.
      round = TableA.CreateA2Round(competition);
      round.Name = "2. Umlauf";
      round.Settings.AdvancementFromPreviousRound = Advancements.AllValidFinishers;

      return competition;
    }
  }
}
