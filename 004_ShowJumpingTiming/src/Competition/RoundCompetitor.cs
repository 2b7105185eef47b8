/*
 * Holds one competitor's entry in one round: the timing impulses (countdown start, run start,
 * finish, and their pause/resume lists), the scoring inputs (faults, joker, judge score,
 * per-obstacle results) and a status. Most other properties are computed on each read from those
 * stored values and from the settings of Round and Round.Class, so phase, running time, time
 * penalties, totals and display strings all follow the round's table (TableA, TableC or Points).
 * The setters of the times, score values, status and out-of-competition flag call Update, which
 * may promote the status to Classified, asks the round to recompute, and signals a full refresh.
 * Factory and copy methods carry a competitor into another round, and the ToInfosystem methods
 * turn it into exchange objects for outside displays.
 */
using evdaro.Application.Entity;
using evdaro.Assorted;
using evdaro.Competition;
using ShowJumping.Exchange;
using ShowJumping.Exchange.Localization;
using ShowJumping.Web.Exchange;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace ShowJumping.Timing.Competition
{
    /// <summary>
    /// Mapped to the RoundCompetitors table through data annotations. Properties marked NotMapped,
    /// such as Rank, the neighbouring-round links and the class and team competitors, live only in
    /// memory and must be rebuilt after loading.
    /// </summary>
    [Table("RoundCompetitors")]
    public class RoundCompetitor : Competitor
    {
        public int Id { get; set; }

        public int RideId { get; set; }

        /// <summary>
        /// Backing field for OutOfCompetition; StartlistInfo appends " hc" when it is set.
        /// </summary>
        private bool _outOfCompetition;

        /// <summary>
        /// Not persisted (the Rank property is NotMapped), so a loaded competitor starts with a
        /// fresh Rank until a ranking assigns one.
        /// </summary>
        private Rank rank = new Rank();

        /// <summary>
        /// NotStarted is the only status that Update promotes automatically, so every new
        /// competitor can become Classified once its run finishes.
        /// </summary>
        private RoundCompetitorStatus status = RoundCompetitorStatus.NotStarted;

        /// <summary>
        /// Time.Zero in an impulse field means the impulse has not happened yet. CurrentPhase tests
        /// Value &gt; 0 on each field, so a recorded time must be positive to count.
        /// </summary>
        private Time countdownStart = Time.Zero;
        /// <summary>
        /// Pause lists are in order of occurrence. Only the last entry decides whether the
        /// countdown or the run is paused now, while the PauseRuntime of every entry is summed and
        /// taken off the elapsed time.
        /// </summary>
        private ObservableCollection<PauseResumeTime> countdownPauseResume = new ObservableCollection<PauseResumeTime>();
        private Time start = Time.Zero;
        private ObservableCollection<PauseResumeTime> pauseResume = new ObservableCollection<PauseResumeTime>();
        private Time finish = Time.Zero;
        private Time timeCorrection = Time.Zero;

        /// <summary>
        /// A positive value replaces the measured time in Runtime, even when the run has no finish
        /// impulse.
        /// </summary>
        private Time manualRuntime = new Time();

        private List<Obstacle> obstacles = new List<Obstacle>();
        /// <summary>
        /// Not read anywhere in this class; its setter only runs Update so the round recomputes
        /// after a change.
        /// </summary>
        private bool toJumpOffOverride;
        /// <summary>
        /// The sign of this value in the totals depends on the table: it is added as faults under
        /// TableA and TableC and subtracted as a deduction under Points.
        /// </summary>
        private decimal pointsOrFaults = 0;
        private decimal judgeScore = 0;
        private decimal joker = 0;
        /// <summary>
        /// When set, ClassCompetitor supplies the rank used by RankForDisplay, and teamCompetitor
        /// supplies TeamRank in ToInfosystem.
        /// </summary>
        private ClassCompetitor classCompetitor;
        private ClassCompetitor teamCompetitor;

        /// <summary>
        /// Copied as-is into the startlist exchange object by ToInfosystemStartlist.
        /// </summary>
        public int StartPosition { get; set; }

        public RoundCompetitor()
        {
            // Type is a plain auto-property, so setting it here does not run Update; Round is
            // still null at this point anyway.
            Type = RoundCompetitorTypes.Individual;
        }

        /// <summary>
        /// Builds the follow-up entry for the next round from the competitor's identity only.
        /// Times, faults and status start empty, and the link back lets aggregation settings add
        /// the earlier round's totals.
        /// </summary>
        public static RoundCompetitor CreateFromPreviousRound(RoundCompetitor previousComp, Round round)
        {
            RoundCompetitor competitor = new RoundCompetitor();
            competitor.RideId = previousComp.RideId;
            competitor.Type = previousComp.Type;
            // Members is assigned by reference, so both competitors share one list object;
            // CreateStafette copies its list instead.
            competitor.Members = previousComp.Members;
            competitor.Rider = previousComp.Rider;
            competitor.Horse = previousComp.Horse;
            // Round must be set before OutOfCompetition, because that setter runs Update, which
            // returns early without a round and otherwise recomputes the new round.
            competitor.Round = round;
            competitor.Bib = previousComp.Bib;
            competitor.Team = previousComp.Team;
            competitor.OutOfCompetition = previousComp.OutOfCompetition;
            competitor.PreviousRoundCompetitor = previousComp;

            // The new competitor is added to the current database context but not to any startlist
            // of the round here.
            var db = DatabaseContext.CurrentDatabaseContext as DatabaseContext;
            db.RoundCompetiors.Add(competitor);

            return competitor;
        }

        public Round Round { get; set; }

        public bool OutOfCompetition
        {
            get
            {
                return _outOfCompetition;
            }
            set
            {
                _outOfCompetition = value;
                OnPropertyChanged("OutOfCompetition");
                // Runs Update so the round can re-rank when a competitor is put in or out of
                // competition.
                Update();
            }
        }

        [NotMapped]
        public Rank Rank
        {
            get
            {
                return rank;
            }
            set
            {
                // Unlike the timing and scoring setters, this one does not run Update, so
                // assigning ranks during a ranking pass does not recurse into a new round update.
                rank = value;
                OnPropertyChanged("Rank");
            }
        }

        public RoundCompetitorStatus Status
        {
            get
            {
                return status;
            }
            set
            {
                // Update only ever changes a NotStarted status, so an explicit Eliminated or
                // Retired stays as set. Setting NotStarted on a finished TableA run is turned
                // straight back into Classified by the Update call below.
                status = value;
                OnPropertyChanged("Status");
                Update();
            }
        }

        public bool IsCurrentCompetitor
        {
            get
            {
                // Reference comparison with the round's selected entry; it throws if Round is
                // null.
                return Round.SelectedCompetitor == this;
            }
        }

        public bool HasValidState
        {
            get
            {
                // Only NotStarted and Classified count as valid; ToInfosystem blanks times and
                // faults for every other status.
                return Status == RoundCompetitorStatus.NotStarted || Status == RoundCompetitorStatus.Classified;
            }
        }




        public string Team { get; set; }

        /// <summary>
        /// When non-empty, RiderName, RiderNameForOutput and HorseName switch to names of the
        /// members joined with "/".
        /// </summary>
        public List<RoundCompetitor> Members { get; set; }

        public RoundCompetitorTypes Type { get; set; }

        public bool ToJumpOffOverride
        {
            get { return toJumpOffOverride; }
            set
            {
                toJumpOffOverride = value;
                Update();
            }
        }

        public bool IsTableCTotalReleased { get; set; }
        public int Group { get; set; }

        /// <summary>
        /// Creates a team entry from copies of the member list. Unlike CreateFromPreviousRound, it
        /// does not add the competitor to the database context.
        /// </summary>
        public static RoundCompetitor CreateStafette(List<RoundCompetitor> members, string teamName, Round round)
        {
            RoundCompetitor competitor = new RoundCompetitor();
            competitor.Type = RoundCompetitorTypes.Stafette;
            competitor.Members = new List<RoundCompetitor>(members);
            // A placeholder Rider carries the team name as last name, so rider-based getters such
            // as RiderNameShort and RiderLastname show the team.
            competitor.Rider = new Rider() { Lastname = teamName };
            competitor.Team = teamName;
            competitor.Round = round;
            return competitor;
        }

        public string BibString
        {
            get
            {
                // A bib of zero or below is shown as an empty string rather than "0".
                if (Bib <= 0)
                {
                    return "";
                }
                else
                {
                    return Bib.ToString();
                }
            }
        }

        public string DisplayString
        {
            get
            {
                // Individual entries read like "#12 / 345 - A / B - T" (bib, head number, rider,
                // horse, optional team). Stafette entries show only the team name.
                return Type != RoundCompetitorTypes.Stafette ? "#" + Bib + " / " + HorseHeadNr + " - " + RiderName + " / " + HorseName + (!string.IsNullOrEmpty(Team) ? " - " + Team : "") : Team;
            }
        }

        public string RiderName
        {
            get
            {
                // With members, the members' short names are joined, for example "A/B". Otherwise
                // the text is the rider's name, or the localized word for rider plus the bib when
                // no rider is set.
                if (Members != null && Members.Count > 0)
                {
                    return string.Join("/", Members.Select(m => m.RiderNameShort));
                }
                else
                {
                    return Rider != null ? Rider.Name : string.Format("{0} {1}", Strings.Rider, Bib);
                }
            }
        }

        public string RiderNameForOutput
        {
            get
            {
                // Same fallback chain as RiderName, but uses the rider's NameForOutput for
                // exported text.
                if (Members != null && Members.Count > 0)
                {
                    return string.Join("/", Members.Select(m => m.RiderNameShort));
                }
                else
                {
                    return Rider != null ? Rider.NameForOutput : string.Format("{0} {1}", Strings.Rider, Bib);
                }
            }
        }

        public string RiderCode
        {
            get
            {
                return Rider == null ? "" : Rider.Code;
            }
        }

        public string RiderNation
        {
            get
            {
                return Rider == null ? "" : Rider.Nation;
            }
        }

        public string RiderLastname
        {
            get
            {
                return Rider == null ? "" : Rider.Lastname;
            }
        }

        public string RiderFirstname
        {
            get
            {
                return Rider == null ? "" : Rider.Firstname;
            }
        }

        public string HorseName
        {
            get
            {
                // The horse takes precedence over members. Only a competitor without a horse shows
                // the joined member horses, and with neither it falls back to the localized word
                // for horse plus the bib.
                if (Horse != null)
                {
                    return Horse.Name;
                }
                else if (Members != null && Members.Count > 0)
                {
                    return string.Join("/", Members.Select(m => m.HorseName));
                }
                else
                {
                    return string.Format("{0} {1}", Strings.Horse, Bib);
                }
            }
        }

        public string HorseHeadNr
        {
            get
            {
                return Horse == null ? "" : Horse.HeadNr;
            }
        }

        public string HorseDescendant
        {
            get
            {
                return Horse == null ? "" : Horse.Descendant;
            }
        }

        public string RiderLicenseStar
        {
            get
            {
                // Empty unless the class setting enables stars. It reads Round.Class, so Round
                // must be set even when Rider is null.
                if (Rider == null || !Round.Class.Settings.ShowStarForSpecialRiders)
                {
                    return "";
                }
                else
                {
                    return Rider.LicenseStar;
                }

            }


        }

        public string RiderNameShort
        {
            get
            {
                // Used for team member lists; without a rider it falls back to the localized word
                // plus the bib.
                return Rider == null ? string.Format("{0} {1}", Strings.Rider, Bib) : Rider.Lastname;
            }
        }

        public string Name
        {
            get
            {
                // Only Individual and Stafette are handled; any other type value throws
                // NotSupportedException.
                switch (Type)
                {
                    case RoundCompetitorTypes.Individual:
                        return HorseName + " / " + RiderName + (!string.IsNullOrEmpty(Team) ? " (" + Team + ")" : "");
                    case RoundCompetitorTypes.Stafette:
                        return Team;
                    default:
                        throw new NotSupportedException();
                }
            }
        }

        public override string ToString()
        {
            return "LatestRoundCompetitor - " + RiderName + " - " + HorseName;
        }


        public string RankString
        {
            get
            {
                // Ranks from 1 to int.MaxValue - 1 print as "n.", while zero, negatives and
                // int.MaxValue print nothing. The license star is appended in every case.
                return (Rank.Value > 0 && Rank.Value < int.MaxValue ? Rank.Value.ToString() + "." : "") + RiderLicenseStar;
            }
        }

        public string StatusString
        {
            get
            {
                return Status.ToString();
            }
        }

        public string RankOrStateString
        {
            get
            {
                string value = "";
                // Classified entries show the rank, NotStarted shows nothing, and the other listed
                // statuses show the raw enum name (not localized). An unlisted status throws.
                switch (Status)
                {
                    case RoundCompetitorStatus.Classified:
                        value = RankString;
                        break;
                    case RoundCompetitorStatus.Retired:
                    case RoundCompetitorStatus.Disqualified:
                    case RoundCompetitorStatus.Eliminated:
                    case RoundCompetitorStatus.Withdrawn:
                    case RoundCompetitorStatus.None:
                        value = StatusString;
                        break;
                    case RoundCompetitorStatus.NotStarted:
                        value = "";
                        break;
                    default:
                        throw new NotSupportedException();
                }
                value += RiderLicenseStar;
                return value;
            }
        }

        /// <summary>
        /// Like the other timing setters, assigning here raises a change notification and then runs
        /// Update.
        /// </summary>
        public Time CountdownStart
        {
            get
            {
                return countdownStart;
            }
            set
            {
                countdownStart = value;
                OnPropertyChanged("CountdownStart");
                Update();
            }
        }

        /// <summary>
        /// Replacing the collection runs Update. Adding or removing entries on the existing
        /// collection does not pass through this setter, so callers that edit it in place get no
        /// Update from here.
        /// </summary>
        public ObservableCollection<PauseResumeTime> CountdownPauseResume
        {
            get
            {
                return countdownPauseResume;
            }
            set
            {
                countdownPauseResume = value;
                OnPropertyChanged("CountdownPauseResume");
                Update();
            }
        }

        public Time Start
        {
            get
            {
                return start;
            }
            set
            {
                start = value;
                OnPropertyChanged("Start");
                Update();
            }
        }

        /// <summary>
        /// Same rule as CountdownPauseResume: only replacing the whole collection triggers Update.
        /// </summary>
        public ObservableCollection<PauseResumeTime> PauseResume
        {
            get
            {
                return pauseResume;
            }
            set
            {
                pauseResume = value;
                OnPropertyChanged("PauseResume");
                Update();
            }
        }

        public Time Finish
        {
            get
            {
                return finish;
            }
            set
            {
                finish = value;
                OnPropertyChanged("Finish");
                Update();
            }
        }


        public Time TimeCorrection
        {
            get
            {
                return timeCorrection;
            }
            set
            {
                timeCorrection = value;
                OnPropertyChanged("TimeCorrection");
                Update();
            }
        }

        public decimal PointsOrFaults
        {
            get
            {
                return pointsOrFaults;
            }
            set
            {
                pointsOrFaults = value;
                OnPropertyChanged("PointsOrFaults");
                Update();
            }
        }

        public decimal JudgeScore
        {
            get
            {
                return judgeScore;
            }
            set
            {
                judgeScore = value;
                OnPropertyChanged("JudgeScore");
                Update();
            }
        }

        public decimal Joker
        {
            get
            {
                return joker;
            }
            set
            {
                joker = value;
                OnPropertyChanged("Joker");
                Update();
            }
        }

        /// <summary>
        /// Central recompute step called by the value setters. It first derives the automatic
        /// status change, then tells the round to recompute its own state, then refreshes bindings.
        /// </summary>
        public void Update()
        {
            // Competitors built before a round is assigned skip the whole update, including the
            // status promotion.
            if (Round == null)
            {
                return;
            }
            // Promotion rules per table: TableA classifies on finish; TableC also needs
            // IsTableCTotalReleased; Points classifies on finish unless the class is JudgeStyle
            // without a positive JudgeScore. Other tables never promote.
            switch (Round.Settings.Table)
            {
                case Tables.TableA:
                    if (Status == RoundCompetitorStatus.NotStarted && IsFinished)
                    {
                        // Writes the field rather than the Status property, so Update does not
                        // call itself again through the Status setter.
                        status = RoundCompetitorStatus.Classified;
                    }
                    break;
                case Tables.TableC:
                    if (Status == RoundCompetitorStatus.NotStarted && IsFinished && IsTableCTotalReleased)
                    {
                        status = RoundCompetitorStatus.Classified;
                    }
                    break;
                case Tables.Points:
                    if (Status == RoundCompetitorStatus.NotStarted && IsFinished)
                    {
                        if (Round.Class.Settings.Type != ClassTypes.JudgeStyle || JudgeScore > 0)
                        {
                            status = RoundCompetitorStatus.Classified;
                        }
                    }
                    break;
            }

            // Runs after the status change so the round sees the promoted status.
            Round.Update(true);
            // An empty property name is the usual INotifyPropertyChanged signal that any property
            // may have changed. The derived getters in this class raise no notifications of their
            // own.
            OnPropertyChanged("");
        }

        /// <summary>
        /// Set from outside this class; IsQualifiedForNextRoundAndNextRoundIsJumpOffString shows
        /// "Q" when it is true.
        /// </summary>
        [NotMapped]
        public bool IsQualifiedForNextRoundAndNextRoundIsJumpOff { get; set; }

        [NotMapped]
        public bool IsQualifiedForNextRoundAndNextRoundIsMedalJumpOff { get; set; }


        public string IsQualifiedForNextRoundAndNextRoundIsJumpOffString
        {
            get
            {
                return IsQualifiedForNextRoundAndNextRoundIsJumpOff ? "Q" : "";
            }
        }

        /// <summary>
        /// Remaining countdown for the current phase. Before it starts it is the full countdown,
        /// while running it is measured against the clock, while paused against the last pause
        /// time, and after the run has started it is frozen at the Start impulse.
        /// </summary>
        public Time CurrentCountdown
        {
            get
            {
                switch (CurrentPhase)
                {
                    case Phases.BeforeCountdown:
                        {
                            return Round.Settings.Countdown;
                        }
                    case Phases.Countdown:
                        {
                            Time now = Clock.CurrentTime;
                            return CalculateCountdown(now);
                        }
                    case Phases.CountdownPaused:
                        {
                            Time now = LatestCountdownPauseResume.Pause;
                            return CalculateCountdown(now);
                        }
                    default:
                        {
                            // Covers Started, Paused and Finished. Using Start freezes the value
                            // at the moment the run began, and it goes negative if the start came
                            // after the countdown ran out.
                            Time now = Start;
                            return CalculateCountdown(now);
                        }

                }

            }
        }

        /// <summary>
        /// Remaining = countdown - (now - CountdownStart - countdown pauses). For example, a 45 s
        /// countdown started at 1000 s, read at 1010 s with 3 s paused, leaves 45 - 7 = 38 s.
        /// </summary>
        private Time CalculateCountdown(Time now)
        {
            // Without a countdown start the full configured countdown is returned; the Round null
            // check does not protect the Round access on the following line.
            if (Round == null || CountdownStart.Value == 0)
            {
                return Round.Settings.Countdown;
            }

            Time time = now.Subtract(CountdownStart, Round.Class.Settings.TimePrecision).Subtract(CountdownPauseRuntime);
            return Round.Settings.Countdown.Subtract(time);
        }

        public PauseResumeTime LatestCountdownPauseResume
        {
            get
            {
                // Returns null when no pause was recorded; callers use it only in the paused
                // phases, where at least one entry exists.
                return CountdownPauseResume.Count <= 0 ? null : CountdownPauseResume[CountdownPauseResume.Count - 1];
            }
        }

        public Time CountdownPauseRuntime
        {
            get
            {
                // Sums the stored PauseRuntime of every entry, so an open, unresumed pause adds
                // whatever that entry reports for itself.
                return new Time(CountdownPauseResume.Sum(p => p.PauseRuntime.Value));
            }
        }

        public Time CalculatedStartAfterElapsedCountdown
        {
            get
            {
                // Time of day at which the countdown reaches zero if it is not paused again, for
                // example 1000 s start + 45 s countdown + 3 s pauses = 1048 s.
                return Round.Settings.Countdown.Add(CountdownStart).Add(CountdownPauseRuntime);
            }
        }

        public bool IsCountdownElapsedStart
        {
            get
            {
                // True once the countdown has reached or passed zero, including a start recorded
                // after the countdown ran out.
                return CurrentCountdown.Value <= 0;
            }
        }

        /// <summary>
        /// These links are not persisted. PreviousRoundCompetitor is set by CreateFromPreviousRound
        /// and read by the aggregation in the totals and display values.
        /// </summary>
        [NotMapped]
        public RoundCompetitor NextRoundCompetitor { get; set; }

        [NotMapped]
        public RoundCompetitor PreviousRoundCompetitor { get; set; }


        public Time TimeOfDayForRuntime
        {
            get
            {
                // Shifts the start forward by all run pauses so a plain subtraction gives net
                // riding time. For example, start 100 s with 5 s paused gives 105 s, and a clock
                // at 130 s yields 25 s.
                return new Time(Start.Value + PauseRuntime.Value);
            }
        }



        public Time CurrentNetRuntime
        {
            get
            {
                // Started measures up to the live clock, Finished up to the finish impulse, and
                // Paused up to the last pause time, so the displayed time stands still while
                // paused. Phases before the start give zero.
                switch (CurrentPhase)
                {
                    case Phases.Started:
                        {
                            Time now = Clock.CurrentTime;
                            return now.Subtract(TimeOfDayForRuntime, Round.Class.Settings.TimePrecision);
                        }
                    case Phases.Finished:
                        {
                            return Finish.Subtract(TimeOfDayForRuntime, Round.Class.Settings.TimePrecision);
                        }
                    case Phases.Paused:
                        {
                            Time now = LatestPauseResume.Pause;
                            return now.Subtract(TimeOfDayForRuntime, Round.Class.Settings.TimePrecision);
                        }
                    default:
                        {
                            return Time.Zero;
                        }

                }

            }
        }

        public Time CurrentRuntime
        {
            get
            {
                // Adds the manual correction, which may be negative, to the net time;
                // TimeExceeding and TableC totals are based on this value.
                return CurrentNetRuntime + TimeCorrection;
            }
        }

        // nur gestoppte Läufe
        public Time Runtime
        {
            get
            {
                // A positive manual runtime wins over the measured time, even for a run without a
                // finish impulse.
                if (ManualRuntime.Value > 0)
                {
                    return ManualRuntime;
                }
                return IsFinished ? CurrentRuntime : Time.Zero;
            }
        }

        public PauseResumeTime LatestPauseResume
        {
            get
            {
                return PauseResume.Count <= 0 ? null : PauseResume[PauseResume.Count - 1];
            }
        }

        public Time PauseRuntime
        {
            get
            {
                return new Time(PauseResume.Sum(p => p.PauseRuntime.Value));
            }
        }

        public Time TimeExceeding
        {
            get
            {

                // A TimeAllowed of zero means no time limit, so there is never any excess.
                if (Round.Settings.TimeAllowed.Value == 0)
                {
                    return Time.Zero;
                }
                // Uses the current runtime, so the excess already grows during the run. For
                // example, 75.3 s against 72 s allowed gives 3.3 s, and runtimes under the limit
                // clamp to zero.
                Time time = CurrentRuntime.Subtract(Round.Settings.TimeAllowed, Round.Class.Settings.TimePrecision);
                return time.Value < 0 ? Time.Zero : time;
            }
        }

        public bool IsStarted
        {
            get
            {
                // A run counts as started only when a positive start impulse is stored.
                return Start.Value > 0;
            }
        }

        public bool IsFinished
        {
            get
            {
                // Finished means the finish time lies after the start time. With both still zero
                // this is false, so a fresh competitor is not finished.
                return Finish > Start;
            }
        }

        public decimal TimeExceedingFaults
        {
            get
            {

                // With an ideal time set and the flag on, penalties are based on the absolute
                // distance to the ideal time; otherwise only time beyond TimeAllowed counts.
                Time timeExceeding = Round.Settings.IdealTime.Value > 0 && Round.Settings.ApplyPenaltiesForDifferenceToIdealtime
                    ? DifferenceToIdealTime
                    : TimeExceeding;

                if (timeExceeding.Value == 0)
                {
                    return 0;
                }
                // Each started penalty unit costs full penalty points. With a 1 s unit and 1
                // point, an excess of 3.3 s gives ceiling(3.3) = 4 points. A unit of zero or below
                // disables time penalties.
                return Round.Settings.TimePenaltyUnit.Value <= 0 ? 0 : Round.Settings.TimePenaltyPoints * Math.Ceiling((decimal)timeExceeding.Value / Round.Settings.TimePenaltyUnit.Value);
            }
        }

        public Time DifferenceToIdealTime
        {
            get
            {
                if (Round.Settings.IdealTime.Value == 0)
                {
                    return Time.Zero;
                }
                // Only classified entries have a difference, so unfinished or eliminated runs
                // never get ideal-time penalties.
                if (Status != RoundCompetitorStatus.Classified)
                {
                    return Time.Zero;
                }
                // Based on Runtime, which is zero for unfinished runs without a manual time. The
                // sign is dropped, so 57.5 s against a 60 s ideal gives 2.5 s, the same as 62.5 s.
                Time dif = Runtime.Subtract(Round.Settings.IdealTime, Round.Class.Settings.TimePrecision);
                if (dif.Value < 0)
                {
                    dif.Value *= -1;
                }
                return dif;
            }
        }

        public Time ManualRuntime
        {
            get
            {
                return manualRuntime;
            }
            set
            {
                // Runs Update, so setting a manual time can let the status logic and round totals
                // react without any impulses.
                manualRuntime = value;
                OnPropertyChanged("ManualRuntime");
                Update();
            }
        }

        public string TotalString
        {
            get
            {
                // Classified entries show the table's total score; the failure statuses show
                // localized status text, and NotStarted shows nothing.
                switch (Status)
                {
                    case RoundCompetitorStatus.Classified:
                        return TotalScore.ToString(Round.Class.Settings.PointsPrecisionFormat);
                    case RoundCompetitorStatus.Retired:
                    case RoundCompetitorStatus.Disqualified:
                    case RoundCompetitorStatus.Eliminated:
                    case RoundCompetitorStatus.Withdrawn:
                    case RoundCompetitorStatus.None:
                        return Localization.GetText(StatusString);
                    case RoundCompetitorStatus.NotStarted:
                        return "";
                    default:
                        throw new NotImplementedException();
                }
            }
        }

        public decimal TotalScore
        {
            get
            {
                // TableA uses the fault total directly. Points does the same, except that a
                // JudgeStyle class without a judge score gives 0. TableC converts faults to
                // seconds and adds them to the runtime, for example 65.2 s + 4 = 69.2.
                switch (Round.Settings.Table)
                {
                    case Tables.TableA:
                        return TotalPointsOrFaults;
                    case Tables.Points:
                        if (Round.Class.Settings.Type != ClassTypes.JudgeStyle || JudgeScore > 0)
                        {
                            return TotalPointsOrFaults;
                        }
                        else
                        {
                            return 0;
                        }

                    case Tables.TableC:
                        return (CurrentRuntime + Time.FromSeconds(TotalPointsOrFaults)).TotalSeconds;
                    default:
                        throw new NotImplementedException();
                }
            }
        }

        public Phases CurrentPhase
        {
            get
            {
                // Checks run from the latest phase to the earliest, so a finish impulse wins even
                // if a pause is still open. A negative CountdownStart matches no branch and
                // throws.
                if (Finish.Value > 0)
                {
                    return Phases.Finished;
                }
                else if (PauseResume.Count > 0 && !PauseResume[PauseResume.Count - 1].IsResumed)
                {
                    return Phases.Paused;
                }
                else if (Start.Value > 0)
                {
                    return Phases.Started;
                }
                else if (CountdownPauseResume.Count > 0 && !CountdownPauseResume[CountdownPauseResume.Count - 1].IsResumed)
                {
                    return Phases.CountdownPaused;
                }
                else if (CountdownStart.Value > 0)
                {
                    return Phases.Countdown;
                }
                else if (CountdownStart.Value == 0)
                {
                    return Phases.BeforeCountdown;
                }
                else
                {
                    throw new NotSupportedException();
                }
            }
        }


        /// <summary>
        /// Builds a startlist row for the given round. IsStaged compares against that parameter's
        /// selected competitor, not against this competitor's own Round.
        /// </summary>
        internal StartlistCompetitor ToInfosystemStartlist(Round round)
        {
            StartlistCompetitor x = new StartlistCompetitor();
            x.StartPosition = StartPosition;
            // Uses the raw bib, so a bib of zero is sent as "0", unlike BibString in ToInfosystem.
            x.Bib = Bib.ToString();
            x.HeadNr = HorseHeadNr;
            x.Rider = RiderNameForOutput;
            x.RiderCode = RiderCode;
            x.Nation = RiderNation;
            x.Horse = HorseName;
            x.HorseDescendant = HorseDescendant;
            x.Team = Team;
            if (round.SelectedCompetitor == this)
            {
                x.IsStaged = true;
            }

            return x;
        }

        public string RuntimeString
        {
            get
            {
                // Formatted at the class precision; unfinished runs without a manual time show
                // zero.
                return Runtime.ToSecondsString(Round.Class.Settings.TimePrecision);
            }
        }

        public string TimeExceedingFaultsString
        {
            get
            {
                return TimeExceedingFaults.ToString(Round.Class.Settings.PointsPrecisionFormat);
            }
        }

        public decimal TotalPointsOrFaults
        {
            get
            {
                decimal faults;
                // Sums the table-specific penalties or points. TableA and TableC add faults, time
                // faults and obstacle scores and subtract the joker, while Points builds a score
                // from which penalties are subtracted.
                switch (Round.Settings.Table)
                {
                    case Tables.TableA:
                    case Tables.TableC:
                        {

                            // For example, 4 faults + 1 time fault - 0 joker + 0 obstacle score
                            // gives 5.
                            faults = PointsOrFaults + TimeExceedingFaults - Joker + ObstacleScore;
                            if (Round.Settings.AggregatePenaltiesFromPreviousRound)
                            {
                                // The previous competitor's total may itself include its own
                                // predecessor, so the aggregation follows the chain of
                                // PreviousRoundCompetitor links for as long as each round enables
                                // it.
                                faults += PreviousRoundCompetitor != null ? PreviousRoundCompetitor.TotalPointsOrFaults : 0;
                            }
                            return faults;
                        }
                    case Tables.Points:
                        {
                            if (Round.Class.Settings.Type == ClassTypes.JudgeStyle)
                            {
                                // A judged run gives score minus deductions, for example 7.5 - 0.5
                                // - 1 = 6.0. Without a judge score yet, the penalties are returned
                                // as a positive sum.
                                if (JudgeScore > 0)
                                {
                                    return JudgeScore - PointsOrFaults - TimeExceedingFaults;
                                }
                                else
                                {
                                    return PointsOrFaults + TimeExceedingFaults;
                                }
                            }
                            else
                            {
                                // Reads the backing field, which holds the same value as
                                // PointsOrFaults.
                                return ObstacleScore + JudgeScore + Joker - pointsOrFaults - TimeExceedingFaults;
                            }

                        }
                    default:
                        throw new NotSupportedException();
                }
            }
        }

        public string TotalPointsOrFaultsString
        {
            get
            {
                return TotalPointsOrFaults.ToString(Round.Class.Settings.PointsPrecisionFormat);
            }
        }

        public string TotalPointsOrFaultsCompactString
        {
            get
            {
                // The custom format drops trailing zeros and keeps at most three decimals, so 4
                // prints as "4" and 4.25 as "4.25".
                return TotalPointsOrFaults.ToString("###0.###");
            }
        }

        public List<Obstacle> Obstacles
        {
            get
            {
                return obstacles;
            }
            set
            {
                obstacles = value;
                OnPropertyChanged("Obstacles");
            }
        }
        public decimal ObstacleScore
        {
            get
            {
                // Adds every obstacle's Score; an empty list gives 0.
                return Obstacles.Sum(c => c.Score);
            }
        }



        public int JumpOffNr
        {
            get
            {
                // Simply the index of the owning round.
                return Round.RoundIndex;
            }
        }

        public decimal TotalPointsOrFaultsForDisplay
        {
            get
            {
                // May add the previous round's total on top of the total for display, when the
                // class aggregates for display and this is a second round or phase.
                decimal faults = TotalPointsOrFaults;
                if (Round.Class.Settings.AggregatePenaltiesForDisplay && Round.IsSecondRoundOrPhase)
                {
                    faults += PreviousRoundCompetitor != null ? PreviousRoundCompetitor.TotalPointsOrFaults : 0;
                }
                // decimal.MinValue is a marker for "show nothing". It is returned for a zero total
                // and for a released TableC total, and both string properties below turn it into
                // "".
                if (faults == 0)
                {
                    return decimal.MinValue;
                }

                if (Round.Settings.Table == Tables.TableC && IsTableCTotalReleased)
                {
                    return decimal.MinValue;
                }

                return faults;
            }
        }

        public string TotalPointsOrFaultsForDisplayString
        {
            get
            {
                var faults = TotalPointsOrFaultsForDisplay;
                if (faults == decimal.MinValue)
                {
                    return "";
                }
                else
                {
                    return faults.ToString(Round.Class.Settings.PointsPrecisionFormat);

                }
            }
        }

        public string TotalPointsOrFaultsForDisplayCompactString
        {
            get
            {
                var faults = TotalPointsOrFaultsForDisplay;
                if (faults == decimal.MinValue)
                {
                    return "";
                }
                else
                {
                    return faults.ToString("####0.####");
                }
            }
        }

        public Time RuntimeInCurrentPhaseForDisplay
        {
            get
            {
                const int FACTOR = 10000; // für die Umrechnung von decimal in time (min,s,100stel) - wegen Rundungsfehlern bei Verwendung von TotalSeconds
                Time time;

                // Statuses other than NotStarted and Classified get an empty Time, not null.
                if (Status != RoundCompetitorStatus.NotStarted && Status != RoundCompetitorStatus.Classified)
                {
                    return new Time();
                }
                switch (CurrentPhase)
                {
                    case Phases.BeforeCountdown:
                        return Round.Settings.Countdown;
                    case Phases.Countdown:
                    case Phases.CountdownPaused:
                        return CurrentCountdown;
                    case Phases.Started:
                    case Phases.Paused:
                    case Phases.Finished:
                        time = CurrentRuntime;
                        if (Round.Settings.Table == Tables.TableC && IsTableCTotalReleased)
                        {
                            // A released TableC total replaces the runtime with the total score in
                            // seconds. For example, 69.2 s becomes 692000 under the factor of
                            // 10000, the same scale used for ToInfosystem's milliseconds (Value /
                            // 10).
                            time.Value = (int)(TotalScore * FACTOR);
                        }
                        if (Round.Class.Settings.AggregateRuntimesForDisplay && Round.IsSecondRoundOrPhase)
                        {
                            // Adds the previous round's stopped runtime, or nothing if there is no
                            // previous competitor.
                            time.Value += PreviousRoundCompetitor?.Runtime.Value ?? 0;
                        }
                        if (Round.Class.Settings.TwoRoundsRankingType == TwoRoundsRankingTypes.AggregateTotaltimes && Round.IsSecondRoundOrPhase)
                        {
                            // The nullable total times the factor stays null without a previous
                            // competitor, and ?? 0 turns that into no addition.
                            time.Value +=
                                (int)((PreviousRoundCompetitor?.TotalScore) * FACTOR ?? 0);
                        }
                        break;
                    default:
                        throw new NotImplementedException();
                }

                return time;

            }
        }

        public string RuntimeInCurrentPhaseForDisplayString
        {
            get
            {
                return GetRuntimeinCurrentPhaseForDisplayString(true);
            }
        }

        /// <summary>
        /// Formats the display time per phase. allowRunningTenths lets ToInfosystem force whole
        /// seconds even when the tournament shows running tenths.
        /// </summary>
        private string GetRuntimeinCurrentPhaseForDisplayString(bool allowRunningTenths)
        {
            Time time = RuntimeInCurrentPhaseForDisplay;
            // Never true for the values RuntimeInCurrentPhaseForDisplay returns, which are always
            // Time objects.
            if (time == null)
            {
                return "";
            }

            switch (CurrentPhase)
            {
                case Phases.BeforeCountdown:
                    return time.ToRuntimeOrSeconds(Round.Class.Settings.TimePrecision, Round.Class.Tournament.Settings.DisplayShowMinutesAndSeconds);
                case Phases.Countdown:
                case Phases.CountdownPaused:
                    // The trailing blanks are part of the returned text and differ per branch: two
                    // after countdown tenths, one after running tenths, and three after whole
                    // seconds.
                    if (Round.Class.Tournament.Settings.ShowRunningTenths && allowRunningTenths)
                    {
                        return time.ToRuntimeOrSeconds(Precision.p1_10, Round.Class.Tournament.Settings.DisplayShowMinutesAndSeconds) + "  ";
                    }
                    else
                    {
                        return time.ToRuntimeOrSeconds(Precision.p1_1, Round.Class.Tournament.Settings.DisplayShowMinutesAndSeconds) + "   ";
                    }
                case Phases.Started:
                case Phases.Paused:
                    // While the run is in progress either hide flag blanks the time; once finished
                    // only HideRunningTime does.
                    if (Round.Settings.HideRunningTime || Round.Settings.HideRunningTimeWhileNotFinished)
                    {
                        return "";
                    }
                    else if (Round.Class.Tournament.Settings.ShowRunningTenths && allowRunningTenths)
                    {
                        return time.ToRuntimeOrSeconds(Precision.p1_10, Round.Class.Tournament.Settings.DisplayShowMinutesAndSeconds) + " ";
                    }
                    else
                    {
                        return time.ToRuntimeOrSeconds(Precision.p1_1, Round.Class.Tournament.Settings.DisplayShowMinutesAndSeconds) + "   ";
                    }
                case Phases.Finished:
                    if (Round.Settings.HideRunningTime)
                    {
                        return "";
                    }
                    else
                    {
                        return time.ToRuntimeOrSeconds(Round.Class.Settings.TimePrecision, Round.Class.Tournament.Settings.DisplayShowMinutesAndSeconds);
                    }
                default:
                    return "";
            }
        }

        /// <summary>
        /// Same phase rules as the string above, but the caller supplies the time and the running
        /// precision, and hidden values become a fixed twelve-blank string.
        /// </summary>
        public string GetRuntimeInCurrentPhaseForDaldemexDisplayString(Time runtime, Precision runningTimePrecision)
        {
            switch (CurrentPhase)
            {
                case Phases.BeforeCountdown:
                    return runtime.ToDaldemexGazRuntimeOrSecondsString(Round.Class.Settings.TimePrecision, Round.Class.Tournament.Settings.DisplayShowMinutesAndSeconds);
                case Phases.Countdown:
                case Phases.CountdownPaused:
                    return runtime.ToDaldemexGazRuntimeOrSecondsString(runningTimePrecision, Round.Class.Tournament.Settings.DisplayShowMinutesAndSeconds);
                case Phases.Started:
                case Phases.Paused:
                    if (Round.Settings.HideRunningTime || Round.Settings.HideRunningTimeWhileNotFinished)
                    {
                        return "            ";
                    }
                    else
                    {
                        return runtime.ToDaldemexGazRuntimeOrSecondsString(runningTimePrecision, Round.Class.Tournament.Settings.DisplayShowMinutesAndSeconds);
                    }
                case Phases.Finished:
                    if (Round.Settings.HideRunningTime)
                    {
                        return "            ";
                    }
                    else
                    {
                        return runtime.ToDaldemexGazRuntimeOrSecondsString(Round.Class.Settings.TimePrecision, Round.Class.Tournament.Settings.DisplayShowMinutesAndSeconds);
                    }
                default:
                    return "            ";
            }


        }

        [NotMapped]
        public ClassCompetitor ClassCompetitor
        {
            get
            {
                return classCompetitor;
            }
            set
            {
                classCompetitor = value;
                OnPropertyChanged("ClassCompetitor");
            }
        }

        [NotMapped]
        public ClassCompetitor TeamCompetitor
        {
            get
            {
                return teamCompetitor;
            }
            set
            {
                teamCompetitor = value;
                OnPropertyChanged("TeamCompetitor");
            }
        }

        public Rank RankForDisplay
        {
            get
            {
                // Prefers the class-level rank when a class competitor is linked, falling back to
                // this round's rank.
                return ClassCompetitor != null ? ClassCompetitor.Rank : Rank;
            }
        }

        public string RankForDisplayString
        {
            get
            {
                Rank rank = RankForDisplay;
                // Also returns empty when the round hides ranks. The upper bound is checked on
                // this round's Rank, not on the chosen rank.
                return rank != null && rank.Value > 0 && Rank.Value < int.MaxValue && !Round.Settings.HideRank ? rank.Value.ToString() + "." : "";
            }
        }

        public string RankOrStateForDisplayString
        {
            get
            {
                switch (Status)
                {

                    case RoundCompetitorStatus.Classified:
                        return RankForDisplayString;
                    case RoundCompetitorStatus.Retired:
                    case RoundCompetitorStatus.Disqualified:
                    case RoundCompetitorStatus.Eliminated:
                    case RoundCompetitorStatus.Withdrawn:
                    case RoundCompetitorStatus.None:
                        // International classes show the status in English; other classes use the
                        // current localization.
                        if (Round.Class.Settings.IsInternationalClass)
                        {
                            return Localization.GetEnglishText(StatusString);
                        }
                        else
                        {
                            return Localization.GetText(StatusString);
                        }

                    case RoundCompetitorStatus.NotStarted:
                        return "";
                    default:
                        throw new NotSupportedException();
                }
            }
        }

        public string StartlistInfo
        {
            get
            {
                // A status other than NotStarted wins. Otherwise the localized phase name is shown
                // once the countdown has started, and " hc" is appended for out-of-competition
                // entries.
                string value = "";
                if (Status != RoundCompetitorStatus.NotStarted)
                {
                    value = Localization.GetText(Status.ToString());
                }
                else if (CurrentPhase != Phases.BeforeCountdown)
                {
                    value = Localization.GetText(CurrentPhase.ToString());
                }
                if (OutOfCompetition)
                {
                    value += " hc";
                }
                return value;



            }
        }

        public void InitializeObstacles()
        {
            // Trims obstacle results to the round's obstacle count, keeping existing results by
            // position.
            Obstacles = new List<Obstacle>(Obstacles.Take(Round.Settings.Obstacles.Count).ToList());

            for (int i = 0; i < Round.Settings.Obstacles.Count; i++)
            {
                // Missing slots are filled with new obstacles owned by this competitor.
                if (Obstacles.Count <= i)
                {
                    Obstacle obstacle = new Obstacle();
                    obstacle.RoundCompetitor = this;
                    Obstacles.Add(obstacle);
                }
                // Every slot is relinked to the round obstacle at the same index, so results
                // follow the round's obstacle order.
                Obstacles[i].RoundObstacle = Round.Settings.Obstacles[i];
            }

            // Items added to a List raise no notification, so reassigning a fresh list runs the
            // Obstacles setter and refreshes bindings.
            Obstacles = new List<Obstacle>(Obstacles);
        }

        public Time RuntimeForExchange
        {
            get
            {
                // TableC sends the total score as a time, so exchanged times there already include
                // converted faults.
                switch (Round.Settings.Table)
                {
                    case Tables.TableA:
                    case Tables.Points:
                        return Runtime;
                    case Tables.TableC:
                        return Time.FromSeconds(TotalScore);
                    default:
                        throw new NotSupportedException();
                }
            }
        }

        /// <summary>
        /// Not persisted and settable only inside the assembly.
        /// </summary>
        [NotMapped]
        public bool CountInTeam { get; internal set; }

        /// <summary>
        /// A finished run qualifies with a zero total, or with any total when the class allows
        /// penalties into the second phase.
        /// </summary>
        public bool QualifyForSecondPhase { get { return IsFinished && (TotalPointsOrFaults == 0 || Round.Class.Settings.TwoPhasesAllowWithPenaltiesToSecondPhase); } }

        public CurrentRider ToInfosystem()
        {
            CurrentRider x = new CurrentRider();
            x.Phase = Localization.GetText(CurrentPhase.ToString());
            x.Bib = BibString;
            x.HeadNr = HorseHeadNr;
            x.Rider = RiderNameForOutput;
            x.RiderCode = RiderCode;
            x.Nation = RiderNation;
            x.Horse = HorseName;
            x.HorseDescendant = HorseDescendant;
            x.Team = Team;
            x.Rank = RankOrStateForDisplayString;
            // Time and fault fields are filled only for NotStarted or Classified entries; other
            // statuses send them blank.
            if (HasValidState)
            {
                x.Faults = TotalPointsOrFaultsForDisplayCompactString;
                // The excess is shown in hundredths, followed by the penalty points in brackets,
                // and left empty when there is no excess.
                x.TimeExceeding = TimeExceeding.Value > 0 ? TimeExceeding.ToSecondsString(Precision.p1_100) + "s (" + TimeExceedingFaultsString + ")" : "";
                bool isRunningTimeTicking = CurrentPhase == Phases.Started && !Round.Settings.HideRunningTime && !Round.Settings.HideRunningTimeWhileNotFinished;
                // Only a running countdown ticks down. A paused countdown is sent as fixed text.
                bool ticksDown = CurrentPhase == Phases.Countdown;
                x.IsRunningTimeTicking = isRunningTimeTicking || ticksDown;
                x.TicksDown = ticksDown;
                if (x.IsRunningTimeTicking)
                {
                    x.Time = "";
                    // While ticking, the receiver gets the current value in milliseconds instead
                    // of text; Value / 10 follows the ten-thousandths scale used above.
                    x.RunningTimeMs = RuntimeInCurrentPhaseForDisplay.Value / 10;
                }
                else
                {
                    x.Time = GetRuntimeinCurrentPhaseForDisplayString(false);
                    x.RunningTimeMs = null;
                }

            }
            else
            {
                x.Faults = "";
                x.TimeExceeding = "";
                x.Time = "";
                x.IsRunningTimeTicking = false;
                x.RunningTimeMs = null;
            }
            x.ShowMinutesAndSeconds = Round.Class.Tournament.Settings.DisplayShowMinutesAndSeconds;
            x.Total = TotalString;
            if (TeamCompetitor != null)
            {
                x.TeamRank = TeamCompetitor.RankString;
            }

            return x;
        }

        public RoundCompetitor CopyTo(Round targetRound)
        {
            // Finds the target entry by horse name and takes the first match; without one, a new
            // entry is created and added to the target's original startlist.
            RoundCompetitor c = targetRound.Startlist.FirstOrDefault(s => s.HorseName == HorseName);
            if (c == null)
            {
                c = new RoundCompetitor() { Round = targetRound, Horse = Horse, Rider = Rider, Bib = this.Bib };

                targetRound.OriginalStartlist.Add(c);
            }

            CopyResultsTo(c);

            return c;
        }

        public void CopyResultsTo(RoundCompetitor targetCompetitor)
        {
            // The target's obstacles are set up first so that the index-based copy below has
            // matching slots. Source obstacles beyond the target round's count are not copied.
            targetCompetitor.InitializeObstacles();
            targetCompetitor.CountdownStart = CountdownStart;
            // The same pause objects are added to the target, and countdown entries are repointed
            // to it; entries are appended to whatever the target already holds.
            foreach (PauseResumeTime prt in CountdownPauseResume)
            {
                prt.Competitor = targetCompetitor;
                targetCompetitor.CountdownPauseResume.Add(prt);
            }
            targetCompetitor.Start = Start;
            foreach (PauseResumeTime prt in PauseResume)
            {
                targetCompetitor.PauseResume.Add(prt);
            }
            targetCompetitor.Finish = Finish;
            targetCompetitor.PointsOrFaults = PointsOrFaults;
            targetCompetitor.Joker = Joker;
            targetCompetitor.TimeCorrection = TimeCorrection;
            targetCompetitor.JudgeScore = JudgeScore;
            int counter = 0;
            foreach (Obstacle o in Obstacles)
            {
                if (counter >= targetCompetitor.Obstacles.Count) break;
                targetCompetitor.Obstacles[counter].ValidJumps = o.ValidJumps;
                targetCompetitor.Obstacles[counter].InvalidJumps = o.InvalidJumps;
                targetCompetitor.Obstacles[counter].ManualScore = o.ManualScore;
                counter++;
            }
            // Status is copied last because each earlier setter runs Update, which may have
            // promoted the target on its own. This final assignment overrides that.
            targetCompetitor.Status = Status;
        }

        public void ClearResults()
        {
            // Impulses are cleared before scores. With no start or finish left, the Update run by
            // the Status reset cannot promote the entry back to Classified.
            ClearAllImpulses();
            ClearAllScores();
        }

        public void ClearAllImpulses()
        {
            // Each setter here runs Update. The pause lists are cleared in place, which does not
            // trigger Update itself.
            Finish = Time.Zero;
            PauseResume.Clear();
            Start = Time.Zero;
            CountdownPauseResume.Clear();
            CountdownStart = Time.Zero;
        }

        public void ClearAllScores()
        {
            TimeCorrection = new Time();
            // Called alone on a finished TableA run, this reset is undone at once by Update;
            // ClearResults avoids that by clearing impulses first.
            Status = RoundCompetitorStatus.NotStarted;
            JudgeScore = 0;
            Joker = 0;
            PointsOrFaults = 0;
            // Obstacle fields are reset directly and not through the Obstacles setter, so no
            // change notification is raised for the list.
            foreach (Obstacle o in Obstacles)
            {
                o.Score = 0;
                o.ManualScore = null;
                o.ValidJumps = 0;
                o.InvalidJumps = 0;
            }
        }


        internal void DummyResults()
        {
            // Fills in random faults and a random finish. The absolute value keeps the faults
            // non-negative, and the start impulse is left unchanged.
            PointsOrFaults = (decimal)Math.Abs(evdaro.Assorted.Random.Next(-10d, 12d, 0));
            Finish = Time.GetRandomTime(Time.FromSeconds(120), 30);
        }
    }
}
