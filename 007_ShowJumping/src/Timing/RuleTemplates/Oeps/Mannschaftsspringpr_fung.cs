/*
 * Builds a team competition from an A1 round renamed to the template's Name. When SecondRound is
 * set, it adds an A2 round with advancement All. CountMembers is copied into each round's
 * TeamMembersCount.
 */
using ShowJumping.Timing.Competition;
using ShowJumping.Timing.Exchange;
using System;

namespace ShowJumping.Timing.RuleTemplates.Oeps
{
  [Serializable]
  public class Mannschaftsspringprüfung : RuleTemplateBase
  {
    public bool SecondRound { get; set; }

    public int CountMembers { get; set; }

    /// <summary>
    /// RuleTemplateHelper.GetRuleTemplates builds templates through this constructor, so they start
    /// with SecondRound false and CountMembers 0 until these are set through their public setters.
    /// </summary>
    public Mannschaftsspringprüfung()
    {
    }

    public Mannschaftsspringprüfung(bool secondRound, int countMembers)
    {
      SecondRound = secondRound;
      CountMembers = countMembers;
    }

    public override string Paragraph => "§230";
    
    public override string Name => "Mannschaftsspringprüfung";

    public override Exchange.Competition ToCompetition()
    {
      var competition = base.ToCompetition();
      competition.Settings.Type = ClassTypes.Team;
      var round = TableA.CreateA1Round(competition);
      round.Name = Name;
      round.Settings.TeamMembersCount = CountMembers;
      if (SecondRound)
      {
        var roundA2 = TableA.CreateA2Round(competition);
        roundA2.Settings.TeamMembersCount = CountMembers;
        roundA2.Settings.AdvancementFromPreviousRound = Competition.Advancements.All;
      }

      return competition;
    }
  }
}
