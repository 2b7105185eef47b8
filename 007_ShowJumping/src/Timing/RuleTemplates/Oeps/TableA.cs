/*
 * Builds the Table A variants chosen by TableAParagraph: a single round for A1, A2 and A3, or a
 * first round plus jump-offs for the AM and SR values. Name derives its label from the same value,
 * so both switches must be kept in step when a paragraph is added. The static CreateA1Round,
 * CreateA2Round and CreateA3Round each append one round to the competition, so call order sets
 * round order. Most other templates in this namespace build their rounds through the first two.
 */
using System;
using ShowJumping.Timing;
using ShowJumping.Timing.Competition;

namespace ShowJumping.Timing.RuleTemplates.Oeps
{
  [Serializable]
  public class TableA : RuleTemplateBase
  {
    /// <summary>
    /// Holds the enum's default value when a template comes from the parameterless constructor, as
    /// it does in RuleTemplateHelper.GetRuleTemplates. Its public setter makes it editable through
    /// GetCompetitionProperties.
    /// </summary>
    public TableAParagraphs TableAParagraph { get; set; }

    public TableA()
    {
    }

    public TableA(TableAParagraphs paragraph)
    {
      TableAParagraph = paragraph;
    }

    public override string Paragraph => "§204.2";

    public override string Name
    {
      get
      {
        // AM3 and AM5 share one label, as do AM4 and AM6. A1, A2 and any value without a case get
        // the default label.
        switch (TableAParagraph)
        {
          case TableAParagraphs.A3:
            return "Idealzeitspringen";
          case TableAParagraphs.AM3:
          case TableAParagraphs.AM5:
            return "Standardspringprüfung mit Stechen";
          case TableAParagraphs.SR1:
            return "Standardspringprüfung mit Siegerrunde 1";
          case TableAParagraphs.SR2:
            return "Standardspringprüfung mit Siegerrunde 2";
          case TableAParagraphs.AM4:
          case TableAParagraphs.AM6:
            return "Standardspringprüfung mit zwei Stechen";
          default:
            return "Standardspringprüfung";
        }
      }
    }

    public override Exchange.Competition ToCompetition()
    {
      var klasse = base.ToCompetition();
      klasse.Settings.Type = ClassTypes.Standard;
      switch (TableAParagraph)
      {
        case TableAParagraphs.A1:
          CreateA1Round(klasse);
          break;
        case TableAParagraphs.A2:
          CreateA2Round(klasse);
          break;
        case TableAParagraphs.A3:
          CreateA3Round(klasse);
          break;
        // AM3: an A1 round without tiebreak, then one A2 jump-off against the clock for riders
        // tied for first place.
        case TableAParagraphs.AM3:
          CreateA1Round(klasse);
          var A2J1 = CreateA2Round(klasse, true, 1);
          A2J1.Settings.AdvancementFromPreviousRound = Advancements.TiedForFirstPlace;
          break;
        // AM4: the first jump-off reuses the A1 settings and the second runs against the clock.
        // A2J1 is declared in the AM3 section and reused here, which C# allows because all switch
        // sections share one scope.
        case TableAParagraphs.AM4:
          CreateA1Round(klasse);
          A2J1 = CreateA1Round(klasse, true, 1);
          A2J1.Settings.AdvancementFromPreviousRound = Advancements.TiedForFirstPlace;
          var A2J2 = CreateA2Round(klasse, true, 2);
          A2J2.Settings.AdvancementFromPreviousRound = Advancements.TiedForFirstPlace;
          break;
        // AM5 and AM6 start with an A2 round. Their jump-offs admit riders on the leader's
        // penalties instead of those tied for first place.
        case TableAParagraphs.AM5:
          CreateA2Round(klasse);
          A2J1 = CreateA2Round(klasse, true, 1);
          A2J1.Settings.AdvancementFromPreviousRound = Advancements.SamePenaltiesAsLeader;
          break;
        case TableAParagraphs.AM6:
          CreateA2Round(klasse);
          A2J1 = CreateA2Round(klasse, true, 1);
          A2J1.Settings.AdvancementFromPreviousRound = Advancements.SamePenaltiesAsLeader;
          A2J2 = CreateA2Round(klasse, true, 2);
          A2J2.Settings.AdvancementFromPreviousRound = Advancements.SamePenaltiesAsLeader;
          break;
        // SR1 and SR2 each add one jump-off named "1. Stechen A2", with starting order Result and
        // advancement TopX. Only SR1 aggregates penalties from the first round.
        case TableAParagraphs.SR1:
          CreateA2Round(klasse);
          var sr1 = CreateA2Round(klasse, true, 1);
          sr1.Settings.StartingOrder = StartingOrders.Result;
          sr1.Settings.AdvancementFromPreviousRound = Advancements.TopX;
          sr1.Settings.AggregatePenaltiesFromPreviousRound = true;
          break;
        case TableAParagraphs.SR2:
          CreateA2Round(klasse);
          var sr2 = CreateA2Round(klasse, true, 1);
          sr2.Settings.StartingOrder = StartingOrders.Result;
          sr2.Settings.AdvancementFromPreviousRound = Advancements.TopX;
          break;
      }

      return klasse;
    }

    /// <summary>
    /// Appends a Table A round with no tiebreak and 4 default faults. Time penalty points are 1 per
    /// unit in a jump-off and 0.25 otherwise. jumpOffNr only affects the name: (true, 2) gives "2.
    /// Stechen A1", and with isJumpOff false the name is "Umlauf A1" whatever the number.
    /// </summary>
    internal static Exchange.Round CreateA1Round(Exchange.Competition klasse, bool isJumpOff = false, int jumpOffNr = 0)
    {
      var stage = CreateNewRound(klasse);
      stage.Name = ((isJumpOff ? jumpOffNr + ". Stechen" : "Umlauf") + " A1");
      stage.Settings.Table = Tables.TableA;
      stage.Settings.IsJumpOff = isJumpOff;
      stage.Settings.Tiebreaking = Tiebreakings.None;
      stage.Settings.DefaultFaults = 4;
      stage.Settings.TimePenaltyUnit = new evdaro.Competition.Time(10000);
      stage.Settings.TimePenaltyPoints = isJumpOff ? 1 : .25m;
      return stage;
    }

    /// <summary>
    /// Differs from CreateA1Round only in the " A2" suffix and the against-the-clock tiebreak. Use
    /// it where equal penalties must be separated by time.
    /// </summary>
    internal static Exchange.Round CreateA2Round(Exchange.Competition klasse, bool isJumpOff = false, int jumpOffNr = 0)
    {
      var stage = CreateNewRound(klasse);
      stage.Name = ((isJumpOff ? jumpOffNr + ". Stechen" : "Umlauf") + " A2");
      stage.Settings.Table = Tables.TableA;
      stage.Settings.IsJumpOff = isJumpOff;
      stage.Settings.Tiebreaking = Tiebreakings.AgainstTheClock;
      stage.Settings.DefaultFaults = 4;
      stage.Settings.TimePenaltyUnit = new evdaro.Competition.Time(10000);
      stage.Settings.TimePenaltyPoints = isJumpOff ? 1 : .25m;
      return stage;
    }

    /// <summary>
    /// Ties are broken by difference to the ideal time. The round name ends in " A3".
    /// </summary>
    internal static Exchange.Round CreateA3Round(Exchange.Competition klasse, bool isJumpOff = false, int jumpOffNr = 0)
    {
      // Penalty values match CreateA1Round. ToCompetition calls this only for A3, with isJumpOff
      // left false.
      var stage = CreateNewRound(klasse);
      stage.Name = ((isJumpOff ? jumpOffNr + ". Stechen" : "Umlauf") + " A3");
      stage.Settings.Table = Tables.TableA;
      stage.Settings.IsJumpOff = isJumpOff;
      stage.Settings.Tiebreaking = Tiebreakings.DifferenceToIdealtime;
      stage.Settings.DefaultFaults = 4;
      stage.Settings.TimePenaltyUnit = new evdaro.Competition.Time(10000);
      stage.Settings.TimePenaltyPoints = isJumpOff ? 1 : .25m;
      return stage;
    }
  }
}
