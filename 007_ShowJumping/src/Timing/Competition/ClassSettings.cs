/*
 * Holds the settings of one show-jumping class and derives display rules from them. The two
 * ranking enums choose how a TwoRounds or TwoPhase class is ranked. ClassSettings carries
 * localized names and enum converters for editing. Its constructor sets precision, class type,
 * date and drop-penalty defaults, and Copy clones them field by field. Read-only properties hidden
 * with Browsable(false) turn the precisions into number format strings. Others read Type together
 * with the matching ranking enum to tell display code whether runtimes and penalties are
 * aggregated; a ranking value outside the declared members makes them throw.
 */
using evdaro.Competition;
using ShowJumping.Exchange.Localization;
using System;
using System.ComponentModel;

namespace ShowJumping.Timing.Competition
{
    /// <summary>
    /// Ranking options for a TwoRounds class; both display properties below switch on every member,
    /// so a new member needs a case in each or reading them throws NotSupportedException.
    /// </summary>
    public enum TwoRoundsRankingTypes
    {
        [LocalizedEnumDisplayName("AggregatePenalties")] AggregatePenalties,//0
        [LocalizedEnumDisplayName("AggregatePenalties_FirstRoundRuntime")] AggregatePenalties_FirstRoundRuntime,//1
        [LocalizedEnumDisplayName("AggregatePenalties_SecondRoundRuntime")] AggregatePenalties_SecondRoundRuntime,//2
        [LocalizedEnumDisplayName("AggregatePenalties_AggregateRuntime")] AggregatePenalties_AggregateRuntime,//3
        [LocalizedEnumDisplayName("AggregateTotaltimes")] AggregateTotaltimes//4
    }

    /// <summary>
    /// Ranking options for a TwoPhase class, read by both display properties only when Type is
    /// TwoPhase; a new member needs a case in each.
    /// </summary>
    public enum TwoPhasesRankingTypes
    {
        [LocalizedEnumDisplayName("SecondPhase_FirstPhase")] SecondPhase_FirstPhase,//0
        [LocalizedEnumDisplayName("AggregatePenalties_SecondPhaseRuntime")] AggregatePenalties_SecondPhaseRuntime//1
    }

    /// <summary>
    /// Serializable because the exchange Competition holds an instance in its Settings property.
    /// </summary>
    [global::System.Serializable]
    [TypeConverter(typeof(evdaro.Settings.ExpandableConverter<ClassSettings>))]
    public class ClassSettings
    {
        [LocalizedDisplayName("TimePrecision")]
        [LocalizedDescription("TimePrecision")]
        [TypeConverter(typeof(ShowJumping.Exchange.Localization.LocalizableEnumDisplayNameTypeConverter))]
        public Precision TimePrecision { get; set; }

        [LocalizedDisplayName("PointsPrecision")]
        [TypeConverter(typeof(ShowJumping.Exchange.Localization.LocalizableEnumDisplayNameTypeConverter))]
        public Precision PointsPrecision { get; set; }



        /// <summary>
        /// Starts a countdown on stage
        /// </summary>
        [LocalizedDisplayName("StartCountdownOnStage")]
        public bool StartCountdownOnStage { get; set; }



        [LocalizedDisplayName("ClassType")]
        [TypeConverter(typeof(ShowJumping.Exchange.Localization.LocalizableEnumDisplayNameTypeConverter))]
        public ClassTypes Type { get; set; }


        [LocalizedDisplayName("Arena")]
        public string Arena { get; set; }

        [LocalizedDisplayName("TvsImportLine")]
        public string TvsImportLine { get; set; }

        [LocalizedDisplayName("Date")]
        public DateTime Date { get; set; }

        [LocalizedDisplayName("Class")]
        public String Class { get; set; }
        [LocalizedDisplayName("Paragraph")]
        public String Paragraph { get; set; }

        public string Height { get; set; }

        [LocalizedDisplayName("TwoRoundsRankingType")]
        [TypeConverter(typeof(ShowJumping.Exchange.Localization.LocalizableEnumDisplayNameTypeConverter))]
        public TwoRoundsRankingTypes TwoRoundsRankingType { get; set; }

        [LocalizedDisplayName("TwoPhasesAllowWithPenaltiesToSecondPhase")]
        public bool TwoPhasesAllowWithPenaltiesToSecondPhase { get; set; }

        [LocalizedDisplayName("TwoPhasesRankingType")]
        [TypeConverter(typeof(ShowJumping.Exchange.Localization.LocalizableEnumDisplayNameTypeConverter))]
        public TwoPhasesRankingTypes TwoPhasesRankingType { get; set; }

        [LocalizedDisplayName("FirstDropPenalties")]
        public decimal FirstDropPenalties { get; set; }
        [LocalizedDisplayName("SecondDropPenalties")]
        public decimal SecondDropPenalties { get; set; }

        [LocalizedDisplayName("IsInternationalClass")]
        public bool IsInternationalClass { get; set; }

        [LocalizedDisplayName("ShowStarForSpecialRiders")]
        public bool ShowStarForSpecialRiders { get; set; }
        public string Scoring { get; set; }







        /// <summary>
        /// Members not set here keep language defaults: the strings are null, TwoRoundsRankingType
        /// is AggregatePenalties, TwoPhasesRankingType is SecondPhase_FirstPhase, and
        /// IsInternationalClass and ShowStarForSpecialRiders are false.
        /// </summary>
        public ClassSettings()
        {
            TimePrecision = Precision.p1_100;
            PointsPrecision = Precision.p1_100;
            StartCountdownOnStage = false;
            Type = ClassTypes.Standard;
            Date = new DateTime(1900, 1, 1);
            TwoPhasesAllowWithPenaltiesToSecondPhase = false;
            FirstDropPenalties = 4;
            SecondDropPenalties = 8;
        }

        /// <summary>Settings for a copied class: the same values.</summary>
        public ClassSettings Copy()
        {
            // Every field is an enum, bool, decimal, DateTime or string, so this shallow clone
            // shares no mutable state with the original.
            return (ClassSettings)MemberwiseClone();
        }

        [Browsable(false)]
        public String PointsPrecisionFormat
        {
            // The leading "#0" keeps at least one integer digit, so with p1_100 a value of 0.5 is
            // shown as 0.50 and 12.5 as 12.50.
            get
            {
                switch (this.PointsPrecision)
                {
                    // p1_1 shows whole numbers only; each further case adds one decimal place, up
                    // to four for p1_10000.
                    case Precision.p1_1: return "#0";
                    case Precision.p1_10: return "#0.0";
                    case Precision.p1_100: return "#0.00";
                    case Precision.p1_1000: return "#0.000";
                    case Precision.p1_10000: return "#0.0000";
                    // Reached only by a Precision value outside the listed members, and then the
                    // exception is thrown on every read of the format.
                    default: throw new NotImplementedException();
                }
            }
        }

        [Browsable(false)]
        public String TimePrecisionFormat
        {
            // The same mapping as PointsPrecisionFormat but driven by TimePrecision, so times and
            // points can show different numbers of decimals.
            get
            {
                switch (this.TimePrecision)
                {
                    case Precision.p1_1: return "#0";
                    case Precision.p1_10: return "#0.0";
                    case Precision.p1_100: return "#0.00";
                    case Precision.p1_1000: return "#0.000";
                    case Precision.p1_10000: return "#0.0000";
                    default: throw new NotImplementedException();
                }
            }
        }

        public override string ToString()
        {
            // Shows the localized name of the class type and falls back to an empty string if the
            // lookup yields null.
            return Localization.GetText(Type.ToString()) ?? "";
        }

        [Browsable(false)]
        public bool AggregateRuntimesForDisplay
        {
            // True only for a TwoRounds class ranked by AggregatePenalties_AggregateRuntime; every
            // valid TwoPhase ranking and every other class type give false.
            get
            {
                if (Type == ClassTypes.TwoRounds)
                {
                    switch (TwoRoundsRankingType)
                    {
                        case TwoRoundsRankingTypes.AggregatePenalties:
                        case TwoRoundsRankingTypes.AggregatePenalties_FirstRoundRuntime:
                        case TwoRoundsRankingTypes.AggregatePenalties_SecondRoundRuntime:
                        case TwoRoundsRankingTypes.AggregateTotaltimes:
                            return false;
                        case TwoRoundsRankingTypes.AggregatePenalties_AggregateRuntime:
                            return true;
                        default:
                            // Reached only by a value outside the enum's members, for example
                            // (TwoRoundsRankingTypes)7.
                            throw new NotSupportedException();
                    }
                }
                else if (Type == ClassTypes.TwoPhase)
                {
                    switch (TwoPhasesRankingType)
                    {
                        case TwoPhasesRankingTypes.SecondPhase_FirstPhase:
                        case TwoPhasesRankingTypes.AggregatePenalties_SecondPhaseRuntime:
                            return false;
                        default:
                            throw new NotSupportedException();
                    }
                }
                // Standard and the other class types ignore both ranking settings here.
                return false;
            }
        }


        [Browsable(false)]
        public bool AggregatePenaltiesForDisplay
        {
            // True for TwoRounds with any ranking except AggregateTotaltimes, and for TwoPhase
            // only with AggregatePenalties_SecondPhaseRuntime. For example, TwoRounds with
            // AggregatePenalties_FirstRoundRuntime aggregates penalties but not runtimes.
            get
            {
                if (Type == ClassTypes.TwoRounds)
                {
                    switch (TwoRoundsRankingType)
                    {
                        case TwoRoundsRankingTypes.AggregatePenalties_AggregateRuntime:
                        case TwoRoundsRankingTypes.AggregatePenalties_FirstRoundRuntime:
                        case TwoRoundsRankingTypes.AggregatePenalties_SecondRoundRuntime:
                        case TwoRoundsRankingTypes.AggregatePenalties:
                            return true;
                        case TwoRoundsRankingTypes.AggregateTotaltimes:
                            return false;
                        default:
                            throw new NotSupportedException();
                    }
                }
                else if (Type == ClassTypes.TwoPhase)
                {
                    switch (TwoPhasesRankingType)
                    {
                        case TwoPhasesRankingTypes.AggregatePenalties_SecondPhaseRuntime:
                            return true;
                        case TwoPhasesRankingTypes.SecondPhase_FirstPhase:
                            return false;
                        default:
                            throw new NotSupportedException();
                    }
                }
                // Class types other than TwoRounds and TwoPhase return false whatever the ranking
                // settings hold.
                return false;
            }
        }

    }
}
