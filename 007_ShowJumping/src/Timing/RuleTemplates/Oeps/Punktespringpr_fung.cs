/*
 * Builds a points competition. CreateRound derives a Table A round, switches it to the points
 * table and fills it with numbered obstacles. ToCompetition calls CreateRound for the main round,
 * then once per jump-off in order. The main round's tiebreak depends on whether any jump-off
 * follows it.
 */
using ShowJumping.Timing.Competition;
using ShowJumping.Timing.Exchange;
using System;
using evdaro.Competition;

namespace ShowJumping.Timing.RuleTemplates.Oeps
{
  [Serializable]
  public class Punktespringprüfung : RuleTemplateBase
  {
    public int CountJumpOffs { get; set; }

    public int CountObstacles { get; set; }

    public Punktespringprüfung()
    {
    }

    public Punktespringprüfung(int countJumpOffs, int countObstacles)
    {
      CountJumpOffs = countJumpOffs;
      CountObstacles = countObstacles;
    }

    public override string Paragraph => "§219";

    public override string Name => "Punktespringprüfung";

    public override ShowJumping.Timing.Exchange.Competition ToCompetition()
    {
      var competition = base.ToCompetition();
      competition.Settings.Type = Competition.ClassTypes.Standard;
      var round = CreateRound(competition, false, CountObstacles);
      round.Name = Name;
      // With no jump-offs, ties are broken by difference to the ideal time. Otherwise the main
      // round leaves ties to the jump-offs, which run against the clock.
      round.Settings.Tiebreaking = CountJumpOffs == 0 ? Competition.Tiebreakings.DifferenceToIdealtime : Competition.Tiebreakings.None;
      for (int i = 0; i < CountJumpOffs; i++)
      {
        // Jump-offs are numbered from 1: "1. Stechen A1", "2. Stechen A1", ...
        var jumpOffRound = CreateRound(competition, true, CountObstacles, i + 1);
        jumpOffRound.Settings.Tiebreaking = Competition.Tiebreakings.AgainstTheClock;
      }

      return competition;
    }

    internal static Round CreateRound(Exchange.Competition klasse, bool isJumpOff, int countObstacles, int jumpOffNr = 0)
    {
      var round = TableA.CreateA1Round(klasse, isJumpOff, jumpOffNr);
      round.Settings.Table = Competition.Tables.Points;
      // Example: countObstacles 10 gives 20 default joker points, and the loop below adds
      // obstacles 1 to 10, each valued at its own number.
      round.Settings.DefaultJokerPoints = countObstacles * 2;
      if (isJumpOff)
        round.Settings.AdvancementFromPreviousRound = Competition.Advancements.SamePenaltiesAsLeader;

      // Every call fills a new round, so each jump-off repeats the same obstacle list. Jump-offs
      // admit only riders on the leader's penalties.
      for (int i = 0; i < countObstacles; i++)
      {
        CreateObstacle(i + 1, i + 1, round);
      }

      return round;
    }

    /// <summary>
    /// Appends to round.Settings.Obstacles, so the obstacle order follows the call order.
    /// </summary>
    internal static Competition.RoundObstacle CreateObstacle(int number, int value, Round round)
    {
      var obstacle = new Competition.RoundObstacle();
      obstacle.ObstacleNr = number;
      obstacle.DefaultValue = value;
      round.Settings.Obstacles.Add(obstacle);
      return obstacle;
    }
  }
}
