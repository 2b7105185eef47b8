/*
 * Checks the JSON forms of exchange and TV packets made with Newtonsoft.Json, and the English
 * texts of the localization layer. ExchangeLivePacket writes its enums as names with no converter
 * passed in. TV packets get a StringEnumConverter for both writing and reading. Each round trip is
 * judged by serializing the object read back and comparing the strings. The localization tests
 * look texts up by key, fill placeholders, cover missing keys, and turn enum values into display
 * names and back.
 */
using evdaro.Competition;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using ShowJumping.Exchange.Exchange;
using ShowJumping.Exchange.Tv;
using ShowJumping.Timing.Competition;
using System.ComponentModel;
using Xunit;
using L = ShowJumping.Exchange.Localization;

namespace ShowJumping.Exchange.Tests
{
    public class PacketTests
    {
        [Fact]
        public void ExchangeLivePacketWritesEnumsAsNames()
        {
            var packet = new ExchangeLivePacket { Rank = 2, Faults = 4, Time = 65.37m, TimingPhase = Phases.Started, State = RoundCompetitorStatus.Classified, Bib = "101", HorseName = "Cornet" };
            var json = JsonConvert.SerializeObject(packet);
            // The default serializer is used here, so these names come from the packet type
            // itself.
            Assert.Contains("\"TimingPhase\":\"Started\"", json);
            Assert.Contains("\"State\":\"Classified\"", json);

            var read = JsonConvert.DeserializeObject<ExchangeLivePacket>(json);
            // Comparing re-serialized JSON checks every field without relying on Equals for the
            // packet.
            Assert.Equal(JsonConvert.SerializeObject(packet), JsonConvert.SerializeObject(read));
        }

        /// <summary>TV packets carry no converter attributes: the JSON writer is given the enum converter.</summary>
        [Fact]
        public void TvPacketsRoundTripWithEnumNames()
        {
            var live = new TvLive { Bib = "7", Faults = 4, Time = new Time(653700), Phase = Phases.Finished, Status = RoundCompetitorStatus.Retired, Rank = 3, TimeOfDayForStartRuntime = new Time(360000000) };
            live.Rider.Lastname = "Berg";
            var list = new TvResultlist { ClassId = 5, Name = "GP" };
            list.Resultlist.Add(new TvCompetitorResult { Rank = 1, Time = new Time(600000), Status = RoundCompetitorStatus.Classified });

            var json = JsonConvert.SerializeObject(live, new StringEnumConverter());
            Assert.Contains("\"Phase\":\"Finished\"", json);
            Assert.Contains("\"Status\":\"Retired\"", json);
            // Reading needs the converter as well, to parse "Finished" and "Retired" back into
            // enum values.
            var readLive = JsonConvert.DeserializeObject<TvLive>(json, new StringEnumConverter());
            // Time keeps its raw value, 653700, through JSON.
            Assert.Equal(653700, readLive.Time.Value);
            Assert.Equal(json, JsonConvert.SerializeObject(readLive, new StringEnumConverter()));

            json = JsonConvert.SerializeObject(list, new StringEnumConverter());
            Assert.Equal(json, JsonConvert.SerializeObject(JsonConvert.DeserializeObject<TvResultlist>(json, new StringEnumConverter()), new StringEnumConverter()));
        }
    }

    public class LocalizationTests
    {
        [Fact]
        public void TextsOfKeys()
        {
            Assert.Equal("Advancement from previous round", L.Localization.GetText("AdvancementFromPreviousRound"));
            Assert.Equal("Table A", L.Strings.Table_A);
            Assert.Equal("Aggregate penalties, first round runtime", L.Localization.GetEnglishText("AggregatePenalties_FirstRoundRuntime"));
            // The five arguments fill the text's placeholders in order.
            Assert.Equal("Timestamp log details: 1, 2, 3, 4, 5", L.Localization.GetText("TimestampLogDetails", "1", "2", "3", "4", "5"));
            Assert.Equal("Countdown", L.Localization.TryGetText("Countdown"));
            // For a missing key, TryGetText returns the key unchanged, while GetText returns text
            // starting with "---".
            Assert.Equal("NoSuchKey", L.Localization.TryGetText("NoSuchKey"));
            Assert.StartsWith("---", L.Localization.GetText("NoSuchKey"));
        }

        [Fact]
        public void EnumDisplayNamesAndBack()
        {
            var converter = new L.LocalizableEnumDisplayNameTypeConverter(typeof(Advancements));
            // The converter is called with no context and no culture, and it still gives the
            // English display name in both directions.
            Assert.Equal("Same penalties as leader", converter.ConvertTo(null, null, Advancements.SamePenaltiesAsLeader, typeof(string)));
            Assert.Equal(Advancements.SamePenaltiesAsLeader, converter.ConvertFrom(null, null, "Same penalties as leader"));
            Assert.Equal("Table", TypeDescriptor.GetProperties(typeof(RoundSettings))["Table"].DisplayName);
            // A new RoundSettings prints as "Table A", the same text as Strings.Table_A.
            Assert.Equal("Table A", new RoundSettings().ToString());
        }
    }
}
