/*
 * Builds a standard competition with one round from this class's own CreateA1Round. Its
 * CreateA1Round and CreateA2Round set the same values as the like-named TableA methods. They
 * differ from each other only in the name suffix and the tiebreak.
 */
using System;

namespace ShowJumping.Timing.RuleTemplates.Oeps
{
  [Serializable]
  public class Generic : RuleTemplateBase
  {
    public Generic()
    {
    }

    public override string Paragraph => "§0";

    public override string Name => "Generischer Bewerb";

    public override Exchange.Competition ToCompetition()
    {
      var competition = base.ToCompetition();
      competition.Settings.Type = Competition.ClassTypes.Standard;
      CreateA1Round(competition);
      return competition;
    }

    /// <summary>
    /// Appends a Table A round with no tiebreak, 4 default faults, and time penalties of 1 point
    /// per unit in a jump-off and 0.25 otherwise. jumpOffNr only shapes the name: (true, 2) gives
    /// "2. Stechen A1", and with isJumpOff false it is ignored.
    /// </summary>
    internal static Exchange.Round CreateA1Round(Exchange.Competition klasse, bool isJumpOff = false, int jumpOffNr = 0)
    {
      var round = CreateNewRound(klasse);
      round.Name = (isJumpOff ? jumpOffNr + ". Stechen" : "Umlauf") + " A1";
      round.Settings.Table = Competition.Tables.TableA;
      round.Settings.IsJumpOff = isJumpOff;
      round.Settings.Tiebreaking = Competition.Tiebreakings.None;
      round.Settings.DefaultFaults = 4;
      round.Settings.TimePenaltyUnit = new evdaro.Competition.Time(10000);
      round.Settings.TimePenaltyPoints = isJumpOff ? 1 : .25m;
      return round;
    }

    /// <summary>
    /// Same as CreateA1Round except for the " A2" suffix and ties broken against the clock.
    /// </summary>
    internal static Exchange.Round CreateA2Round(Exchange.Competition klasse, bool isJumpOff = false, int jumpOffNr = 0)
    {
      var round = CreateNewRound(klasse);
      round.Name = (isJumpOff ? jumpOffNr + ". Stechen" : "Umlauf") + " A2";
      round.Settings.Table = Competition.Tables.TableA;
      round.Settings.IsJumpOff = isJumpOff;
      round.Settings.Tiebreaking = Competition.Tiebreakings.AgainstTheClock;
      round.Settings.DefaultFaults = 4;
      round.Settings.TimePenaltyUnit = new evdaro.Competition.Time(10000);
      round.Settings.TimePenaltyPoints = isJumpOff ? 1 : .25m;
      return round;
    }
  }
}
