using evdaro.Competition;
using ShowJumping.Exchange.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ShowJumping.Timing.Competition
{
    /// <summary>
    /// Classification options
    /// </summary>
    public enum Advancements
    {
        /// <summary>Only riders with the first place will advance</summary>
        [LocalizedEnumDisplayName("TiedForFirstPlace")] TiedForFirstPlace,//0
        /// <summary>Only riders with the same penalties (without time) as the leader will advance</summary>
        [LocalizedEnumDisplayName("SamePenaltiesAsLeader")] SamePenaltiesAsLeader,//1
        /// <summary>Only riders up to place x will advance</summary>
        [LocalizedEnumDisplayName("TopX")] TopX,//2
        /// <summary>Only valid finishers without eliminations or retirements will advance</summary>
        [LocalizedEnumDisplayName("AllValidFinishers")] AllValidFinishers,//3
        /// <summary>All riders with 'started' status will advance</summary>
        [LocalizedEnumDisplayName("All")] All//4
    }

    /// <summary>
    /// Start order options
    /// </summary>
    public enum StartingOrders
    {
        /// <summary>Same as startlist</summary>
        [LocalizedEnumDisplayName("Same")] Same,//0
        /// <summary>Same as current placing, last rider goes first</summary>
        [LocalizedEnumDisplayName("Result")] Result,//1
        /// <summary>Same as current placing but inverted, first rider goes first</summary>
        [LocalizedEnumDisplayName("InverseResult")] InverseResult//2
    }

    /// <summary>
    /// Available table methods of a round
    /// </summary>
    public enum Tables
    {
        /// <summary>FEI Table A</summary>
        [LocalizedEnumDisplayName("TableA")] TableA,//0
        /// <summary>FEI Table C</summary>
        [LocalizedEnumDisplayName("TableC")] TableC,//1
        /// <summary>Points</summary>
        [LocalizedEnumDisplayName("Points")] Points//2
    }

    /// <summary>
    /// Tiebreaking options
    /// </summary>
    public enum Tiebreakings
    {
        /// <summary>
        /// Ties are left unresolved.
        /// </summary>
        [LocalizedEnumDisplayName("None")] None,//0
        /// <summary>
        /// Ties are decided by faster time.
        /// </summary>
        [LocalizedEnumDisplayName("AgainstTheClock")] AgainstTheClock,//1
        /// <summary>
        /// Ties are decided by the smallest difference to IdealTime.
        /// </summary>
        [LocalizedEnumDisplayName("DifferenceToIdealtime")] DifferenceToIdealtime//2
    }

    /// <summary>
    /// Class and round settings
    /// </summary>
    [global::System.Serializable]
    [TypeConverter(typeof(evdaro.Settings.ExpandableConverter<ClassSettings>))]
    public class RoundSettings : INotifyPropertyChanged
    {
        /// <summary>
        /// Round#i; 0 offset
        /// </summary>
        public int Id { get; set; }


        /// <summary>
        /// Table Type
        /// </summary>
        [LocalizedDisplayName("Table")]
        [TypeConverter(typeof(ShowJumping.Exchange.Localization.LocalizableEnumDisplayNameTypeConverter))]
        public Tables Table { get; set; }

        /// <summary>
        /// Tiebreaking, used for Table A and C if more than one competitor has faults and/or time
        /// </summary>
        [LocalizedDisplayName("Tiebreaking")]
        [TypeConverter(typeof(ShowJumping.Exchange.Localization.LocalizableEnumDisplayNameTypeConverter))]
        public Tiebreakings Tiebreaking { get; set; }

        /// <summary>
        /// Countdown at start
        /// </summary>
        [LocalizedDisplayName("Countdown")]
        public Time Countdown { get; set; }

        /// <summary>
        /// Hides the TvS Clock, Rider want to enter time manualy
        /// </summary>
        [LocalizedDisplayName("HideRunningTime")]
        public bool HideRunningTime { get; set; }

        /// <summary>
        /// Hides the running time while the competitor has not finished
        /// </summary>
        [LocalizedDisplayName("HideRunningTimeWhileNotFinished")]
        public bool HideRunningTimeWhileNotFinished { get; set; }



        /// <summary>
        /// Backed by a field so that setting it can raise change notices for TimeLimit as well.
        /// </summary>
        private Time _timeAllowed;
        /// <summary>
        /// Time allowed for this round
        /// </summary>
        [LocalizedDisplayName("TimeAllowed")]
        public Time TimeAllowed
        {
            get { return _timeAllowed; }
            set
            {
                _timeAllowed = value;
                OnPropertyChanged(nameof(TimeAllowed));
                // TimeLimit is derived from TimeAllowed, so bound views have to refresh it
                // whenever TimeAllowed changes.
                OnPropertyChanged(nameof(TimeLimit));
            }
        }

        /// <summary>Manual time limit if set, otherwise TimeAllowed * TimeLimitFactor (default 2)</summary>
        [LocalizedDisplayName("TimeLimit")]
        public Time TimeLimit
        {
            // Reading this property can write TimeLimitFactor; a null or zero factor is changed to
            // 2 for good on first read.
            get
            {
                var defaultFactor = 2;
                if (TimeLimitFactor == 0 || TimeLimitFactor == null)
                    TimeLimitFactor = defaultFactor;
                // A manual limit is used only when its value is above zero; zero or null falls
                // back to the computed limit.
                if (ManualTimeLimit?.Value > 0)
                    return ManualTimeLimit;
                // The factor is floored at 1, and the result is cut to an integer before it
                // becomes a p1_10000 Time. For example, TimeAllowed value 600000 with factor 2 gives
                // 1200000, and a factor of 0.5 is raised to 1. Without TimeAllowed the limit is
                // Time.Zero.
                return (TimeAllowed != null ? new Time((int)((decimal)TimeAllowed.Value * Math.Max(1, TimeLimitFactor.Value)), Precision.p1_10000) : Time.Zero);
            }
        }

        private decimal? _timeLimitFactor;
        [LocalizedDisplayName("TimeLimitFactor")]
        public decimal? TimeLimitFactor
        {
            get { return _timeLimitFactor; }
            set
            {
                _timeLimitFactor = value;
                // Only TimeLimit is announced, because the factor feeds nothing else here.
                OnPropertyChanged(nameof(TimeLimit));
            }
        }


        private Time _manualTimeLimit;
        [LocalizedDisplayName("ManualTimeLimit")]
        public Time ManualTimeLimit
        {
            get
            {
                return _manualTimeLimit;
            }
            set
            {
                _manualTimeLimit = value;
                // Setting zero or null restores the computed limit on the next read.
                OnPropertyChanged(nameof(TimeLimit));
            }
        }


        /// <summary>
        /// If time limit is reached, competitor gets and elimination
        /// </summary>
        [LocalizedDisplayName("AutoEliminateOnTimeLimitViolation")]
        public bool AutoEliminateOnTimeLimitViolation { get; set; }




        /// <summary>
        /// Ideal runtime, this value is used to calc time penalties if not 0
        /// </summary>
        [LocalizedDisplayName("IdealTime")]
        public Time IdealTime { get; set; }

        /// <summary>
        /// Value for each time penalty unit (see TimePenaltyUnit)
        /// </summary>
        [LocalizedDisplayName("TimePenaltyPoints")]
        public decimal TimePenaltyPoints { get; set; }

        /// <summary>
        /// Time to Penalty convertion
        /// </summary>
        [LocalizedDisplayName("TimePenaltyUnit")]
        public Time TimePenaltyUnit { get; set; }



        /// <summary>
        /// Default joker points
        /// </summary>
        [LocalizedDisplayName("DefaultJokerPoints")]
        public decimal DefaultJokerPoints { get; set; }

        /// <summary>
        /// Default points if none provided (ex.: a classification)
        /// </summary>
        [LocalizedDisplayName("DefaultFaults")]
        public decimal DefaultFaults { get; set; }

        /// <summary>
        /// Default time if none provided (ex.: a classification)
        /// </summary>
        [LocalizedDisplayName("DefaultTimeCorrection")]
        public Time DefaultTimeCorrection { get; set; }



        /// <summary>
        /// This round is a jump-off-round for deciding first place (is set true when <see cref="IsAmericanStyleJumpOff"/> is set to true)
        /// </summary>
        [LocalizedDisplayName("IsJumpOff")]
        public Boolean IsJumpOff
        {
            // An American style jump-off always counts as a jump-off, whatever the isJumpOff field
            // holds.
            get { return this.isJumpOff || IsAmericanStyleJumpOff; }
            set { this.isJumpOff = value; }
        }
        private Boolean isJumpOff;


        /// <summary>
        /// Each competitor restarts without time and with penalties
        /// </summary>
        [LocalizedDisplayName("IsAmericanStyleJumpOff")]
        public Boolean IsAmericanStyleJumpOff
        {
            get { return this.isAmericanStyleJumpOff; }
            // Setting true also sets isJumpOff; setting false leaves isJumpOff unchanged, so the
            // round can stay a jump-off.
            set { this.isAmericanStyleJumpOff = value; if (value) this.isJumpOff = true; }
        }
        private Boolean isAmericanStyleJumpOff;



        /// <summary>
        /// Obstacle collection with default penalties
        /// </summary>
        [LocalizedDisplayName("Obstacles")]
        public List<RoundObstacle> Obstacles { get; set; }



        /// <summary>
        /// Option to define classification options from the result of the previous round
        /// </summary>
        [LocalizedDisplayName("AdvancementFromPreviousRound")]
        [TypeConverter(typeof(ShowJumping.Exchange.Localization.LocalizableEnumDisplayNameTypeConverter))]
        public Advancements AdvancementFromPreviousRound { get; set; }

        /// <summary>
        /// Only for the advancement option <see cref="Advancements.TopX"/>
        /// </summary>
        [LocalizedDisplayName("AdvancementCount")]
        public int AdvancementCount { get; set; }

        /// <summary>
        /// Used next to AdvancementCount when the advancement rules are applied.
        /// </summary>
        [LocalizedDisplayName("AdvancementLuckyLosersCount")]
        public int AdvancementLuckyLosersCount { get; set; }



        /// <summary>Start list order calculation option.</summary>
        [LocalizedDisplayName("StartingOrder")]
        [TypeConverter(typeof(ShowJumping.Exchange.Localization.LocalizableEnumDisplayNameTypeConverter))]
        public StartingOrders StartingOrder { get; set; }



        /// <summary>
        /// Aggregates FEI penalties from previous round, otherwise each penalty has to be added manualy
        /// </summary>
        [LocalizedDisplayName("AggregatePenaltiesFromPreviousRound")]
        public bool AggregatePenaltiesFromPreviousRound { get; set; }



        /// <summary>
        /// For 'Nationen-Cup' mode only (Rider can provide x horses without changing of the rider (in this round))
        /// </summary>
        [LocalizedDisplayName("TeamMembersCount")]
        public int TeamMembersCount { get; set; }
        
        
        
        /// <summary>
        /// Defaults for a new round: an empty obstacle list, a 45 second countdown, and zero time
        /// allowed, ideal time, time penalty unit, default time correction and manual time limit.
        /// </summary>
        public RoundSettings()
        {
            Obstacles = new List<RoundObstacle>();
            Countdown = new Time(450000);
            TimeAllowed = new Time();
            IdealTime = new Time();
            TimePenaltyUnit = new Time();
            DefaultTimeCorrection = new Time();
            ManualTimeLimit = new Time();
        }

        /// <summary>
        /// Settings for a copied round: the same values and obstacles, but no database id and no
        /// subscribers.
        /// </summary>
        public RoundSettings Copy()
        {
            var copy = (RoundSettings)MemberwiseClone();
            copy.PropertyChanged = null;
            copy.Id = 0;
            copy.Obstacles = Obstacles.Select(o => new RoundObstacle { ObstacleNr = o.ObstacleNr, DefaultValue = o.DefaultValue }).ToList();
            return copy;
        }

        /// <summary>
        /// Shows the localized name of the table type, for example in property grids.
        /// </summary>
        public override string ToString()
        {
            return Localization.GetText(Table.ToString());
        }

        /// <summary>Readable string of round options</summary>
        [Browsable(false)]
        public string AdvancementString
        {
            get
            {
                // Countdown is read without a null check, so this throws if Countdown was never
                // assigned.
                return AdvancementFromPreviousRound.ToString() + ", " + StartingOrder.ToString() + ", Countdown " + Countdown.ToString(Precision.p1_1, false);
            }
        }



        [LocalizedDisplayName("ApplyPenaltiesForDifferenceToIdealtime")]
        public bool ApplyPenaltiesForDifferenceToIdealtime { get; set; }


        [LocalizedDisplayName("HideRank")]
        public bool HideRank { get; set; }

        /// <summary>
        /// Carries no display attribute, so it is shown under its property name.
        /// </summary>
        public bool JumpOffIsMedalJumpOff { get; set; }

        [LocalizedDisplayName("StartingOrderForTiedPlacesInPreviousRound")]
        public StartingOrderForTiedPlacesInPreviousRounds StartingOrderForTiedPlacesInPreviousRound { get; set; }





        /// <summary>
        /// Kept out of binary serialization so that subscribers are not serialized along with the
        /// settings.
        /// </summary>
        [field:NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the caller's name only when no name is passed, and the setters
        /// here always pass one.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] String propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Class format; TwoRounds and TwoPhase choose which ranking type setting in ClassSettings
    /// applies.
    /// </summary>
    public enum ClassTypes
    {
        [LocalizedEnumDisplayName("Standard")] Standard, // normal
        [LocalizedEnumDisplayName("TwoPhase")] TwoPhase, // first + second
        [LocalizedEnumDisplayName("TwoRounds")] TwoRounds, // two rounds
        [LocalizedEnumDisplayName("JudgeStyle")] JudgeStyle, // judge style
        [LocalizedEnumDisplayName("Stafette")] Stafette, // stafette
        [LocalizedEnumDisplayName("Team")] Team, // command Nationen-Cup
        [LocalizedEnumDisplayName("CompetitionInGroups")] CompetitionInGroups, // competition in groups
        [LocalizedEnumDisplayName("Knockout")] Knockout // single elimination competition
    }

    /// <summary>
    /// Timing states of a single performance, from before the countdown until it is finished.
    /// </summary>
    public enum Phases
    {
        [LocalizedEnumDisplayName("BeforeCountdown")] BeforeCountdown, // before the countdown
        [LocalizedEnumDisplayName("Countdown")] Countdown, // starts countdown
        [LocalizedEnumDisplayName("CountdownPaused")] CountdownPaused, // pauses countdown
        [LocalizedEnumDisplayName("Started")] Started, // start of performance
        [LocalizedEnumDisplayName("Paused")] Paused, // pause in performance
        [LocalizedEnumDisplayName("Finished")] Finished, // performance finished
    }

    /// <summary>
    /// None is the default of a new EntryResult and means no status has been set.
    /// </summary>
    public enum RoundCompetitorStatus
    {
        [LocalizedEnumDisplayName("Classified")] Classified,
        [LocalizedEnumDisplayName("Eliminated")] Eliminated,
        [LocalizedEnumDisplayName("Retired")] Retired,
        [LocalizedEnumDisplayName("Withdrawn")] Withdrawn,
        [LocalizedEnumDisplayName("Disqualified")] Disqualified,
        [LocalizedEnumDisplayName("NotStarted")] NotStarted,
        [LocalizedEnumDisplayName("None")] None
    }

    public enum RoundCompetitorTypes
    {
        Individual, Stafette
    }



    /// <summary>
    /// How competitors tied in the previous round are ordered in the next start list.
    /// </summary>
    public enum StartingOrderForTiedPlacesInPreviousRounds
    {
        [LocalizedEnumDisplayName("Unchanged")] Unchanged,
        [LocalizedEnumDisplayName("SameOrderAsPreviousRound")] SameOrderAsPreviousRound
    }

}
