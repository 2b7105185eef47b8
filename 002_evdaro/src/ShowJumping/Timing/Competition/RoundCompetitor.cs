/*
 * Models one competitor's entry in a round: start-list identity, timing impulses (countdown start,
 * start, pauses, finish), fault and score inputs, and obstacle jumps. From these it derives the
 * phase, runtimes, time penalties, totals, ranks and the strings sent to displays and the info
 * system. Most score and timing setters raise a change notification and call Update. Update may
 * promote the status from NotStarted to InJumpoff, then asks the owning Round to recompute. Almost
 * every derived value reads Round, Round.Settings and Round.Class settings, so a Round must be
 * assigned before they are used. Competitors of consecutive rounds are linked through
 * PreviousRoundCompetitor, whose totals and runtimes can be added in.
 */
using evdaro.Application.Entity;
using evdaro.Competition;
using ShowJumping.Exchange;
using ShowJumping.Exchange.Localization;
using ShowJumping.Web.Exchange;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace ShowJumping.Timing.Competition
{
	/// <summary>
	/// Persisted to the RoundCompetitors table; members marked NotMapped (rank, qualification
	/// flags, ranking links, round chaining) exist only at runtime.
	/// </summary>
	[Table("RoundCompetitors")]
	public class RoundCompetitor : Competitor
	{
		#region Idendification
		public int Id { get; set; }

		/// <summary>
		/// CreateFromPreviousRound carries this over unchanged, so the competitor objects of one
		/// ride in successive rounds share the same RideId.
		/// </summary>
		public int RideId { get; set; }
		#endregion


		#region ctor
		/// <summary>
		/// Defaults to a single rider; CreateStafette overrides this with Team.
		/// </summary>
		public RoundCompetitor()
		{
			Type = RoundCompetitorTypes.Rider;
		}

		/// <summary>
		/// Copies only identity and start-list data, not times or scores. Round is assigned before
		/// OutOfCompetition, so that setter's Update already runs against the new round. Members is
		/// assigned by reference, so both competitors share one list. The back link makes
		/// AggregatePenaltiesFromPreviousRound and the display aggregation work, and the new object
		/// is added to the current database context.
		/// </summary>
		public static RoundCompetitor CreateFromPreviousRound(RoundCompetitor previousComp, Round round)
		{
			RoundCompetitor newComp = new RoundCompetitor();
			newComp.RideId = previousComp.RideId;
			newComp.Type = previousComp.Type;
			newComp.Members = previousComp.Members;
			newComp.Rider = previousComp.Rider;
			newComp.Horse = previousComp.Horse;
			newComp.Round = round;
			newComp.Bib = previousComp.Bib;
			newComp.Team = previousComp.Team;
			newComp.OutOfCompetition = previousComp.OutOfCompetition;
			newComp.PreviousRoundCompetitor = previousComp;
			(DatabaseContext.CurrentDatabaseContext as DatabaseContext).RoundCompetiors.Add(newComp);
			return newComp;
		}

		/// <summary>
		/// Builds a team entry from a copy of the given list, so later changes to the caller's list
		/// do not affect it. The placeholder Rider carries the team name as Lastname, so
		/// RiderNameShort yields the team name, while RiderName and HorseName join the members with
		/// "/".
		/// </summary>
		public static RoundCompetitor CreateStafette(List<RoundCompetitor> members, string teamName, Round round)
		{
			return new RoundCompetitor()
			{
				Type = RoundCompetitorTypes.Team,
				Members = new List<RoundCompetitor>(members),
				Rider = new Rider() { Lastname = teamName },
				Team = teamName,
				Round = round,
			};
		}
		#endregion


		#region Startlist
		public int StartPosition { get; set; }

		public Round Round { get; set; }

		/// <summary>
		/// Reported by StartlistInfo as a trailing " hc".
		/// </summary>
		bool _outOfCompetition = false;
		public bool OutOfCompetition
		{
			get => _outOfCompetition;
			set
			{
				_outOfCompetition = value;
				OnPropertyChanged("OutOfCompetition");
				Update();
			}
		}

		/// <summary>
		/// Starts as an empty Rank rather than null, so RankString can read Rank.Value without a
		/// null check.
		/// </summary>
		Rank rank = new Rank();
		[NotMapped]
		public Rank Rank
		{
			get => rank;
			set
			{
				rank = value;
				OnPropertyChanged("Rank");
			}
		}

		RoundCompetitorStatus status = RoundCompetitorStatus.NotStarted;
		public RoundCompetitorStatus Status
		{
			get => status;
			set
			{
				status = value;
				OnPropertyChanged("Status");
				Update();
			}
		}

		public bool IsCurrentCompetitor => Round.SelectedCompetitor == this;

		/// <summary>
		/// Only a competitor still waiting or still in the competition counts as valid;
		/// ToInfosystem uses this to decide whether faults and times are sent.
		/// </summary>
		public bool HasValidState => Status == RoundCompetitorStatus.NotStarted || Status == RoundCompetitorStatus.InJumpoff;

		public string Team { get; set; }

		public List<RoundCompetitor> Members { get; set; }

		public RoundCompetitorTypes Type { get; set; }

		/// <summary>
		/// A bib of 0 or below yields an empty string, for example 0 -&gt; "" and 12 -&gt; "12".
		/// </summary>
		public string BibString
		{
			get
			{
				if (Bib <= 0)
				{
					return "";
				}
				return Bib.ToString();
			}
		}

		/// <summary>
		/// Teams show only the team name; riders get, for example, "#12 / &lt;head nr&gt; -
		/// &lt;rider&gt; / &lt;horse&gt; - &lt;team&gt;", with the team part left out when Team is
		/// empty.
		/// </summary>
		public string DisplayString
		{
			get
			{
				if (Type == RoundCompetitorTypes.Team)
				{
					return Team;
				}

				return "#" + Bib.ToString() + " / " + HorseHeadNr + " - " + RiderName + " / " + HorseName + (!string.IsNullOrEmpty(Team) ? " - " + Team : "");
			}
		}

		/// <summary>
		/// Members take precedence (for example "A/B" from their RiderNameShort values), then the
		/// rider's Name, then a localized fallback such as "Rider 12" built from the bib.
		/// </summary>
		public string RiderName
		{
			get
			{
				if (Members != null && Members.Count > 0)
					return string.Join("/", Members.Select(m => m.RiderNameShort));
				if (Rider != null)
					return Rider.Name;
				return string.Format("{0} {1}", ShowJumping.Exchange.Localization.Strings.Rider, Bib);
			}
		}

		/// <summary>
		/// Same precedence as RiderName but uses the rider's NameForOutput.
		/// </summary>
		public string RiderNameForOutput
		{
			get
			{
				if (Members != null && Members.Count > 0)
					return string.Join("/", Members.Select(m => m.RiderNameShort));
				if (Rider != null)
					return Rider.NameForOutput;
				return string.Format("{0} {1}", ShowJumping.Exchange.Localization.Strings.Rider, Bib);
			}
		}

		public string RiderCode => Rider != null ? Rider.Code : "";
		public string RiderNation => Rider != null ? Rider.Nation : "";
		public string RiderLastname => Rider != null ? Rider.Lastname : "";
		public string RiderFirstname => Rider != null ? Rider.Firstname : "";


		/// <summary>
		/// Unlike RiderName, the horse takes precedence over members, so a team entry without a
		/// horse shows the joined member horse names.
		/// </summary>
		public string HorseName
		{
			get
			{
				if (Horse != null)
					return Horse.Name;
				if (Members != null && Members.Count > 0)
					return string.Join("/", Members.Select(m => m.HorseName));
				return string.Format("{0} {1}", ShowJumping.Exchange.Localization.Strings.Horse, Bib);
			}
		}
		public string HorseHeadNr => Horse != null ? Horse.HeadNr : "";
		public string HorseDescendant => Horse != null ? Horse.Descendant : "";

		/// <summary>
		/// Empty unless the class setting ShowStarForSpecialRiders is on; this needs Round and
		/// Round.Class to be set.
		/// </summary>
		public string RiderLicenseStar => Rider != null && this.Round.Class.Settings.ShowStarForSpecialRiders ? Rider.LicenseStar : "";

		/// <summary>
		/// Used when joining team members, so each member contributes only a last name or the
		/// bib-based fallback.
		/// </summary>
		public string RiderNameShort
		{
			get
			{
				if (Rider != null)
				{
					return Rider.Lastname;
				}
				else
				{
					return string.Format("{0} {1}", ShowJumping.Exchange.Localization.Strings.Rider, Bib);
				}
			}
		}

		public bool IsTableCTotalReleased { get; set; }

		/// <summary>
		/// Any Type other than Rider or Team throws NotSupportedException.
		/// </summary>
		public string Name
		{
			get
			{
				switch (Type)
				{
					case RoundCompetitorTypes.Rider:
						return HorseName + " / " + RiderName + (!string.IsNullOrEmpty(Team) ? " (" + Team + ")" : "");
					case RoundCompetitorTypes.Team:
						return Team;
				}

				throw new NotSupportedException();
			}
		}

		public override string ToString()
		{
			return "LatestRoundCompetitor - " + RiderName + " - " + HorseName;
		}

		/// <summary>
		/// Used in the output: numbered with star
		/// </summary>
		public string RankString => (Rank.Value > 0 && Rank.Value < Int32.MaxValue ? Rank.Value.ToString() + "." : "") + RiderLicenseStar;

		public string StatusString
		{
			get
			{
				return Status.ToString();
			}
		}

		/// <summary>
		/// InJumpoff shows the rank, the terminal statuses show the raw enum name, and NotStarted
		/// shows nothing. The license star is then appended. Any other status throws.
		/// </summary>
		public string RankOrStateString
		{
			get
			{
				string result = "";

				switch (Status)
				{
					case RoundCompetitorStatus.InJumpoff:
						result = RankString; break;
					case RoundCompetitorStatus.Eliminated:
					case RoundCompetitorStatus.Retired:
					case RoundCompetitorStatus.Withdrawn:
					case RoundCompetitorStatus.BestTimeElapsed:
					case RoundCompetitorStatus.DoesNotStart:
						result = StatusString; break;
					case RoundCompetitorStatus.NotStarted: result = ""; break;
					default:
						throw new NotSupportedException();

				}

				result += RiderLicenseStar;

				return result;
			}
		}

		#endregion

		#region Scores
		/// <summary>
		/// Clock time at which the countdown began; Value 0 means no countdown yet, which
		/// CurrentPhase maps to NotStarted.
		/// </summary>
		Time countdownStart = Time.Zero;
		public Time CountdownStart
		{
			get => countdownStart;
			set
			{
				countdownStart = value;
				OnPropertyChanged("CountdownStart");
				Update();
			}
		}

		/// <summary>
		/// The countdown is paused while the last entry is not resumed. Adding or removing items
		/// does not go through this setter, so it does not call Update.
		/// </summary>
		ObservableCollection<PauseResumeTime> countdownPauseResume = new ObservableCollection<PauseResumeTime>();
		public ObservableCollection<PauseResumeTime> CountdownPauseResume
		{
			get => countdownPauseResume;
			set
			{
				countdownPauseResume = value;
				OnPropertyChanged("CountdownPauseResume");
				Update();
			}
		}


		/// <summary>
		/// Clock time of the start impulse; a positive Value puts the competitor into InCompetition
		/// unless finished or paused.
		/// </summary>
		Time start = Time.Zero;
		public Time Start
		{
			get => start;
			set
			{
				start = value;
				OnPropertyChanged("Start");
				Update();
			}
		}

		/// <summary>
		/// Pause intervals during the run; their durations are summed by PauseRuntime and excluded
		/// from the net runtime.
		/// </summary>
		ObservableCollection<PauseResumeTime> pauseResume = new ObservableCollection<PauseResumeTime>();
		public ObservableCollection<PauseResumeTime> PauseResume
		{
			get => pauseResume;
			set
			{
				pauseResume = value;
				OnPropertyChanged("PauseResume");
				Update();
			}
		}

		/// <summary>
		/// A positive Finish fixes the phase to Finished, and Finish &gt; Start makes IsFinished
		/// true, which lets Update promote the status.
		/// </summary>
		Time finish = Time.Zero;
		public Time Finish
		{
			get => finish;
			set
			{
				finish = value;
				OnPropertyChanged("Finish");
				Update();
			}
		}

		/// <summary>
		/// Added to the net runtime in CurrentRuntime; it can shift both time penalties and Table C
		/// totals.
		/// </summary>
		Time timeCorrection = Time.Zero;
		public Time TimeCorrection
		{
			get => timeCorrection;
			set
			{
				timeCorrection = value;
				OnPropertyChanged("TimeCorrection");
				Update();
			}
		}

		/// <summary>
		/// When its Value is positive it replaces the measured time in Runtime, even for a
		/// competitor without a finish.
		/// </summary>
		Time manualRuntime = new Time();
		public Time ManualRuntime
		{
			get => manualRuntime;
			set
			{
				manualRuntime = value;
				OnPropertyChanged("ManualRuntime");
				Update();
			}
		}

		/// <summary>
		/// Added as faults in Tables A and C, but subtracted from the score in A_IkarusTCE; see
		/// TotalPointsOrFaults.
		/// </summary>
		decimal pointsOrFaults;
		public decimal PointsOrFaults
		{
			get => pointsOrFaults;
			set
			{
				pointsOrFaults = value;
				OnPropertyChanged("PointsOrFaults");
				Update();
			}
		}

		decimal judgeScore;
		public decimal JudgeScore 
		{ 
			get => judgeScore;
			set
			{
				judgeScore = value;
				OnPropertyChanged("JudgeScore");
				Update(); 
			}
		}

		/// <summary>
		/// Subtracted in Tables A and C, added in non-speed A_IkarusTCE classes, and ignored in
		/// A_IkarusTCE speed classes.
		/// </summary>
		decimal joker;
		public decimal Joker 
		{ 
			get => joker;
			set
			{
				joker = value;
				OnPropertyChanged("Joker");
				Update(); 
			}
		}

		/// <summary>
		/// Unlike the other setters it raises no notification of its own; Update then raises one
		/// for all properties.
		/// </summary>
		bool toJumpOffOverride = false;
		public bool ToJumpOffOverride 
		{ 
			get => toJumpOffOverride;
			set
			{
				toJumpOffOverride = value;
				Update(); 
			}
		}

		public int Group { get; set; } = 0;

		/// <summary>
		/// Promotes only NotStarted to InJumpoff. Table A needs a finish, Table C also needs
		/// IsTableCTotalReleased, and A_IkarusTCE speed classes also need a positive JudgeScore. It
		/// writes the backing field, not the Status property, so the promotion does not re-enter
		/// Update. Without a Round it returns early, so setters used during construction have no
		/// effect on ranking.
		/// </summary>
		public void Update()
		{
			if (this.Round == null)
			{
				return;
			}

			switch (this.Round.Settings.Table)
			{
				case Tables.A:
					if (Status == RoundCompetitorStatus.NotStarted && IsFinished)
						status = RoundCompetitorStatus.InJumpoff;
					break;
				case Tables.C:
					if (Status == RoundCompetitorStatus.NotStarted && IsFinished && IsTableCTotalReleased)
						status = RoundCompetitorStatus.InJumpoff;
					break;
				case Tables.A_IkarusTCE:
					if (Status == RoundCompetitorStatus.NotStarted && IsFinished)
						if (this.Round.Class.Settings.Type != ClassTypes.Speed || this.JudgeScore > 0)
							status = RoundCompetitorStatus.InJumpoff;
					break;
			}

			// Lets the round re-rank after every change; the empty property name then notifies
			// bindings that every property may have changed.
			this.Round.Update(true);
			OnPropertyChanged("");
		}

		[NotMapped]
		public bool IsQualifiedForNextRoundAndNextRoundIsJumpOff { get; set; } = false;
		[NotMapped]
		public bool IsQualifiedForNextRoundAndNextRoundIsMedalJumpOff { get; set; } = false;

		public string IsQualifiedForNextRoundAndNextRoundIsJumpOffString => this.IsQualifiedForNextRoundAndNextRoundIsJumpOff ? "Q" : "";

		/// <summary>
		/// Chooses the reference time by phase: the clock while counting, the pause moment while
		/// paused, and Start once started, so the countdown freezes there. Remaining time is
		/// Countdown - (reference - CountdownStart - countdown pauses). For example, countdown 45
		/// s, start at 100 s, now 130 s and 5 s paused give 45 - 25 = 20 s. The result can go
		/// negative.
		/// </summary>
		public Time CurrentCountdown
		{
			get
			{
				Time countdownTime;

				switch (CurrentPhase)
				{
					case Phases.NotStarted: return this.Round.Settings.Countdown;
					case Phases.InCountdown: countdownTime = Clock.CurrentTime; break;
					case Phases.InCountdownPause: countdownTime = LatestCountdownPauseResume.Pause; break;
					default: countdownTime = Start; break;
				}

				if (this.Round == null || CountdownStart.Value == 0)
				{
					return this.Round.Settings.Countdown;
				}
				Time countdown = countdownTime.Subtract(CountdownStart, this.Round.Class.Settings.TimePrecision).Subtract(CountdownPauseRuntime);
				return this.Round.Settings.Countdown.Subtract(countdown);
			}
		}

		public PauseResumeTime LatestCountdownPauseResume => CountdownPauseResume.Count > 0 ? CountdownPauseResume[CountdownPauseResume.Count - 1] : null;

		/// <summary>
		/// Sums every countdown pause duration into a Time at 1/10000 precision.
		/// </summary>
		public Time CountdownPauseRuntime => new Time(CountdownPauseResume.Sum(p => p.PauseRuntime.Value), evdaro.Competition.Precision.p1_10000);


		/// <summary>
		/// Clock time at which the countdown reaches zero, for example 45 s + start 100 s + 5 s of
		/// pauses = 150 s.
		/// </summary>
		public Time CalculatedStartAfterElapsedCountdown => this.Round.Settings.Countdown.Add(CountdownStart).Add(CountdownPauseRuntime);

		/// <summary>
		/// True once the remaining countdown is zero or negative.
		/// </summary>
		public bool IsCountdownElapsedStart => CurrentCountdown.Value <= 0;

		[NotMapped]
		public RoundCompetitor NextRoundCompetitor { get; set; } = null;

		[NotMapped]
		public RoundCompetitor PreviousRoundCompetitor { get; set; } = null;

		/// <summary>
		/// Start shifted by all pause durations, so subtracting it from a later clock time gives
		/// the net running time. For example, start 200 s and 3 s of pauses give 203 s, and a
		/// finish at 265 s yields 62 s.
		/// </summary>
		public Time TimeOfDayForRuntime => new Time(Start.Value + PauseRuntime.Value, evdaro.Competition.Precision.p1_10000);

		/// <summary>
		/// Running uses the clock, paused uses the pause moment, and finished uses Finish. Not
		/// started or countdown phases yield zero.
		/// </summary>
		public Time CurrentNetRuntime
		{
			get
			{
				Time runtime;
				switch (CurrentPhase)
				{
					case Phases.InCompetition: runtime = Clock.CurrentTime; break;
					case Phases.Finished: runtime = Finish; break;
					case Phases.InCompetitionPause: runtime = LatestPauseResume.Pause; break;
					default: return Time.Zero;
				}
				return runtime.Subtract(TimeOfDayForRuntime, this.Round.Class.Settings.TimePrecision);
			}
		}

		public Time CurrentRuntime => CurrentNetRuntime + TimeCorrection;


		/// <summary>
		/// Measured time counts only when finished, so a running competitor has Runtime zero unless
		/// ManualRuntime is set.
		/// </summary>
		public Time Runtime
		{
			get
			{
				if (ManualRuntime.Value > 0) return ManualRuntime;

				return IsFinished ? CurrentRuntime : Time.Zero;
			}
		}

		public PauseResumeTime LatestPauseResume => PauseResume.Count > 0 ? PauseResume[PauseResume.Count - 1] : null;

		public Time PauseRuntime => new Time(PauseResume.Sum(p => p.PauseRuntime.Value), evdaro.Competition.Precision.p1_10000);

		/// <summary>
		/// A TimeAllowed of zero disables this; otherwise the excess is clamped at zero. Because it
		/// uses CurrentRuntime, it also grows while the run is in progress. For example, 70 s
		/// allowed and 72.35 s run give 2.35 s.
		/// </summary>
		public Time TimeExceeding
		{
			get
			{
				if (this.Round.Settings.TimeAllowed.Value == 0)
				{
					return Time.Zero;
				}

				Time timeExceeding = CurrentRuntime.Subtract(this.Round.Settings.TimeAllowed, this.Round.Class.Settings.TimePrecision);
				if (timeExceeding.Value < 0)
				{
					timeExceeding = Time.Zero;
				}
				return timeExceeding;
			}
		}

		public bool IsStarted => Start.Value > 0;
		/// <summary>
		/// Compares the Time values, so a finish recorded without a start still counts as finished.
		/// </summary>
		public bool IsFinished => Finish > Start;
		/// <summary>
		/// With an ideal time and ApplyPenaltiesForDifferenceToIdealtime set, the distance to the
		/// ideal time is penalised instead of the excess. Each started TimePenaltyUnit counts, so
		/// 2.35 s with a 1 s unit and 1 point gives ceil(2.35) = 3 faults, and with a 4 s unit
		/// gives 1. A unit of zero gives no faults.
		/// </summary>
		public decimal TimeExceedingFaults
		{
			get
			{
				Time timeCalc = (this.Round.Settings.IdealTime.Value > 0 && this.Round.Settings.ApplyPenaltiesForDifferenceToIdealtime) ? DifferenceToIdealTime : TimeExceeding;
				if (timeCalc.Value == 0) return decimal.Zero;
				return ((this.Round.Settings.TimePenaltyUnit.Value > 0) ? Math.Ceiling((decimal)timeCalc.Value / (decimal)this.Round.Settings.TimePenaltyUnit.Value) : decimal.Zero) * this.Round.Settings.TimePenaltyPoints;
			}
		}


		/// <summary>
		/// The absolute distance between Runtime and IdealTime, only for competitors in the
		/// competition. For example, ideal 80 s and runtime 77.5 s give 2.5 s.
		/// </summary>
		public Time DifferenceToIdealTime
		{
			get
			{
				if (this.Round.Settings.IdealTime.Value == 0)
					return Time.Zero;

				if (Status != RoundCompetitorStatus.InJumpoff) return Time.Zero;

				Time differenceToIdealTime = Runtime.Subtract(this.Round.Settings.IdealTime, this.Round.Class.Settings.TimePrecision);

				if (differenceToIdealTime.Value < 0)
				{
					differenceToIdealTime.Value *= -1;
				}
				return differenceToIdealTime;
			}
		}


		/// <summary>
		/// Terminal statuses show their localized name instead of a number; a status not listed
		/// throws NotImplementedException.
		/// </summary>
		public string TotalString
		{
			get
			{
				switch (Status)
				{
					case RoundCompetitorStatus.InJumpoff: return TotalScore.ToString(this.Round.Class.Settings.PointsPrecisionFormat);
					case RoundCompetitorStatus.Eliminated:
					case RoundCompetitorStatus.Retired:
					case RoundCompetitorStatus.Withdrawn:
					case RoundCompetitorStatus.BestTimeElapsed:
					case RoundCompetitorStatus.DoesNotStart: return Localization.GetText(StatusString);
					case RoundCompetitorStatus.NotStarted: return "";
					default:
						throw new NotImplementedException();
				}
			}
		}

		/// <summary>
		/// Used for grouping and ranking
		/// </summary>
		public decimal TotalScore
		{
			get
			{
				// Table A ranks by total faults. A_IkarusTCE speed classes without a judge score
				// rank with 0. Table C converts faults to seconds and adds them to the running
				// time, for example 61.2 s plus 4 faults = 65.2.
				switch (this.Round.Settings.Table)
				{
					case Tables.A: return TotalPointsOrFaults;
					case Tables.A_IkarusTCE:
						if (this.Round.Class.Settings.Type != ClassTypes.Speed || this.JudgeScore > 0)
						{
							return TotalPointsOrFaults;
						}
						return 0;
					case Tables.C: return (CurrentRuntime + Time.FromSeconds(TotalPointsOrFaults)).TotalSeconds;
				}
				throw new NotImplementedException();
			}
		}

		/// <summary>
		/// Checked in precedence order: finish, open run pause, start, open countdown pause,
		/// countdown start. With all of these checks, only a negative CountdownStart value reaches
		/// the exception.
		/// </summary>
		public Phases CurrentPhase
		{
			get
			{
				if (Finish.Value > 0)
				{
					return Phases.Finished;
				}

				if (PauseResume.Count > 0 && !PauseResume[PauseResume.Count - 1].IsResumed)
				{
					return Phases.InCompetitionPause;
				}

				if (Start.Value > 0)
				{
					return Phases.InCompetition;
				}

				if (CountdownPauseResume.Count > 0 && !CountdownPauseResume[CountdownPauseResume.Count - 1].IsResumed)
				{
					return Phases.InCountdownPause;
				}

				if (CountdownStart.Value > 0)
				{
					return Phases.InCountdown;
				}

				if (CountdownStart.Value == 0)
				{
					return Phases.NotStarted;
				}

				throw new NotSupportedException();
			}
		}


		#region Transmitting

		/// <summary>
		/// Uses the passed round, not this.Round, to mark the staged competitor. Bib is sent
		/// unformatted, so a bib of 0 appears as "0" here, unlike BibString.
		/// </summary>
		internal ShowJumping.Web.Exchange.StartlistCompetitor ToInfosystemStartlist(Round round)
		{
			ShowJumping.Web.Exchange.StartlistCompetitor result = new ShowJumping.Web.Exchange.StartlistCompetitor();
			result.StartPosition = this.StartPosition;
			result.Bib = this.Bib.ToString();
			result.HeadNr = this.HorseHeadNr;
			result.Rider = this.RiderNameForOutput;
			result.RiderCode = this.RiderCode;
			result.Nation = this.RiderNation;
			result.Horse = this.HorseName;
			result.HorseDescendant = this.HorseDescendant;
			result.Team = this.Team;

			//check if current competitor
			if (round.SelectedCompetitor == this)
			{
				result.IsStaged = true;
			}
			return result;
		}

		public string RuntimeString => Runtime.ToSecondsString(this.Round.Class.Settings.TimePrecision);

		public string TimeExceedingFaultsString => TimeExceedingFaults.ToString(this.Round.Class.Settings.PointsPrecisionFormat);

		/// <summary>
		/// Tables A and C use faults + time faults - joker + obstacle score, for example 4 + 1 - 0
		/// + 0 = 5. With aggregation, the previous round's total (which may itself aggregate) is
		/// added, so 4 earlier gives 9. A_IkarusTCE speed classes subtract faults from a positive
		/// judge score, or else just add up faults; other A_IkarusTCE classes build a score from
		/// obstacles, judge and joker minus faults.
		/// </summary>
		public decimal TotalPointsOrFaults
		{
			get
			{
				decimal result;

				switch (this.Round.Settings.Table)
				{
					case Tables.A:
					case Tables.C:
						result = this.PointsOrFaults + TimeExceedingFaults - Joker + ObstacleScore;
						if (this.Round.Settings.AggregatePenaltiesFromPreviousRound)
						{
							result += (PreviousRoundCompetitor != null ? PreviousRoundCompetitor.TotalPointsOrFaults : 0);
						}
						return result;
					case Tables.A_IkarusTCE:
						if (this.Round.Class.Settings.Type == ClassTypes.Speed)
						{
							if (this.JudgeScore > decimal.Zero)
								return this.JudgeScore - this.PointsOrFaults - TimeExceedingFaults;
							return this.PointsOrFaults + TimeExceedingFaults;
						}
						return ObstacleScore + JudgeScore + Joker - pointsOrFaults - TimeExceedingFaults;
				}

				throw new NotSupportedException();
			}
		}

		public string TotalPointsOrFaultsString => TotalPointsOrFaults.ToString(this.Round.Class.Settings.PointsPrecisionFormat);

		/// <summary>
		/// The compact format drops trailing zeros, for example 4.50 -&gt; "4.5".
		/// </summary>
		public string TotalPointsOrFaultsCompactString => TotalPointsOrFaults.ToString("###0.###");

		/// <summary>
		/// Replacing the list raises a notification but does not call Update, so totals are
		/// re-ranked only by a later Update.
		/// </summary>
		List<Obstacle> obstacles = new List<Obstacle>();
		public List<Obstacle> Obstacles
		{
			get => obstacles;
			set
			{
				obstacles = value;
				OnPropertyChanged("Obstacles");
			}
		}

		public decimal ObstacleScore => Obstacles.Sum(c => c.Score);


		public int JumpOffNr => this.Round.RoundIndex;

		/// <summary>
		/// decimal.MinValue is used as the "show nothing" value for a zero total and for a released
		/// Table C total; the string properties below turn it into "". In a second round or phase
		/// the previous round's total is added when AggregatePenaltiesForDisplay is set.
		/// </summary>
		public decimal TotalPointsOrFaultsForDisplay
		{
			get
			{
				decimal penalties = this.TotalPointsOrFaults;
				if (this.Round.Class.Settings.AggregatePenaltiesForDisplay && this.Round.IsSecondRoundOrPhase)
				{
					// add the penalties of the previous round for display
					penalties += (PreviousRoundCompetitor != null ? PreviousRoundCompetitor.TotalPointsOrFaults : 0);
				}

				if (penalties == 0) return decimal.MinValue;

				// Table C: no penalties are displayed once the total is released
				if (this.Round.Settings.Table == Tables.C && IsTableCTotalReleased)
				{
					return decimal.MinValue;
				}

				return penalties;
			}
		}


		public string TotalPointsOrFaultsForDisplayString
		{
			get
			{
				decimal penalties = this.TotalPointsOrFaultsForDisplay;
				if (penalties == decimal.MinValue) return "";
				return penalties.ToString(this.Round.Class.Settings.PointsPrecisionFormat);
			}
		}

		public string TotalPointsOrFaultsForDisplayCompactString
		{
			get
			{
				decimal penalties = this.TotalPointsOrFaultsForDisplay;
				if (penalties == decimal.MinValue) return "";
				return penalties.ToString("####0.####");
			}
		}

		/// <summary>
		/// Statuses other than NotStarted and InJumpoff show an empty Time. Countdown phases show
		/// the remaining countdown, and the run phases show the running time with optional
		/// additions from the previous round.
		/// </summary>
		public Time RuntimeInCurrentPhaseForDisplay
		{
			get
			{
				// Converts seconds to Time.Value units, for example a Table C total of 65.2
				// becomes 652000.
				int timeFactor = 10000;
				if (Status != RoundCompetitorStatus.NotStarted && Status != RoundCompetitorStatus.InJumpoff)
				{
					return new Time();
				}

				Time runtime;
				switch (CurrentPhase)
				{
					case Phases.NotStarted: return this.Round.Settings.Countdown;
					case Phases.InCountdown:
					case Phases.InCountdownPause:
						return CurrentCountdown;


					case Phases.InCompetition:
					case Phases.InCompetitionPause:
					case Phases.Finished:
						runtime = CurrentRuntime;

						// Table C: use the total score as running time once the total is released
						if (this.Round.Settings.Table == Tables.C && IsTableCTotalReleased)
						{
							runtime.Value = (int)(TotalScore * timeFactor);
						}

						if (this.Round.Class.Settings.AggregateRuntimesForDisplay && this.Round.IsSecondRoundOrPhase)
						{
							// add the runtime of the previous round for display
							runtime.Value += (PreviousRoundCompetitor != null ? PreviousRoundCompetitor.Runtime.Value : 0);
						}

						// two rounds with total runtime ranking: add the total score of the previous round
						if (this.Round.Class.Settings.TwoRoundsRankingType == TwoRoundsRankingTypes.TotalRuntime && this.Round.IsSecondRoundOrPhase)
						{
							runtime.Value += (int)((PreviousRoundCompetitor != null ? PreviousRoundCompetitor.TotalScore : 0) * timeFactor);
						}
						return runtime;
				}

				throw new NotImplementedException();
			}
		}

		/// <summary>
		/// Allows running tenths; ToInfosystem calls the private variant with false instead.
		/// </summary>
		public string RuntimeInCurrentPhaseForDisplayString
		{
			get => GetRuntimeinCurrentPhaseForDisplayString(true);
		}

		/// <summary>
		/// Do note allow displaying of running tenth with for example HTML output
		/// </summary>
		string GetRuntimeinCurrentPhaseForDisplayString(bool allowRunningTenths)
		{
			Time runtime = RuntimeInCurrentPhaseForDisplay;
			if (runtime == null) return "";
			switch (CurrentPhase)
			{
				case Phases.NotStarted: return runtime.ToRuntimeOrSeconds(this.Round.Class.Settings.TimePrecision, this.Round.Class.Tournament.Settings.DisplayShowMinutesAndSeconds);
				case Phases.InCountdown:
				case Phases.InCountdownPause:
					if (this.Round.Class.Tournament.Settings.ShowRunningTenths && allowRunningTenths)
					{
						return runtime.ToRuntimeOrSeconds(Precision.p1_10, this.Round.Class.Tournament.Settings.DisplayShowMinutesAndSeconds) + "  ";
					}
					return runtime.ToRuntimeOrSeconds(Precision.p1_1, this.Round.Class.Tournament.Settings.DisplayShowMinutesAndSeconds) + "   ";

				case Phases.InCompetition:
				case Phases.InCompetitionPause:
					if (this.Round.Settings.HideRunningTime || this.Round.Settings.HideRunningTimeWhileNotFinished) return "";
					if (this.Round.Class.Tournament.Settings.ShowRunningTenths && allowRunningTenths)
					{
						return runtime.ToRuntimeOrSeconds(Precision.p1_10, this.Round.Class.Tournament.Settings.DisplayShowMinutesAndSeconds) + " ";
					}
					return runtime.ToRuntimeOrSeconds(Precision.p1_1, this.Round.Class.Tournament.Settings.DisplayShowMinutesAndSeconds) + "   ";
				case Phases.Finished:
					if (this.Round.Settings.HideRunningTime) return "";
					return runtime.ToRuntimeOrSeconds(this.Round.Class.Settings.TimePrecision, this.Round.Class.Tournament.Settings.DisplayShowMinutesAndSeconds);
			}
			return "";
		}

		/// <summary>
		/// The caller passes the runtime and the precision used while running. Hidden times and
		/// unmatched phases give twelve spaces rather than an empty string, keeping the field
		/// width.
		/// </summary>
		public string GetRuntimeInCurrentPhaseForDaldemexDisplayString(Time runtime, Precision runningTimePrecision)
		{
			switch (CurrentPhase)
			{
				case Phases.NotStarted: return runtime.ToDaldemexGazRuntimeOrSecondsString(this.Round.Class.Settings.TimePrecision, this.Round.Class.Tournament.Settings.DisplayShowMinutesAndSeconds);
				case Phases.InCountdown:
				case Phases.InCountdownPause:
					return runtime.ToDaldemexGazRuntimeOrSecondsString(runningTimePrecision, this.Round.Class.Tournament.Settings.DisplayShowMinutesAndSeconds);
				case Phases.InCompetition:
				case Phases.InCompetitionPause:
					if (this.Round.Settings.HideRunningTime || this.Round.Settings.HideRunningTimeWhileNotFinished)
						return "            ";
					return runtime.ToDaldemexGazRuntimeOrSecondsString(runningTimePrecision, this.Round.Class.Tournament.Settings.DisplayShowMinutesAndSeconds);
				case Phases.Finished:
					if (this.Round.Settings.HideRunningTime)
						return "            ";
					return runtime.ToDaldemexGazRuntimeOrSecondsString(this.Round.Class.Settings.TimePrecision, this.Round.Class.Tournament.Settings.DisplayShowMinutesAndSeconds);
			}
			return "            ";
		}
		#endregion


		#region Rankings
		/// <summary>
		/// Runtime links to the class-level and team ranking entries, read by RankForDisplay and
		/// ToInfosystem.
		/// </summary>
		ClassCompetitor classCompetitor;
		ClassCompetitor teamCompetitor;

		[NotMapped]
		public ClassCompetitor ClassCompetitor { get => classCompetitor; set { classCompetitor = value; OnPropertyChanged("ClassCompetitor"); } }
		[NotMapped]
		public ClassCompetitor TeamCompetitor { get => teamCompetitor; set { teamCompetitor = value; OnPropertyChanged("TeamCompetitor"); } }

		/// <summary>
		/// Rank of the class competitor if assigned, otherwise the own rank
		/// </summary>
		public Rank RankForDisplay => this.ClassCompetitor != null ? ClassCompetitor.Rank : Rank;


		/// <summary>
		/// Rank 0, Int32.MaxValue on the own rank, or a round with HideRank set all give "",
		/// otherwise for example 2 -&gt; "2.".
		/// </summary>
		public string RankForDisplayString
		{
			get
			{
				Rank rank = RankForDisplay;
				if (rank != null && rank.Value > 0 && this.Rank.Value < Int32.MaxValue && !this.Round.Settings.HideRank)
				{
					return rank.Value.ToString() + ".";
				}
				return "";
			}
		}

		/// <summary>
		/// International classes always show the English status text, regardless of the current
		/// language.
		/// </summary>
		public string RankOrStateForDisplayString
		{
			get
			{
				switch (Status)
				{
					case RoundCompetitorStatus.InJumpoff:
						return RankForDisplayString;
					case RoundCompetitorStatus.Eliminated:
					case RoundCompetitorStatus.Retired:
					case RoundCompetitorStatus.Withdrawn:
					case RoundCompetitorStatus.BestTimeElapsed:
					case RoundCompetitorStatus.DoesNotStart:
						if (this.Round.Class.Settings.IsInternationalClass) return Localization.GetEnglishText(StatusString);
						return Localization.GetText(StatusString);
					case RoundCompetitorStatus.NotStarted: return "";
					default:
						throw new NotSupportedException();
				}
			}
		}
		#endregion


		#region Info

		/// <summary>
		/// A status other than NotStarted takes precedence over the phase, so a waiting competitor
		/// in the countdown shows the localized phase name instead.
		/// </summary>
		public string StartlistInfo
		{
			get
			{
				string result = "";
				if (Status != RoundCompetitorStatus.NotStarted)
				{
					result = Localization.GetText(Status.ToString()); ;
				}
				else if (CurrentPhase != Phases.NotStarted)
				{
					result = Localization.GetText(CurrentPhase.ToString());
				}

				if (OutOfCompetition) result += " hc";

				return result;
			}
		}

		#endregion


		#region Obstacle jumps


		/// <summary>
		/// Trims to the round's obstacle count, appends obstacles for missing indexes, and binds
		/// each to the round obstacle at the same index. The final assignment installs a fresh
		/// list, so the Obstacles setter notifies after the contents are complete.
		/// </summary>
		public void InitializeObstacles()
		{
			this.Obstacles = this.Obstacles.Take(this.Round.Settings.Obstacles.Count).ToList();
			for (int i = 0; i < this.Round.Settings.Obstacles.Count; i++)
			{
				// Hack: Round.Settings (and around with it the obstacles) can be set after competitor is created; so create obstacle if needed
				if (this.Obstacles.Count <= i)
				{
					Obstacle obstacle = new Obstacle() { RoundCompetitor = this };
					this.Obstacles.Add(obstacle);
				}

				this.Obstacles[i].RoundObstacle = this.Round.Settings.Obstacles[i];
			}

			this.Obstacles = new List<Obstacle>(this.Obstacles);
		}


		#endregion



		#region Exchange
		/// <summary>
		/// Table C exports the total score, faults included, as a time instead of the plain
		/// runtime.
		/// </summary>
		public Time RuntimeForExchange
		{
			get
			{
				switch (this.Round.Settings.Table)
				{
					case Tables.A:
					case Tables.A_IkarusTCE:
						return Runtime;
					case Tables.C:
						// use score for imported times in table C (imported from other systems with TotalScore)
						return Time.FromSeconds(this.TotalScore);
				}
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Determines the behavior for Ranking of the rider in a team
		/// </summary>
		[NotMapped]
		public bool CountInTeam { get; internal set; } = false;
		#endregion

		/// <summary>
		/// Requires a finish and either a clear round or a class setting that lets competitors with
		/// penalties into the second phase.
		/// </summary>
		public bool QualifyForSecondPhase
		{
			get => IsFinished && (TotalPointsOrFaults == 0 || this.Round.Class.Settings.TwoPhasesAllowWithPenaltiesToSecondPhase);
		}

		/// <summary>
		/// Expressions to transmit (prepared for HTML output)
		/// </summary>
		public CurrentRider ToInfosystem()
		{
			CurrentRider result = new CurrentRider();
			result.Phase = Localization.GetText(this.CurrentPhase.ToString());
			result.Bib = this.BibString;
			result.HeadNr = this.HorseHeadNr;
			result.Rider = this.RiderNameForOutput;
			result.RiderCode = this.RiderCode;
			result.Nation = this.RiderNation;
			result.Horse = this.HorseName;
			result.HorseDescendant = this.HorseDescendant;
			result.Team = this.Team;

			result.Rank = this.RankOrStateForDisplayString;

			// Statuses such as Eliminated send no faults or times, only the rank or status text
			// and the total.
			if (this.HasValidState)
			{
				result.Faults = this.TotalPointsOrFaultsForDisplayCompactString;
				result.TimeExceeding = this.TimeExceeding.Value > 0 ? this.TimeExceeding.ToSecondsString(Precision.p1_100) + "s (" + this.TimeExceedingFaultsString + ")" : "";

				// Ticks only in the running phase when the time is not hidden, or during an
				// unpaused countdown, which ticks down.
				bool isTicking = (this.CurrentPhase == Phases.InCompetition && (!this.Round.Settings.HideRunningTime && !this.Round.Settings.HideRunningTimeWhileNotFinished));
				bool ticksDown = this.CurrentPhase == Phases.InCountdown;
				result.IsRunningTimeTicking = isTicking || ticksDown;
				result.TicksDown = ticksDown;
				if (result.IsRunningTimeTicking)
				{
					result.Time = "";
					// Sends raw milliseconds for the client to animate, converting from
					// ten-thousandths, for example 623500 -> 62350 ms, and leaves Time empty.
					result.RunningTimeMs = this.RuntimeInCurrentPhaseForDisplay.Value / 10;
				}
				else
				{
					// Uses a formatted string without running tenths when the time is not ticking.
					result.Time = this.GetRuntimeinCurrentPhaseForDisplayString(false);
					result.RunningTimeMs = null;
				}
			}
			else
			{
				result.Faults = "";
				result.TimeExceeding = "";
				result.Time = "";
				result.IsRunningTimeTicking = false;
				result.RunningTimeMs = null;
			}

			result.ShowMinutesAndSeconds = this.Round.Class.Tournament.Settings.DisplayShowMinutesAndSeconds;

			result.Total = TotalString;

			if (this.TeamCompetitor != null)
			{
				result.TeamRank = this.TeamCompetitor.RankString;
			}

			return result;
		}
		#endregion

		#region Copy or clear

		/// <summary>
		/// Finds the target by HorseName (first match only). A new competitor is created with
		/// horse, rider and bib and added to OriginalStartlist, then results are copied onto
		/// whichever was found.
		/// </summary>
		public RoundCompetitor CopyTo(Round targetRound)
		{
			RoundCompetitor targetCompetitor = targetRound.Startlist.FirstOrDefault(s => s.HorseName == this.HorseName);
			if (targetCompetitor == null)
			{
				targetCompetitor = new RoundCompetitor()
				{
					Round = targetRound,
					Horse = this.Horse,
					Rider = this.Rider,
					Bib = this.Bib,
				};

				targetRound.OriginalStartlist.Add(targetCompetitor);
			}

			this.CopyResultsTo(targetCompetitor);
			return targetCompetitor;
		}

		public void CopyResultsTo(RoundCompetitor targetCompetitor)
		{
			// The target's obstacles must exist before the index-based copy below; source
			// obstacles beyond the target round's count are not copied.
			targetCompetitor.InitializeObstacles();

			targetCompetitor.CountdownStart = this.CountdownStart;
			// The countdown pause objects are moved to the target by reassigning their Competitor;
			// run pauses are added as the same objects without that reassignment.
			foreach (PauseResumeTime pp in CountdownPauseResume)
			{
				pp.Competitor = targetCompetitor;
				targetCompetitor.CountdownPauseResume.Add(pp);
			}

			targetCompetitor.Start = this.Start;
			foreach (PauseResumeTime pr in this.PauseResume)
			{
				targetCompetitor.PauseResume.Add(pr);
			}

			targetCompetitor.Finish = this.Finish;
			targetCompetitor.PointsOrFaults = this.PointsOrFaults;
			targetCompetitor.Joker = this.Joker;
			targetCompetitor.TimeCorrection = this.TimeCorrection;
			targetCompetitor.JudgeScore = this.JudgeScore;

			// Copy obstacle jumps
			int i = 0;
			foreach (Obstacle obstacle in this.Obstacles)
			{
				if (i >= targetCompetitor.Obstacles.Count) break;
				targetCompetitor.Obstacles[i].ValidJumps = obstacle.ValidJumps;
				targetCompetitor.Obstacles[i].InvalidJumps = obstacle.InvalidJumps;
				targetCompetitor.Obstacles[i].ManualScore = obstacle.ManualScore;
				i++;
			}

			// Set last because the earlier setters each run Update, which may promote the status;
			// this makes the target end with the source's status.
			targetCompetitor.Status = this.Status;
		}

		/// <summary>
		/// Impulses are cleared before scores, so Finish is already zero when Status returns to
		/// NotStarted and Update cannot promote it again.
		/// </summary>
		public void ClearResults()
		{
			this.ClearAllImpulses();
			this.ClearAllScores();
		}

		/// <summary>
		/// Finish is cleared before Start, so no intermediate Update sees Finish &gt; Start with an
		/// old finish still in place.
		/// </summary>
		public void ClearAllImpulses()
		{
			this.Finish = Time.Zero;
			PauseResume.Clear();
			this.Start = Time.Zero;
			CountdownPauseResume.Clear();
			this.CountdownStart = Time.Zero;
		}

		/// <summary>
		/// Resets the status and the score inputs, including each obstacle's score, manual score
		/// and jump counts.
		/// </summary>
		public void ClearAllScores()
		{
			TimeCorrection = new Time();
			Status = RoundCompetitorStatus.NotStarted;
			JudgeScore = 0;
			Joker = 0;
			PointsOrFaults = 0;
			foreach (Obstacle obstacle in this.Obstacles)
			{
				obstacle.Score = 0;
				obstacle.ManualScore = null;
				obstacle.ValidJumps = 0;
				obstacle.InvalidJumps = 0;
			}
		}

		/// <summary>
		/// The absolute value keeps the random faults from going negative; Finish is set from
		/// Time.GetRandomTime while Start stays as it is.
		/// </summary>
		internal void DummyResults()
		{
			this.PointsOrFaults = Math.Abs((decimal)evdaro.Assorted.Random.Next(-10D, 12D));
			this.Finish = Time.GetRandomTime(Time.FromSeconds(120), 30);
		}
        #endregion
    }
}
