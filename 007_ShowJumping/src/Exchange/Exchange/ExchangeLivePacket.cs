/*
 * Holds one competitor's live result as a flat serializable record: rank, faults, time, timing
 * phase, round state, and rider and horse details.
 */
namespace ShowJumping.Exchange.Exchange
{
  [System.Serializable]
  public class ExchangeLivePacket
  {
    public int? Rank { get; set; }

    public decimal Faults { get; set; }

    public decimal Time { get; set; }

    /// <summary>
    /// StringEnumConverter makes Json.NET write and read the member name instead of the number, so
    /// renumbering Phases or RoundCompetitorStatus leaves the JSON unchanged.
    /// </summary>
    [global::Newtonsoft.Json.JsonConverter(typeof (global::Newtonsoft.Json.Converters.StringEnumConverter))]
    public global::ShowJumping.Timing.Competition.Phases TimingPhase { get; set; }

    [global::Newtonsoft.Json.JsonConverter(typeof (global::Newtonsoft.Json.Converters.StringEnumConverter))]
    public global::ShowJumping.Timing.Competition.RoundCompetitorStatus State { get; set; }

    public string HeadNr { get; set; }

    public string Bib { get; set; }

    public string RiderFirstname { get; set; }

    public string RiderLastname { get; set; }

    public string RiderNation { get; set; }

    public string HorseName { get; set; }
  }
}
