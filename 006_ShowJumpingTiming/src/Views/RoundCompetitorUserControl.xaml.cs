using Localization = ShowJumping.Exchange.Localization.Localization;
using evdaro.Application;
using evdaro.Communication.Timing;
using evdaro.Competition;
using evdaro.Wpf;
using ShowJumping.Timing.Communication;
using ShowJumping.Timing.Competition;
using ShowJumping.Timing.Windows;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using ShowJumping.Exchange.Localization;

namespace ShowJumping.Timing.Views
{
	/// <summary>
	/// Interaction logic for RoundCompetitorUserControl.xaml
	/// </summary>
	public partial class RoundCompetitorUserControl : UserControl
	{
		#region Construction
		/// <summary>
		/// Consructor
		/// </summary>
		public RoundCompetitorUserControl()
		{
			// Must run first, because every step below uses named elements such as StatusComboBox
			// and the shortcut text blocks.
			InitializeComponent();

			// When the running application is not App, ap is null and the constructor stops here,
			// leaving no sounds loaded, no DataContext handler attached and no shortcut texts
			// filled.
			ap = System.Windows.Application.Current as App;

			if (ap == null)
				return;

			// The tournament is read once here and kept in ds. Later changes to the database's
			// selected tournament do not replace it.
			ds = ap.Database.SelectedTournament;        

			// Each sound is loaded once. A null setting or a file that cannot be found or opened
			// gives a null player, and PlaySound skips null players, so that sound simply stays
			// silent.
			startSound = LoadSound(ap.Settings.StartedSoundFile);
			countdownStartedSound = LoadSound(ap.Settings.CountdownStartedSoundFile);
			countdownWarningSound = LoadSound(ap.Settings.CountdownWarningSoundFile);
			finishSound = LoadSound(ap.Settings.FinishSoundFile);
			pauseSound = LoadSound(ap.Settings.PauseSoundFile);
			resumeSound = LoadSound(ap.Settings.ResumeSoundFile);
			timeAllowedWarningSound = LoadSound(ap.Settings.TimeAllowedWarningSoundFile);
			idealTimeWarningSound = LoadSound(ap.Settings.IdealTimeWarningSoundFile);
			timeLimitWarningSound = LoadSound(ap.Settings.TimeLimitWarningSoundFile);

			DataContextChanged += OnDataContextChanged;

			// Adds one localized entry per RoundCompetitorStatus name, in the order Enum.GetNames
			// returns them.
			foreach (var status in System.Enum.GetNames(typeof(RoundCompetitorStatus)))
			{
				StatusComboBox.Items.Add(Localization.GetText(status));
			}

			ap.KeyboardSettings.BindingsChanged += Bindings_Changed;

			// Called once by hand so the shortcut labels are filled before any bindings change.
			// The handler ignores both arguments, so passing nulls is harmless.
			Bindings_Changed(null, null);
		}

		void Bindings_Changed(object sender, evdaro.Settings.BindingsChangedEventArgs e)
		{
			// String concatenation treats a null ReadableKeyboardKeys as empty, so a command
			// without keys shows " ()" here instead of throwing.
			ClearAllTimingShortcutTextBlock.Text = " (" + ap.KeyboardSettings.GetCommand(KeyboardMeanings.ClearAllTiming.ToString()).ReadableKeyboardKeys + ")";
			FalseImpulseShortcutTextBlock.Text = " (" + ap.KeyboardSettings.GetCommand(KeyboardMeanings.FalseImpulse.ToString()).ReadableKeyboardKeys + ")";

			TimeCorrectionTextBlock.Text =
				ap.KeyboardSettings.GetCommand(KeyboardMeanings.TimeCorrectionMax.ToString()).ReadableKeyboardKeys + "/" +
				ap.KeyboardSettings.GetCommand(KeyboardMeanings.TimeCorrectionMin.ToString()).ReadableKeyboardKeys;


			// These labels are assigned directly rather than concatenated, so the null-coalescing
			// turns a missing key text into an empty label.
			AddPointsShortcutTextBlock.Text = ap.KeyboardSettings.GetCommand(KeyboardMeanings.FaultsMax.ToString()).ReadableKeyboardKeys ?? "";
			RemovePointsShortcutTextBlock.Text = ap.KeyboardSettings.GetCommand(KeyboardMeanings.FaultsMin.ToString()).ReadableKeyboardKeys ?? "";

			StartCountdownShortcutTextBlock.Text = ap.KeyboardSettings.GetCommand(KeyboardMeanings.CountdownStart.ToString()).ReadableKeyboardKeys ?? "";
			PauseCountdownShortcutTextBlock.Text = ap.KeyboardSettings.GetCommand(KeyboardMeanings.CountdownPauseResume.ToString()).ReadableKeyboardKeys ?? "";
			StartShortcutTextBlock.Text = ap.KeyboardSettings.GetCommand(KeyboardMeanings.Start.ToString()).ReadableKeyboardKeys ?? "";
			// Shows the same CountdownPauseResume keys as the countdown pause label, because one
			// command serves both; AssignCountdownPauseOrResume chooses the action from the phase.
			PauseShortcutTextBlock.Text = ap.KeyboardSettings.GetCommand(KeyboardMeanings.CountdownPauseResume.ToString()).ReadableKeyboardKeys ?? "";
			StopShortcutTextBlock.Text = ap.KeyboardSettings.GetCommand(KeyboardMeanings.Finish.ToString()).ReadableKeyboardKeys ?? "";
		}

		/// <summary>
		/// Returns an opened MediaPlayer for the configured file, or null when there is no name, no
		/// such file, or any exception occurs.
		/// </summary>
		private MediaPlayer LoadSound(string fileName)
		{
			if (fileName == null)
				return null;

			// Removes the current directory prefix, so an absolute path under the working
			// directory becomes relative. File.Exists and GetFullPath then resolve it against the
			// current directory again.
			fileName = fileName.Replace(Assorted.GetCurrentDirectory() + @"\", "");

			try
			{
				if (File.Exists(fileName) == false)
					return null;

				var player = new MediaPlayer();

				player.Open(new Uri(Path.GetFullPath(fileName), UriKind.Absolute));

				return player;
			}
			catch
			{
			}

			return null;
		}
		#endregion

		#region Data Properties
		private App ap;
		private Tournament ds;

		/// <summary>
		/// Holds the timestamp of a first manual countdown press until LogCountdownPress consumes
		/// it on the second press. Any matched impulse in LinkTimestamp discards it.
		/// </summary>
		private Timestamp cmt;

		private MediaPlayer startSound { get; set; }
		private MediaPlayer countdownStartedSound { get; set; }
		private MediaPlayer countdownWarningSound { get; set; } 
		private MediaPlayer finishSound { get; set; }
		private MediaPlayer pauseSound { get; set; }
		private MediaPlayer resumeSound { get; set; }
		private MediaPlayer timeAllowedWarningSound { get; set; }
		private MediaPlayer idealTimeWarningSound { get; set; }
		private MediaPlayer timeLimitWarningSound { get; set; }

		/// <summary>
		/// The whole second at which the countdown warning last played, so each second triggers it
		/// at most once.
		/// </summary>
		private int lastCountdownSeconds;

		/// <summary>
		/// The competitor whose PropertyChanged is currently subscribed. It is kept so the handler
		/// can be removed when the DataContext moves on.
		/// </summary>
		private RoundCompetitor notifiedRoundCompetitor;

		private bool sendsCurrentRiderToInfosystem = true;

		/// <summary>
		/// True from the moment a send is queued until the dispatcher runs it. It keeps a burst of
		/// changes down to one queued send.
		/// </summary>
		private bool infosystemSendQueued;

		/// <summary>
		/// For each warning player, the competitor it last played for. PlaySound with a limit uses
		/// it to play each warning only once per competitor.
		/// </summary>
		private Dictionary<MediaPlayer, RoundCompetitor> lastPlayed = new Dictionary<MediaPlayer, RoundCompetitor>();

		/// <summary>
		/// Every currently loaded obstacle checkbox, valid and invalid alike. Loaded and Unloaded
		/// keep the list current, and ClearAllScores unchecks all entries.
		/// </summary>
		private List<CheckBox> validJumpCheckBoxes = new List<CheckBox>();

		/// <summary>
		/// The competitor flagged by the wrong-competitor checkbox. ReassignWrongCompetitor moves
		/// its results once the DataContext becomes a different rider or horse.
		/// </summary>
		private RoundCompetitor wrongSelectedRoundCompetitor;

		/// <summary>
		/// Null when there is no DataContext or the DataContext is not a RoundCompetitor.
		/// </summary>
		RoundCompetitor CurrentCompetitor
		{
			get { return this.DataContext as RoundCompetitor; }
		}

		private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			#region Phase double countdown 
			RoundCompetitor currentCompetitor = CurrentCompetitor;

			// Notification is rewired before anything else, so property changes made below already
			// reach the infosystem queue.
			LinkCurrentCompetitor(currentCompetitor);
			
			if (currentCompetitor != null)
			{
				ap.Printer.PrintLine(currentCompetitor.Bib + " geladen.");

				var startOnStage = ds.SelectedClass.Settings.StartCountdownOnStage || ds.Settings.StartCountdownOnStage;

				// The countdown starts automatically only when either the class or the tournament
				// setting allows it, the control is loaded, no countdown start is recorded yet and
				// the status is still NotStarted.
				bool activateCountdown =
					startOnStage && this.IsLoaded && currentCompetitor.CountdownStart.Value == 0 && currentCompetitor.Status == RoundCompetitorStatus.NotStarted;

				if (activateCountdown)
				{
					// A system timestamp at the current clock on the countdown-start channel.
					// Going through LinkTimestamp applies the phase rules and adds it to the
					// tournament's timestamps, prints it and saves, just as for a device impulse.
					Timestamp timestamp = new Timestamp(ap.Settings.ChannelCountdownStart, Clock.CurrentTime, TimestampSources.System, evdaro.Communication.Timing.ChannelTypes.Impulse);

					LinkTimestamp(timestamp, true, false);
				}
			}
			else
			{
				ap.Printer.PrintLine("Kein Teilnehmer geladen.");
			}
			#endregion

			// Runs after the countdown handling. If a competitor was flagged as wrong, its results
			// move to the newly selected one here.
			ReassignWrongCompetitor(currentCompetitor);

			#region Buttons Visible
			// The jump-off override is shown only when the round has a following round.
			JumpOffOverrideCheckBox.Visibility =
				currentCompetitor == null || currentCompetitor.Round.NextRound == null ? Visibility.Collapsed : Visibility.Visible;

			ReleaseTableCResultButton.Visibility =
			currentCompetitor != null && currentCompetitor.Round.Settings.Table == Tables.TableC ? Visibility.Visible : Visibility.Collapsed ;

			// Shown only for the first round of a two-phase class that has a following round.
			NextPhaseButton.Visibility = currentCompetitor != null && currentCompetitor.Round.Class.Settings.Type == ClassTypes.TwoPhase && currentCompetitor.Round.RoundIndex == 0 && currentCompetitor.Round.NextRound != null ? Visibility.Visible : Visibility.Collapsed;

			// Shown only when the next round is an American-style jump-off and the tournament does
			// not switch to it automatically; otherwise AutoSelectAmericanStyleJumpOff switches
			// after a clear finish.
			NextAmericanStyleJumpOffButton.Visibility =
				currentCompetitor != null && currentCompetitor.Round.NextRound != null && currentCompetitor.Round.NextRound.Settings.IsAmericanStyleJumpOff == true 
				&& currentCompetitor.Round.Class.Tournament.Settings.AutomaticallyGoToAmericanJumpOff == false ? Visibility.Visible : Visibility.Collapsed;

			// Needs a previous round to return to, and applies to two-phase classes or
			// American-style jump-off rounds.
			OnlyPreviousRoundCountsButton.Visibility = currentCompetitor != null && currentCompetitor.Round.PreviousRound != null && 
				(currentCompetitor.Round.Class.Settings.Type == ClassTypes.TwoPhase || currentCompetitor.Round.Settings.IsAmericanStyleJumpOff == true) 
				? Visibility.Visible : Visibility.Collapsed;

			#endregion
		}

		private void LinkCurrentCompetitor(RoundCompetitor c)
		{
			// Unsubscribing from the old competitor stops its later changes from triggering sends
			// for a rider who is no longer shown.
			if (notifiedRoundCompetitor != null)
				notifiedRoundCompetitor.PropertyChanged -= OnCurrentCompetitorPropertyChanged;

			notifiedRoundCompetitor = c;

			if (c != null)
				c.PropertyChanged += OnCurrentCompetitorPropertyChanged;

			// Queued even for null; the send itself returns early when there is no competitor.
			QueueInfosystemSend();
		}

		private void OnCurrentCompetitorPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			QueueInfosystemSend();
		}

		/// <summary>
		/// Coalesces sends. For example, three PropertyChanged events in one burst set the flag on
		/// the first and return early on the other two, so one send runs at Background priority
		/// after the dispatcher's higher-priority work.
		/// </summary>
		private void QueueInfosystemSend()
		{
			if (infosystemSendQueued)
				return;

			infosystemSendQueued = true;

			Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(DoSendCurrentRiderToInfosystem));
		}

		private void DoSendCurrentRiderToInfosystem()
		{
			// The flag is cleared before sending, so a change raised during the send queues a
			// fresh one instead of being lost.
			infosystemSendQueued = false;
			SendCurrentRiderToInfosystemIfRequired();
		}

		private void SendCurrentRiderToInfosystemIfRequired()
		{
			RoundCompetitor rc = CurrentCompetitor;

			// Nothing is sent while sending is switched off, with no competitor, or with no
			// selected class.
			if (SendsCurrentRiderToInfosystem == false || rc == null || ds.SelectedClass == null)
				return;

			ap.InfosystemExchange.CurrentRiderChanged(rc);
		}

		public bool SendsCurrentRiderToInfosystem
		{
			get { return sendsCurrentRiderToInfosystem; }
			set { sendsCurrentRiderToInfosystem = value; }
		}

		/// <summary>
		/// Refreshes the display and applies time-driven rules for the given competitor. It returns
		/// without effect for null or when no class is selected.
		/// </summary>
		internal void Update(RoundCompetitor rc)
		{
			if (rc == null)
				return;

			if (ds.SelectedClass == null)
				return;
                        
			Phases phase = rc.CurrentPhase;
			
			PhaseLabel.Content = Localization.GetText(phase.ToString());                        

			// While the countdown runs or is paused, it is shown with the fixed Precision.p1_1;
			// otherwise with the class's time precision.
			Precision timePrecision = (phase == Phases.CountdownPaused || phase == Phases.Countdown) ? Precision.p1_1 : ap.Database.SelectedTournament.SelectedClass.Settings.TimePrecision;

			Time cd = rc.CurrentCountdown;

			CountdownRuntimeTextBox.Text = cd.ToSecondsString(timePrecision);

			// Handles a countdown that ran out before a start impulse. Example: the round has a 45
			// s countdown and no start is recorded; once the remaining time reaches 0, Start is
			// set to CalculatedStartAfterElapsedCountdown. Start is then non-zero, so this branch
			// runs only once.
			if (rc.Start.Value == 0 && cd.Value <= 0 && rc.Round.Settings.Countdown.Value > 0)
			{
				rc.Start = rc.CalculatedStartAfterElapsedCountdown;

				// With EnableStartFinish off, later start or finish impulses that are not forced
				// go to the disabled branches of AssignStart and AssignFinish and are only logged.
				if (ap.Timing.EnableStartFinish)
					ap.Timing.EnableStartFinish = false;
			}

			// Elimination needs the round option, a positive time limit and a net runtime above
			// it. Setting the status to Eliminated leaves NotStarted, so this fires and prints
			// only once.
			if (rc.Status == RoundCompetitorStatus.NotStarted && rc.Round.Settings.AutoEliminateOnTimeLimitViolation && rc.Round.Settings.TimeLimit.Value > 0 && rc.CurrentNetRuntime.Value > rc.Round.Settings.TimeLimit.Value)
			{
				ap.Printer.PrintLine(rc.Bib, StringsProcessed.AutomaticallyStopRiderByTimeLimit);
				rc.Status = RoundCompetitorStatus.Eliminated;
			}

			Time runtime = rc.CurrentNetRuntime;

			if (rc.HasValidState)
			{
				timePrecision = phase == Phases.Started || phase == Phases.Paused ? Precision.p1_1 : ap.Database.SelectedTournament.SelectedClass.Settings.TimePrecision;
				CourseRuntimeTextBox.Text = runtime.ToSecondsString(timePrecision);
			}
			else
			{
				// Without a valid state, the runtime box shows the status name in place of a time.
				CourseRuntimeTextBox.Text = rc.Status.ToString();
			}			

			// Sent directly on every Update, in addition to the queued sends triggered by property
			// changes.
			SendCurrentRiderToInfosystemIfRequired();

			if (countdownWarningSound != null)
			{
				// Truncates to whole seconds. With CountdownWarningSeconds 5, remaining times 4.7
				// and 4.3 both give 4, so the sound plays once, and 3.9 gives 3 and plays again.
				int countdownSeconds = (int)cd.TotalSeconds;

				if (phase == Phases.Countdown && countdownSeconds > 0 && countdownSeconds <= ap.Settings.CountdownWarningSeconds && countdownSeconds != lastCountdownSeconds)
				{
					lastCountdownSeconds = countdownSeconds;
					PlaySound(countdownWarningSound);
				}
			}

			if (rc.CurrentPhase == Phases.Started)
			{
				var ct = rc.CurrentRuntime;
				if (rc.Status == RoundCompetitorStatus.NotStarted)
				{

					// Each warning is skipped when its player is null, its warning seconds are 0
					// or its limit is unset or 0.
					PlaySound(idealTimeWarningSound, ct, rc, rc.Round.Settings.IdealTime, ap.Settings.IdealTimeWarningSeconds);
					PlaySound(timeAllowedWarningSound, ct, rc, rc.Round.Settings.TimeAllowed, ap.Settings.TimeAllowedWarningSeconds);
					PlaySound(timeLimitWarningSound, ct, rc, rc.Round.Settings.TimeLimit, ap.Settings.TimeLimitWarningSeconds);

				}
			}
		}

		/// <summary>
		/// Rewinds before playing, so a player that already played starts again from the beginning.
		/// </summary>
		private void PlaySound(MediaPlayer player)
		{
			if (player != null)
			{
				player.Position = TimeSpan.Zero;
				player.Play();
			}
		}

		/// <summary>
		/// Plays once the current runtime is within the given number of seconds of the limit.
		/// Example: limit 72 s and 5 warning seconds give a threshold of 67 s, so it plays at a
		/// runtime of 67.0 s or more.
		/// </summary>
		private void PlaySound(MediaPlayer player, Time ct, RoundCompetitor rc, Time limit, int seconds)
		{
			if (player == null || seconds == 0 || limit == null || limit.Value == 0)
				return;

			if (ct.Value > 0 && ct.TotalSeconds >= limit.TotalSeconds - seconds)
			{
				// Plays only when this player has not yet played for this competitor, so each
				// warning sounds once per competitor.
				if (lastPlayed.TryGetValue(player, out RoundCompetitor lastRc) == false || rc != lastRc)
				{
					lastPlayed[player] = rc;
					PlaySound(player);
				}
			}
		}

		/// <summary>
		/// Returns true only after it has started the move into the second phase. AssignFinish
		/// tries the American jump-off only on false.
		/// </summary>
		private bool CheckAutoSelectSecondPhase(RoundCompetitor rc)
		{
			if (ap.Database.SelectedTournament.Settings.AutomaticallyGoToSecondPhase == false)
				return false;

			if (rc.Round.IsFirstPhase == false)
				return false;

			var nextRound = rc.Round.NextRound;

			if (nextRound == null)
				return false;

			if (rc.QualifyForSecondPhase == false)
				return false;

			AddDoubleCountdownInSecondPhase(rc, nextRound, true);

			return true;
		}
		#endregion

		#region Actions
		#region Toolbar
		/// <summary>
		/// Same move as the next-phase button, without the delay before switching.
		/// </summary>
		internal void GoToSecondPhase()
		{
			AddDoubleCountdownInSecondPhase(CurrentCompetitor, CurrentCompetitor.Round.NextRound, false);
		}

		/// <summary>
		/// Creates a round competitor.
		/// </summary>
		/// <param name="previousRC"></param>
		/// <param name="nextRound"></param>
		/// <param name="launchScoreboard"></param>
		private void AddDoubleCountdownInSecondPhase(RoundCompetitor previousRC, Round nextRound, bool launchScoreboard)
		{
			// A new next-round competitor is created when none is linked or the linked one is no
			// longer in the next round's start list; otherwise the existing one is reused.
			if (previousRC.NextRoundCompetitor == null || nextRound.Startlist.Contains(previousRC.NextRoundCompetitor) == false)
            {
				var rc = RoundCompetitor.CreateFromPreviousRound(previousRC, nextRound);

				previousRC.NextRoundCompetitor = rc;
				nextRound.OriginalStartlist.Add(rc);
				nextRound.Startlist.Add(rc);
				// Appended last, so the position equals the new count. With 3 entries before, it
				// gets position 4.
				rc.StartPosition = nextRound.Startlist.Count;
			}

			// The second phase's start is taken from the first phase's finish unless a start is
			// already recorded, so its runtime continues from that moment.
			if (previousRC.NextRoundCompetitor.Start == null || previousRC.NextRoundCompetitor.Start.Value == 0)
			{
				previousRC.NextRoundCompetitor.Start = previousRC.Finish.Clone();
			}
			
			// Switching runs on a worker task, so the optional delay does not block the UI thread.
			Task.Run(() => SwitchSelectedRoundCompetitor(previousRC, nextRound, launchScoreboard));
		}

		private async Task SwitchSelectedRoundCompetitor(RoundCompetitor previousRC, Round nextRound, bool launchScoreboard)
		{			
			// The control stays disabled from here until the new selection is made, which blocks
			// input during the delay.
			Dispatcher.Invoke(() => IsEnabled = false);

			// The delay applies only on the automatic path. A setting of 3 waits 3000 ms.
			if (launchScoreboard && ap.Settings.PauseTimeBeforeSecondPhaseSeconds > 0)
				await Task.Delay(ap.Settings.PauseTimeBeforeSecondPhaseSeconds * 1000);

			nextRound.SelectedCompetitor = previousRC.NextRoundCompetitor;

			// The competitor is selected in the next round before that round becomes the class's
			// selected round.
			previousRC.Round.Class.SelectedRound = nextRound;

			Dispatcher.Invoke(() => IsEnabled = true);
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="rc"></param>
		private void AutoSelectAmericanStyleJumpOff(RoundCompetitor rc)
		{
			// Switches only when the tournament allows it, the next round is an American-style
			// jump-off and the competitor finished with a total of exactly 0.
			if (ap.Database.SelectedTournament.Settings.AutomaticallyGoToAmericanJumpOff == false)
				return;

			var nextRound = rc.Round.NextRound;

			if (nextRound == null || nextRound.Settings.IsAmericanStyleJumpOff == false)
				return;

			if (rc.IsFinished == false || rc.TotalPointsOrFaults != 0)
				return;

			AddAmericanStyleJumpOffCountdown(rc, nextRound);
		}

		/// <summary>
		/// Creates a TournamentRoundCompetitor
		/// </summary>
		/// <param name="previousRC"></param>
		/// <param name="nextRound"></param>
		private static void AddAmericanStyleJumpOffCountdown(RoundCompetitor previousRC, Round nextRound)
		{
			// Only creates a next-round competitor when none is linked, without checking the start
			// list as the second-phase path does.
			if (previousRC.NextRoundCompetitor == null)
			{
				var rc = RoundCompetitor.CreateFromPreviousRound(previousRC, nextRound);

				previousRC.NextRoundCompetitor = rc;
				nextRound.OriginalStartlist.Add(rc);
				nextRound.Startlist.Add(rc);
				rc.StartPosition = nextRound.Startlist.Count;

				// With automatic switching, the jump-off countdown starts at the moment of the
				// previous finish.
				if (nextRound.Class.Tournament.Settings.AutomaticallyGoToAmericanJumpOff)
					rc.CountdownStart = previousRC.Finish.Clone();
			}

			// Selection here happens at once on the calling thread, with no delay or disabling.
			previousRC.Round.Class.SelectedRound = nextRound;
			nextRound.SelectedCompetitor = previousRC.NextRoundCompetitor;
		}
		#endregion

		#region Jump on All
		private void NextPhaseButton_Click(object sender, RoutedEventArgs e)
		{
			AddDoubleCountdownInSecondPhase(CurrentCompetitor, CurrentCompetitor.Round.NextRound, false);
		}

		private void NextAmericanStyleJumpOffButton_Click(object sender, RoutedEventArgs e)
		{
			AddAmericanStyleJumpOffCountdown(CurrentCompetitor, CurrentCompetitor.Round.NextRound);
		}
		#endregion

		#region Global
		/// <summary>
		/// Needs OK in the confirmation before anything is cleared.
		/// </summary>
		private void ClearAllTimingButton_Click(object sender, RoutedEventArgs e)
		{
			if (MessageBox.Show(Localization.GetText(StringsProcessed.ClearAllTimingConfirmation), Localization.GetText(StringsProcessed.ClearAllTiming), MessageBoxButton.OKCancel, MessageBoxImage.Question) != MessageBoxResult.OK)
				return;

			FalseImpulse();
			ClearAllScores();
		}

		/// <summary>
		/// Clears scores and impulses on the current competitor, then unchecks all loaded obstacle
		/// checkboxes.
		/// </summary>
		internal void ClearAllScores()
		{
			RoundCompetitor rc = CurrentCompetitor;

			if (rc == null)
				return;

			rc.ClearAllScores();

			rc.ClearAllImpulses();

			validJumpCheckBoxes.ForEach(c => c.IsChecked = false);
		}

		internal void FalseImpulse()
		{
			RoundCompetitor rc = CurrentCompetitor;

			if (rc == null)
				return;

			rc.ClearAllImpulses();
		}

		private void ClearAllFaultsPenaltyPointsButton_Click(object sender, RoutedEventArgs e)
		{
			if (MessageBox.Show(Localization.GetText(StringsProcessed.ClearAllFaultsPenaltyPointsConfirmation), Localization.GetText(StringsProcessed.ClearAllFaultsPenaltyPoints), MessageBoxButton.OKCancel, MessageBoxImage.Question) != MessageBoxResult.OK)
				return;

			ClearAllFaultsPenaltyPoints();
		}

		/// <summary>
		/// Despite its name, this undoes the latest timing step, one per call. Example for a
		/// finished competitor: the first call clears the finish and resets the status to
		/// NotStarted, the second clears the start and pauses, the third clears the countdown.
		/// </summary>
		internal void ClearAllFaultsPenaltyPoints()
		{
			RoundCompetitor rc = CurrentCompetitor;

			if (rc == null)
				return;

			if (rc.Finish.Value > 0)
			{
				rc.Finish = Time.Zero;
				rc.Status = RoundCompetitorStatus.NotStarted;
				return;
			}

			// A start derived from an elapsed countdown is not cleared on its own; the call falls
			// through to clearing the countdown, which zeroes that start too.
			if (rc.Start.Value > 0 && rc.IsCountdownElapsedStart == false)
			{
				rc.PauseResume.Clear();
				rc.Start = Time.Zero;
				return;
			}

			if (rc.CountdownStart.Value > 0)
			{
				rc.CountdownPauseResume.Clear();
				rc.CountdownStart = Time.Zero;
				rc.Start = Time.Zero;
			}
		}

		/// <summary>
		/// Holding left Shift turns the correction negative.
		/// </summary>
		private void AddTimeCorrectionButton_Click(object sender, RoutedEventArgs e)
		{
			ProcessManualTimeCorrection(Keyboard.IsKeyDown(Key.LeftShift) == false);
		}

		internal void ProcessManualTimeCorrection(bool positive)
		{
			RoundCompetitor rc = CurrentCompetitor;
			
			if (rc == null)
				return;
					
			// Adds or subtracts the round's default correction value, built at Precision.p1_10.
			rc.TimeCorrection += new Time((positive ? 1 : -1) * rc.Round.Settings.DefaultTimeCorrection.Value, Precision.p1_10);
		}

		/// <summary>
		/// Releases the Table C total and promotes a NotStarted competitor to Classified; other
		/// statuses stay.
		/// </summary>
		internal void OnReleaseSection()
		{
			RoundCompetitor rc = CurrentCompetitor;

			if (rc == null)
				return;

			rc.IsTableCTotalReleased = true;

			if (rc.Status == RoundCompetitorStatus.NotStarted)
				rc.Status = RoundCompetitorStatus.Classified;
		}

		private void RestoreDisplay_Click(object sender, RoutedEventArgs e)
		{
			RoundCompetitor rc = CurrentCompetitor;

			if (rc == null)
				return;

			// The clicked control's DataContext is the pause/resume entry to remove. It is looked
			// for in the countdown list first, then in the run list.
			PauseResumeTime pr = (sender as System.Windows.Controls.Control).DataContext as PauseResumeTime;

			if (rc.CountdownPauseResume.Contains(pr))
				rc.CountdownPauseResume.Remove(pr);
			else if (rc.PauseResume.Contains(pr))
				rc.PauseResume.Remove(pr);
		}

		/// <summary>
		/// Holding left Shift subtracts; the subtract button always subtracts.
		/// </summary>
		private void AddFaultsPenaltyPointsButton_Click(object sender, RoutedEventArgs e)
		{
			AddFaultsPenaltyPoints(Keyboard.IsKeyDown(Key.LeftShift) == false);
		}

		private void SubtractFaultsPenaltyButton_Click(object sender, RoutedEventArgs e)
		{
			AddFaultsPenaltyPoints(false);
		}

		internal void AddFaultsPenaltyPoints(bool positive)
		{
			RoundCompetitor rc = CurrentCompetitor;

			if (rc == null)
				return;
									
			// Example: with DefaultFaults 4, one positive call adds 4 and one negative call
			// subtracts 4.
			rc.PointsOrFaults += (positive ? 1 : -1) * rc.Round.Settings.DefaultFaults;
		}

		private void StylePointsTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Enter)
			{
				// Pushes the typed value into the binding source on Enter, then selects all text
				// for the next entry.
				this.StylePointsTextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
				this.StylePointsTextBox.SelectAll();
			}
		}

		private void AddJokerButton_Click(object sender, RoutedEventArgs e)
		{
			RoundCompetitor rc = CurrentCompetitor;

			if (rc == null)
				return;

			// Left Shift reverses the direction: held here it subtracts, and on the subtract
			// button it adds.
			if (Keyboard.IsKeyDown(Key.LeftShift) == false)
				rc.Joker += rc.Round.Settings.DefaultJokerPoints;
			else
				rc.Joker -= rc.Round.Settings.DefaultJokerPoints;
		}

		private void SubtractJokerButton_Click(object sender, RoutedEventArgs e) 
		{
			RoundCompetitor rc = CurrentCompetitor;

			if (rc == null)
				return;

			if (Keyboard.IsKeyDown(Key.LeftShift) == false)
				rc.Joker -= rc.Round.Settings.DefaultJokerPoints;
			else
				rc.Joker += rc.Round.Settings.DefaultJokerPoints;
		}

		internal void AssignJoker(bool positive)
		{
			var rc = CurrentCompetitor;

			if (rc == null)
				return;

			// Keyboard variant of the joker buttons, with the direction given by the caller
			// instead of Shift.
			rc.Joker += (positive ? 1 : -1) * rc.Round.Settings.DefaultJokerPoints;
		}

		private void ManualCountdownButton_Click(object sender, RoutedEventArgs e)
		{
			ProcessManualCountdownStart();
		}

		private void ManualImpulseButton_Click(object sender, RoutedEventArgs e)
		{
			AssignCountdownPauseOrResume();
		}

		private void ManualRunButton_Click(object sender, RoutedEventArgs e)
		{
			AssignStart();
        }

		private void ManualFinishButton_Click(object sender, RoutedEventArgs e)
		{
			AssignFinish();
		}
		
		/// <summary>
		/// Keyboard command: the current competitor does not start (withdrawn); the next one in the
		/// start list is selected.
		/// </summary>
		internal void NextCompetitorNoStart()
		{
			RoundCompetitor rc = CurrentCompetitor;
			if (rc == null)
				return;
			// The status is set before moving on, so the withdrawn competitor keeps it after
			// selection changes.
			rc.Status = RoundCompetitorStatus.Withdrawn;
			SelectNextCompetitor(rc);
		}

		/// <summary>
		/// Keyboard command: the next competitor in the start list is selected, the current one
		/// keeps what it has.
		/// </summary>
		internal void NextCompetitorAsStarted()
		{
			RoundCompetitor rc = CurrentCompetitor;
			if (rc == null)
				return;
			SelectNextCompetitor(rc);
		}

		private static void SelectNextCompetitor(RoundCompetitor rc)
		{
			// Takes the entry right after rc in the start list. For A, B, C with rc B the result
			// is C; with rc C, or rc not in the list, it is null and the selection stays.
			RoundCompetitor next = rc.Round.Startlist.SkipWhile(c => c != rc).Skip(1).FirstOrDefault();
			if (next != null)
				rc.Round.SelectedCompetitor = next;
		}

		/// <summary>
		/// Keyboard command: selects the competitor whose bib is one higher or lower than the current
		/// one's (as a staged bib does); nothing changes when there is none.
		/// </summary>
		internal void ProcessManualBibCorrection(bool isPlus)
		{
			RoundCompetitor rc = CurrentCompetitor;
			if (rc == null)
				return;
			// Searches the original start list for exactly the neighbouring bib. From 12 with
			// isPlus the bib is 13; if 13 is absent nothing changes, and 14 is not tried.
			int bib = rc.Bib + (isPlus ? 1 : -1);
			RoundCompetitor other = rc.Round.OriginalStartlist.FirstOrDefault(c => c.Bib == bib);
			if (other != null)
				rc.Round.SelectedCompetitor = other;
		}

		/// <summary>
		/// Keyboard command: the current competitor rides again, its timing and scores cleared.
		/// </summary>
		internal void Repeat()
		{
			// Does the same as the clear-all button, without asking for confirmation.
			FalseImpulse();
			ClearAllScores();
		}

		/// <summary>
		/// Keyboard command: the round's settings, at the time correction a manual correction adds.
		/// </summary>
		internal void ConfigureTimeCorrectionTiming()
		{
			RoundCompetitor rc = CurrentCompetitor;
			if (rc == null)
				return;
			// Opens the round's settings modally, passing the DefaultTimeCorrection property name.
			new evdaro.UserInterface.GenericSettingsWindow(rc.Round.Name, rc.Round.Settings, nameof(rc.Round.Settings.DefaultTimeCorrection)).ShowDialog();
		}

		/// <summary>
		/// Keyboard command: switches printing every impulse on the timing device on or off.
		/// </summary>
		internal void ToggleImmediatePrint()
		{
			ap.Settings.PrintToTimingDevice = !ap.Settings.PrintToTimingDevice;
		}

		/// <summary>
		/// Builds a countdown-start timestamp and assigns it directly, bypassing LinkTimestamp: no
		/// phase check, no entry in the tournament's timestamps and no save in this call.
		/// </summary>
		internal void ProcessManualCountdownStart()
		{
			var rt = CurrentCompetitor;

			if (rt == null)
				return;

			var ct = new Timestamp { Channel = ap.Settings.ChannelCountdownStart, Source = TimestampSources.System, Time = Clock.CurrentTime };

			AssignCountdownStart(ct, rt);
		}

		internal void AssignCountdownPauseOrResume()
		{
			var rt = CurrentCompetitor;

			if (rt == null)
				return;

			// In any other phase, such as before the countdown or after the finish, nothing
			// happens.
			switch (rt.CurrentPhase)
			{
				case Phases.Countdown:
					var ct1 = new Timestamp { Channel = ap.Settings.ChannelPause, Source = TimestampSources.System, Time = Clock.CurrentTime };
					AssignCountdownPause(ct1, rt);
					break;
				case Phases.CountdownPaused:
					var ct2 = new Timestamp { Channel = ap.Settings.ChannelResume, Source = TimestampSources.System, Time = Clock.CurrentTime };
					AssignCountdownResume(ct2, rt);
					break;
				case Phases.Started:
					var ct3 = new Timestamp { Channel = ap.Settings.ChannelPause, Source = TimestampSources.System, Time = Clock.CurrentTime };
					AssignPause(ct3, rt, false);
					break;
				case Phases.Paused:
					var ct4 = new Timestamp { Channel = ap.Settings.ChannelResume, Source = TimestampSources.System, Time = Clock.CurrentTime };
					AssignResume(ct4, rt);
					break;
			}
		}

		/// <summary>
		/// Manual start forces the assignment, so it records even when EnableStartFinish is off.
		/// </summary>
		internal void AssignStart()
		{
			var rt = CurrentCompetitor;

			if (rt == null)
				return;

			var ct = new Timestamp { Channel = ChannelStart(rt), Source = TimestampSources.System, Time = Clock.CurrentTime };

			AssignStart(ct, rt, true);
		}

		private string ChannelStart(RoundCompetitor rt)
		{
			// American-style jump-off rounds use their own start channel; all other rounds use the
			// normal one.
			return rt.Round.IsAmericanStyleJumpOff ? ap.Settings.ChannelStartAmericanJumpOff : ap.Settings.ChannelStart;
		}

		/// <summary>
		/// Manual finish uses the normal finish channel for every round kind and also forces the
		/// assignment.
		/// </summary>
		internal void AssignFinish()
		{
			var rt = CurrentCompetitor;

			if (rt == null)
				return;

			var ct = new Timestamp { Channel = ap.Settings.ChannelFinish, Source = TimestampSources.System, Time = Clock.CurrentTime };

			AssignFinish(ct, rt, true);
		}

		/// <summary>
		/// Unlike the button handlers, this and AssignTimeCorrections save the database
		/// immediately.
		/// </summary>
		internal void AssignFaultsPenaltyPoints(decimal points)
		{
			RoundCompetitor rc = CurrentCompetitor;

			if (rc == null)
				return;

			rc.PointsOrFaults += points;

			ap.Database.SaveChanges();
		}

		internal void AssignTimeCorrections(Time time)
		{
			RoundCompetitor rc = CurrentCompetitor;

			if (rc == null)
				return;

			rc.TimeCorrection += time;
			ap.Database.SaveChanges();
		}
		#endregion

		#region Assigning Detection

		/// <summary>
		/// Assigns a timestamp to the current competitor according to its phase.
		/// </summary>
		/// <param name="ct"></param>
		/// <param name="addToTimestamps">When true, the timestamp is added to the tournament's timestamps</param>
		internal void LinkTimestamp(Timestamp ct, bool addToTimestamps, bool allowSpecialRoundMatches = false)
		{
			// Routes one timestamp by the competitor's phase and channel. allowSpecialRoundMatches
			// forces start and finish past EnableStartFinish and allows a countdown restart during
			// the countdown.
			var rc = CurrentCompetitor;

			if (rc == null) return;

			bool matched = false;

			#region Last phase and driven timing
			// A Clear impulse undoes the action of the current phase: countdown start, start or
			// finish. In other phases it matches nothing.
			if (ct.ChannelType == evdaro.Communication.Timing.ChannelTypes.Clear)
			{
				switch (rc.CurrentPhase)
				{
					case Phases.Countdown:
						matched = true;
						ClearCountdownStart(ct, rc);
						break;
					case Phases.Started:
						matched = true;
						ClearStart(ct, rc);
						break;
					case Phases.Finished:
						matched = true;
						ClearFinish(ct, rc);
						break;
				}
			}
			else
			{
				Phases phase = rc.CurrentPhase;

				switch (phase)
				{
					case Phases.BeforeCountdown:

						// Before the countdown, the countdown channel starts it, and with the
						// manual device a "Runtime" channel counts as well. The start channel is
						// accepted only when no countdown is required before the start.
						if (ct.Channel == ap.Settings.ChannelCountdownStart || (ap.Settings.Timing.Device == evdaro.Communication.Timing.Devices.Manual && ct.Channel == "Runtime"))
						{
							matched = true;
							AssignCountdownStart(ct, rc);
						}

						else if (ct.Channel == ChannelStart(rc) && (ap.Settings.RequireCountdownBeforeStart == false))
						{
							matched = true;
							AssignStart(ct, rc, allowSpecialRoundMatches);
						}

						break;
					case Phases.Countdown:
						// A countdown-start impulse during the countdown restarts it only when
						// forced; otherwise pause and start are checked in that order.
						if (ct.Channel == ap.Settings.ChannelCountdownStart && allowSpecialRoundMatches)
						{
							matched = true;
							AssignCountdownStart(ct, rc);
						}
						else if (ct.Channel == ap.Settings.ChannelPause)
						{
							matched = true;
							AssignCountdownPause(ct, rc);
						}
						else if (ct.Channel == ChannelStart(rc))
						{
							matched = true;
							AssignStart(ct, rc, allowSpecialRoundMatches);
						}

						break;
					case Phases.CountdownPaused:
						if (ct.Channel == ap.Settings.ChannelResume)
						{
							matched = true;
							AssignCountdownResume(ct, rc);
						}

						break;
					case Phases.Started:

						// The checks run in order: pause, second-phase finish only in a second
						// phase, American finish only in an American jump-off, and the normal
						// finish only outside a second phase.
						if (ct.Channel == ap.Settings.ChannelPause)
						{
							matched = true;
							AssignPause(ct, rc, false);
						}
						else if (ct.Channel == ap.Settings.ChannelFinishSecondPhase && rc.Round.IsSecondPhase)
						{
							matched = true;
							AssignFinish(ct, rc, allowSpecialRoundMatches);
						}
						else if (ct.Channel == ap.Settings.ChannelFinishAmericanJumpOff && rc.Round.IsAmericanStyleJumpOff)
						{
							matched = true;
							AssignFinish(ct, rc, allowSpecialRoundMatches);
						}
						else if (ct.Channel == ap.Settings.ChannelFinish && rc.Round.IsSecondPhase == false)
						{
							matched = true;
							AssignFinish(ct, rc, allowSpecialRoundMatches);
						}

						break;
					case Phases.Paused:
						if (ct.Channel == ap.Settings.ChannelResume)
						{
							matched = true;
							AssignResume(ct, rc);
						}
						break;
					// After the finish nothing matches, so the timestamp keeps the type it arrived
					// with.
					case Phases.Finished:
						break;
				}
			}
			#endregion

			#region Save everything
			// Any matched impulse drops a pending manual countdown press.
			if (matched == true)
				cmt = null;

			if (addToTimestamps)
			{
				ap.Database.OnTimestampAdded(ct);
				// Inserted at index 0, so the tournament's list shows the newest timestamp first.
				ap.Database.SelectedTournament.Timestamps.Insert(0, ct);
			}

			ap.Printer.PrintTimestamp(ct);

			// A timestamp still of type None matched nothing in its phase. A start or finish that
			// matched but was disabled already has its type set and gets its own warning instead.
			if (ct.Type == TimestampTypes.None)
				ap.Log.Log(evdaro.Logging.LogTypes.Warning, TimestampToLogEntry(Strings.TimestampReceivedButNotValidInPhase, ct, rc), ct, true);

			// Saves after every routed timestamp, matched or not.
			ap.Database.SaveChanges();
			#endregion
		}

		private string TimestampToLogEntry(string prefix, Timestamp ct, RoundCompetitor rc)
		{
			// The prefix is followed by channel, time, bib, phase and source, formatted with
			// Strings.TimestampLogDetails.
			return prefix + string.Format(Strings.TimestampLogDetails, ct.Channel, ct.Time, rc.Bib, rc.CurrentPhase, ct.Source);
		}

		private void AssignResume(Timestamp ct, RoundCompetitor rt)
		{
			ct.Type = TimestampTypes.Resume;

			// Fills in the resume of the latest pause entry, which AssignPause opened with a zero
			// resume.
			rt.LatestPauseResume.Resume = new Time(ct.Time);

			ap.Log.Log(evdaro.Logging.LogTypes.Information, TimestampToLogEntry(Strings.ResumeReceived, ct, rt), ct, true);

			ap.Printer.PrintLine(rt.Bib, ct, StringsProcessed.PrinterResume);

			PlaySound(resumeSound);
		}

		private void AssignFinish(Timestamp ct, RoundCompetitor rt, bool allowSpecialRoundMatches = false)
		{
			// If timing is not enabled, this finish is temporarily ignored
			ct.Type = TimestampTypes.Finish;

			// Records the finish only when start/finish timing is enabled or the caller forces it;
			// the type is set either way.
			if (ap.Timing.EnableStartFinish || allowSpecialRoundMatches == true)
			{
				rt.Finish = new Time(ct.Time);

				ap.Log.Log(evdaro.Logging.LogTypes.Information, TimestampToLogEntry(Strings.FinishReceived, ct, rt), ct, true);
				ap.Printer.PrintLine(rt.Bib, ct, StringsProcessed.PrinterFinish);

				// With this setting, a recorded finish turns timing off until it is enabled again.
				if (ap.Settings.DisableFinishOnValidImpulse)
					ap.Timing.EnableStartFinish = false;

				PlaySound(finishSound);

				// After a finish, the second phase takes precedence; the American jump-off is
				// tried only when no second-phase move happened.
				if (CheckAutoSelectSecondPhase(rt) == false)
					AutoSelectAmericanStyleJumpOff(rt);
			}
			else
			{
				ap.Log.Log(evdaro.Logging.LogTypes.Warning, TimestampToLogEntry(Strings.FinishedButDisabled, ct, rt), ct, true);
				// A disabled finish is printed with bib 0, since it is not credited to the
				// competitor.
				ap.Printer.PrintLine(0, ct, StringsProcessed.PrinterFinish);
			}
		}

		private void ClearFinish(Timestamp ct, RoundCompetitor rt)
		{
			ct.Type = TimestampTypes.Finish;

			// Zeroing the finish puts the competitor back into the running phase.
			rt.Finish = Time.Zero;

			ap.Log.Log(evdaro.Logging.LogTypes.Information, TimestampToLogEntry(Strings.FaultsTableC, ct, rt), ct, true);

			ap.Printer.PrintLine(rt.Bib, ct, StringsProcessed.PrinterClearFinish);
		}

		private void AssignPause(Timestamp ct, RoundCompetitor rt, bool allowSpecialRoundMatches = false)
		{
			PauseResumeTime prt = null;

			ct.Type = TimestampTypes.Pause;

			// Opens a new pause entry, with a zero resume marking it as still open.
			prt = new PauseResumeTime(rt);

			prt.Pause = new Time(ct.Time);

			prt.Resume = Time.Zero;

			rt.PauseResume.Add(prt);

			ap.Log.Log(evdaro.Logging.LogTypes.Information, TimestampToLogEntry(Strings.PauseReceived, ct, rt), ct, true);

			ap.Printer.PrintLine(rt.Bib, ct, StringsProcessed.PrinterPause);

			PlaySound(pauseSound);
		}

		private void AssignStart(Timestamp ct, RoundCompetitor rt, bool allowSpecialRoundMatches = false)
		{
			ct.Type = TimestampTypes.Start;

			// Same gate as AssignFinish: enabled timing or a forced call records the start;
			// otherwise it is only logged and printed with bib 0.
			if (ap.Timing.EnableStartFinish || allowSpecialRoundMatches == true)
			{
				rt.Start = new Time(ct.Time);

				ap.Log.Log(evdaro.Logging.LogTypes.Information, TimestampToLogEntry(Strings.StartReceived, ct, rt), ct, true);
				ap.Printer.PrintLine(rt.Bib, ct, StringsProcessed.PrinterStart);

				// With this setting, a recorded start disables start/finish timing, so a further
				// start or finish is ignored until timing is enabled again.
				if (ap.Settings.DisableStartOnValidImpulse)
					ap.Timing.EnableStartFinish = false;

				PlaySound(startSound);
			}
			else
			{
				ap.Log.Log(evdaro.Logging.LogTypes.Warning, TimestampToLogEntry(Strings.StartButDisabled, ct, rt), ct, true);
				ap.Printer.PrintLine(0, ct, StringsProcessed.PrinterStart);
			}
		}

		private void ClearStart(Timestamp ct, RoundCompetitor rt)
		{
			ct.Type = TimestampTypes.Start;

			rt.Start = Time.Zero;

			ap.Log.Log(evdaro.Logging.LogTypes.Information, TimestampToLogEntry(Strings.StartCleared, ct, rt), ct, true);
			ap.Printer.PrintLine(rt.Bib, ct, StringsProcessed.PrinterClearStart);
		}

		private void AssignCountdownPause(Timestamp ct, RoundCompetitor rt)
		{
			PauseResumeTime prt = null;

			ct.Type = TimestampTypes.Pause;

			// Countdown pauses go to their own list, separate from the run pauses, so each runtime
			// is computed from its own entries.
			prt = new PauseResumeTime(rt);

			prt.Pause = new Time(ct.Time);

			prt.Resume = Time.Zero;

			rt.CountdownPauseResume.Add(prt);

			ap.Log.Log(evdaro.Logging.LogTypes.Information, TimestampToLogEntry(Strings.CountdownPauseResume, ct, rt), ct, true);

			ap.Printer.PrintLine(rt.Bib, ct, StringsProcessed.PrinterCountdownPause);

			PlaySound(pauseSound);
		}

		private void AssignCountdownResume(Timestamp ct, RoundCompetitor rt)
		{
			ct.Type = TimestampTypes.Resume;

			// Closes the latest countdown pause entry opened by AssignCountdownPause.
			rt.LatestCountdownPauseResume.Resume = new Time(ct.Time);

			ap.Log.Log(evdaro.Logging.LogTypes.Information, TimestampToLogEntry(Strings.CountdownResumeReceived, ct, rt), ct, true);

			ap.Printer.PrintLine(rt.Bib, ct, StringsProcessed.PrinterCountdownResume);

			PlaySound(resumeSound);
		}

		private void AssignCountdownStart(Timestamp ct, RoundCompetitor rt)
		{
			ct.Type = TimestampTypes.CountdownStart;

			// Overwrites any earlier countdown start, so a forced restart replaces it.
			rt.CountdownStart = new Time(ct.Time);

			ap.Log.Log(evdaro.Logging.LogTypes.Information, TimestampToLogEntry(Strings.CountdownStartReceived, ct, rt), ct, true);

			ap.Printer.PrintLine(rt.Bib, ct, StringsProcessed.PrinterCountdownStart);

			PlaySound(countdownStartedSound);
		}

		private void ClearCountdownStart(Timestamp ct, RoundCompetitor rt)
		{
			ct.Type = TimestampTypes.CountdownStart;

			// Zeroing the countdown start returns the competitor to the phase before the
			// countdown.
			rt.CountdownStart = Time.Zero;					

			ap.Log.Log(evdaro.Logging.LogTypes.Information, TimestampToLogEntry(Strings.CountdownStartCleared, ct, rt), ct, true);

			ap.Printer.PrintLine(rt.Bib, ct, StringsProcessed.PrinterClearCountdownStart);
		}
		#endregion		

		#region Wrong Rider
		private void WrongCompetitorCheckBox_CheckedChanged(object sender, RoutedEventArgs e)
		{
			// Checking flags the current competitor as wrong. Unchecking, or checking with no
			// competitor, clears the flag.
			if (WrongCompetitorCheckBox.IsChecked == true)
			{
				RoundCompetitor rc = CurrentCompetitor;

				if (rc == null)
				{
					wrongSelectedRoundCompetitor = null;
					WrongCompetitorCheckBox.IsChecked = false;
					return;
				}

				wrongSelectedRoundCompetitor = rc;

				// In a second phase, selection jumps to the first-phase entry; otherwise the
				// competitor list opens so the right one can be picked.
				if (wrongSelectedRoundCompetitor.Round.IsSecondPhase)
					SelectPreviousRoundCompetitor();
				else
					((System.Windows.Application.Current as App)).DockingManager.TimingWindow.CompetitorsComboBox.IsDropDownOpen = true;

				return;
			}

			wrongSelectedRoundCompetitor = null;
		}

		/// <summary>
		/// Moves results from the flagged competitor to rc, the newly selected one. It does nothing
		/// without a flag or competitor, or when both have the same rider and horse instances.
		/// </summary>
		private void ReassignWrongCompetitor(RoundCompetitor rc)
		{
			if (wrongSelectedRoundCompetitor == null || rc == null)
				return;

			if (ReferenceEquals(wrongSelectedRoundCompetitor.Rider, rc.Rider) && ReferenceEquals(wrongSelectedRoundCompetitor.Horse, rc.Horse))
				return;

			if (wrongSelectedRoundCompetitor.Round.IsSecondPhase)
			{
				// rc is then a first-phase entry: first-phase results move to it, it gets a
				// second-phase entry, the second-phase results move there, and the wrong
				// second-phase entry is removed from both lists and unlinked from its predecessor.
				AssignPreviousRoundCompetitors(wrongSelectedRoundCompetitor.ClassCompetitor.FirstPhase, rc);
				AddDoubleCountdownInSecondPhase(rc, rc.Round.Class.SecondPhase, false);
				AssignPreviousRoundCompetitors(wrongSelectedRoundCompetitor, rc.NextRoundCompetitor);
				wrongSelectedRoundCompetitor.Round.Startlist.Remove(wrongSelectedRoundCompetitor);
				wrongSelectedRoundCompetitor.Round.OriginalStartlist.Remove(wrongSelectedRoundCompetitor);
				wrongSelectedRoundCompetitor.PreviousRoundCompetitor.NextRoundCompetitor = null;
				wrongSelectedRoundCompetitor.PreviousRoundCompetitor.Update();
			}
			else
			{
				AssignPreviousRoundCompetitors(wrongSelectedRoundCompetitor, rc);
			}

			ap.Database.SaveChanges();
			// Unchecking ends the reassignment, so it does not repeat on the next DataContext
			// change.
			WrongCompetitorCheckBox.IsChecked = false;
		}
		#endregion

		#region Original Riders
		private void SelectPreviousRoundCompetitor()
		{
			RoundCompetitor rc = CurrentCompetitor;

			if (rc == null)
				return;

			// Without a previous-round entry, selection stays unchanged and no list opens.
			RoundCompetitor previous = rc.PreviousRoundCompetitor;

			if (previous == null)
				return;

			previous.Round.SelectedCompetitor = previous;
			ds.SelectedClass.SelectedRound = previous.Round;

			Task.Run(new Action(OpenCompetitorsDropDown));
		}

		private void OpenCompetitorsDropDown()
		{
			// Waits half a second on the worker thread, then opens the competitor list on the UI
			// thread.
			Thread.Sleep(500);

			Dispatcher.Invoke(() => (System.Windows.Application.Current as App).DockingManager.TimingWindow.CompetitorsComboBox.IsDropDownOpen = true);
		}

		private void AssignPreviousRoundCompetitors(RoundCompetitor sourceRc, RoundCompetitor target)
		{
			// Copies results to the target, then clears the source, which moves them.
			sourceRc.CopyResultsTo(target);
			sourceRc.ClearResults();
		}

		private void ReleaseCButton_Click(object sender, RoutedEventArgs e)
		{
			OnReleaseSection();
		}
        #endregion

		#region OnlyPreviousRoundCounts
		private void OnlyPreviousRoundCountsButton_Click(object sender, RoutedEventArgs e)
		{
			AssignBackStandings();
		}
		internal void AssignBackStandings()
		{
			RoundCompetitor rc = CurrentCompetitor;

			if (rc == null)
				return;

			AssignBackStandings(rc);
		}
		/// <summary>
		/// Removes the current entry from its round and returns to the previous round's entry. It
		/// assumes a previous-round competitor is linked whenever the round has a previous round.
		/// </summary>
		private void AssignBackStandings(RoundCompetitor rc)
		{
			var currentRound = rc.Round;

			var destinationRound = rc.Round.PreviousRound;

			if (destinationRound == null)
				return;
			
			currentRound.Startlist.Remove(rc);
			currentRound.OriginalStartlist.Remove(rc);
			// Unlinking lets a later move into this round create a fresh next-round entry.
			rc.PreviousRoundCompetitor.NextRoundCompetitor = null;

			rc.Round.Class.SelectedRound = destinationRound;
			destinationRound.SelectedCompetitor = rc.PreviousRoundCompetitor;

			// Refreshes the previous entry after it loses its link.
			rc.PreviousRoundCompetitor.Update();
		}

		private void OnlyPreviousRoundCountsButton_Click_1(object sender, RoutedEventArgs e)
		{
			var rc = CurrentCompetitor;

			if (rc == null)
				return;
		}
		#endregion

		#region Rating
		private void DisqualifiedButton_Click(object sender, RoutedEventArgs e)
		{
			var rc = CurrentCompetitor;

			if (rc == null)
				return;
			
			rc.Status = RoundCompetitorStatus.Disqualified;
		}

		private void EliminatedButton_Click(object sender, RoutedEventArgs e)
		{
			var rc = CurrentCompetitor;

			if (rc == null)
				return;

			rc.Status = RoundCompetitorStatus.Eliminated;
		}

		/// <summary>
		/// Replaces all timing with a typed runtime: countdown, start and pauses are cleared, and
		/// the input becomes the finish, so the runtime equals that value.
		/// </summary>
		private void ManualRuntimeButton_Click(object sender, RoutedEventArgs e)
		{
			var rc = CurrentCompetitor;

			if (rc == null)
				return;

			var d = "";

			d = Microsoft.VisualBasic.Interaction.InputBox(StringsProcessed.HundredsRuntimeInput, StringsProcessed.HundredsRuntimeInput, "");

			// Cancelling or leaving the box empty returns an empty string, which changes nothing.
			if (string.IsNullOrEmpty(d))
				return;

			rc.Finish = new Time();

			rc.CountdownStart = new Time();
			rc.CountdownPauseResume.Clear();
			rc.Start = new Time();
			rc.PauseResume.Clear();
			// The text is parsed by Time's string constructor, and the status becomes Classified.
			rc.Finish = new Time(d, false);
			rc.Status = RoundCompetitorStatus.Classified;
		}

		private void AddDisqualifyFaultsPenaltyButton_Click(object sender, RoutedEventArgs e)
		{
			var rc = CurrentCompetitor;

			if (rc == null)
				return;

			// Adds the class's first-drop penalty to the competitor's points or faults.
			rc.PointsOrFaults += rc.Round.Class.Settings.FirstDropPenalties;
		}

		private void AddEliminationFaultsPenaltyButton_Click(object sender, RoutedEventArgs e)
		{
			var rc = CurrentCompetitor;

			if (rc == null)
				return;

			// Adds the class's second-drop penalty to the competitor's points or faults.
			rc.PointsOrFaults += rc.Round.Class.Settings.SecondDropPenalties;
		}
		#endregion

		#region Diverse Buttons
		internal void LogCountdownPress()
		{
			var rc = CurrentCompetitor;

			if (rc == null)
				return;

			// The first press only records its time in cmt and logs it.
			if (cmt == null)
			{
				cmt = new Timestamp("Manual countdown press", Clock.CurrentTime, TimestampSources.Manual, evdaro.Communication.Timing.ChannelTypes.Impulse);
				ap.Log.Log(evdaro.Logging.LogTypes.Information, TimestampToLogEntry("Manual countdown press received", cmt, rc), cmt, true);
			}
			else
			{
				var phase = rc.CurrentPhase;

				// The second press uses the first press's time: a start during the countdown or a
				// finish while running, not forced, so timing must be enabled. In other phases
				// only the warning is logged, and cmt is cleared in every case.
				switch (phase)
				{
					case Phases.Countdown:
						if (phase == Phases.Countdown)
							AssignStart(cmt, rc, false);
						break;
					case Phases.Started:
						if (phase == Phases.Started)
							AssignFinish(cmt, rc, false);
						break;
				}

				ap.Log.Log(evdaro.Logging.LogTypes.Warning, TimestampToLogEntry("Manual countdown made more detailed", cmt, rc), cmt, true);

				cmt = null;
			}
		}
		#endregion
		#endregion
				
		#region Display
		/// <summary>
		/// Valid and invalid checkboxes form a pair on one obstacle. Checking valid sets 1 jump and
		/// unchecking sets 0; the invalid box is enabled only when at least 1 jump is counted.
		/// </summary>
		private void ObstacleValidCheckBox_Checked(object sender, RoutedEventArgs e)
		{
			var validCb = (sender as System.Windows.Controls.CheckBox);
			var invalidCb = Assorted.FindNext<CheckBox>(validCb);

			Obstacle s = validCb.DataContext as Obstacle;

			if (validCb.IsChecked == true)
				s.ValidJumps = 1;
			else
				s.ValidJumps = 0;
						
			if (invalidCb != null)
				invalidCb.IsEnabled = s.ValidJumps >= 1;
		}

		/// <summary>
		/// Checking invalid sets 2 jumps and unchecking goes back to 1. The valid box stays enabled
		/// only at exactly 1, so it is locked while invalid is checked.
		/// </summary>
		private void ObstacleInValidCheckBox_Checked(object sender, RoutedEventArgs e)
		{
			var invalidCb = (sender as System.Windows.Controls.CheckBox);
			var validCb = Assorted.FindPrevious<CheckBox>(invalidCb);

			Obstacle s = invalidCb.DataContext as Obstacle;

			if ((sender as System.Windows.Controls.CheckBox).IsChecked == true)
				s.ValidJumps = 2;
			else
				s.ValidJumps = 1;

			if (validCb != null)
				validCb.IsEnabled = s.ValidJumps == 1;
		}

		/// <summary>
		/// Registers the box for ClearAllScores and sets it from the obstacle: checked when more
		/// than 0 jumps are counted.
		/// </summary>
		private void ObstacleValidCheckBox_Loaded(object sender, RoutedEventArgs e)
		{
			Obstacle s = (sender as System.Windows.Controls.CheckBox).DataContext as Obstacle;

			validJumpCheckBoxes.Add(sender as CheckBox);

			((System.Windows.Controls.CheckBox)(sender)).IsChecked = s.ValidJumps > 0;
		}

		private void ObstacleValidCheckBox_Unloaded(object sender, RoutedEventArgs e)
		{
			validJumpCheckBoxes.Remove(sender as CheckBox);
		}

		private void ObstacleInvalidCheckBox_Loaded(object sender, RoutedEventArgs e)
		{
			// Same registration; the invalid box is checked when more than 1 jump is counted.
			Obstacle s = (sender as System.Windows.Controls.CheckBox).DataContext as Obstacle;

			validJumpCheckBoxes.Add(sender as CheckBox);

			((System.Windows.Controls.CheckBox)(sender)).IsChecked = s.ValidJumps > 1;
		}

		private void ObstacleInvalidCheckBox_Unloaded(object sender, RoutedEventArgs e)
		{
			validJumpCheckBoxes.Remove(sender as CheckBox);
		}
		#endregion

		/// <summary>
		/// Asks for a manual score, prefilled with the current score. An integer such as "4" sets
		/// ManualScore to 4, while an empty or non-numeric entry such as "x" clears it.
		/// </summary>
		private void ShowObstacleEditForm(object sender, MouseButtonEventArgs e)
		{
			var item2 = (sender as System.Windows.FrameworkElement).DataContext as Obstacle;

			string t;

			t = Microsoft.VisualBasic.Interaction.InputBox(StringsProcessed.MacthPointsInput, StringsProcessed.MacthPoints, item2.Score.ToString());

			if (t == "")
				item2.ManualScore = null;
			else if (int.TryParse(t, out int r))
				item2.ManualScore = r;
			else
				item2.ManualScore = null;
		}
	}
}
