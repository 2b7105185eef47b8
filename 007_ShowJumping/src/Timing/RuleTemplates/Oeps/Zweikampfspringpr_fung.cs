/*
 * Builds a knockout competition of A2 rounds, and reports itself unavailable through Available. At
 * least four rounds are made, named by index from the final outward, and then the round list is
 * reversed.
 */
using ShowJumping.Timing.Competition;
using ShowJumping.Timing.Exchange;
using System;

namespace ShowJumping.Timing.RuleTemplates.Oeps
{
  [Serializable]
  public class Zweikampfspringprüfung : RuleTemplateBase
  {
    public int CountRounds { get; set; }

    public Zweikampfspringprüfung()
    {
    }

    public override string Paragraph => "§226";
    
    public override string Name => "Zweikampfspringprüfung";

    public override bool Available => false;

    public override ShowJumping.Timing.Exchange.Competition ToCompetition()
    {
      var competition = base.ToCompetition();
      competition.Settings.Type = Competition.ClassTypes.Knockout;
      // CountRounds 0 gives four rounds. CountRounds 6 gives six rounds, where indexes 4 and 5
      // keep an empty name.
      for (int i = 0; i < Math.Max(4, CountRounds); i++)
      {
        string name = "";
        switch (i)
        {
          case 0:
            name = "Final";
            break;
          case 1:
            name = "Semi Finals";
            break;
          case 2:
            name = "Quarter Finals";
            break;
          case 3:
            name = "Round of 16";
            break;
        }

        var round = TableA.CreateA2Round(competition);
        round.Name = name;
      }

      // Rounds were appended final first. For a List, Reverse works in place, putting the widest
      // round first and the final last.
      competition.Rounds.Reverse();
      return competition;
    }
  }
}
