/*
 * Connects live timing hardware events to the class, round and competitor selected in the
 * tournament, and lets the operator steer that selection with combo boxes, buttons, a bib box and
 * keyboard commands. OnInitialized must run first: it caches the app and tournament, makes the
 * tournament the binding context, subscribes to the timing events, pauses printer impulses and
 * starts a three-second refresh timer, and Window_Closing undoes each of those steps. Timestamps,
 * faults and time corrections from the hardware are forwarded to CompetitorUserControl, which
 * holds the scoring work. Competitor navigation walks the round's start list and skips anyone
 * whose status is not NotStarted.
 */
using ShowJumping.Exchange.Localization;
using ShowJumping.Timing;
using ShowJumping.Timing.Communication;
using static ShowJumping.Timing.Communication.DaldemexDisplay;
using ShowJumping.Timing.Competition;
using ShowJumping.Timing.Reports;
using ShowJumping.Timing.Views;
using ShowJumping.Timing.Windows;
using evdaro.Application;
using evdaro.Communication.Timing;
using evdaro.Logging;
using evdaro.Reports;
using evdaro.UserInterface;
using evdaro.Wpf;
using System;
using System.ComponentModel;
using System.Data.Entity;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using System.Windows.Threading;


namespace ShowJumping.Timing.Views;

public partial class TimingWindow : WindowBase
{
   /// <summary>
   /// Set in OnInitialized and read by every handler, so no handler may run before initialization.
   /// </summary>
   private App app;
   /// <summary>
   /// The database's selected tournament at the time the window initializes; it is also the
   /// DataContext the XAML binds to.
   /// </summary>
   private Tournament tournament;
   /// <summary>
   /// Pushes the current competitor to CompetitorUserControl every three seconds between
   /// OnInitialized and Window_Closing.
   /// </summary>
   private DispatcherTimer refreshTimer;

   /// <summary>
   /// Walks tournament, selected class, selected round and selected competitor, returning null at
   /// the first missing link, so callers get null rather than an exception when nothing is
   /// selected.
   /// </summary>
   public RoundCompetitor CurrentCompetitor
   {
      get
      {
         var selectedClass = this.tournament.SelectedClass;
         if (selectedClass == null) return null;

         var selectedRound = selectedClass.SelectedRound;
         if (selectedRound == null) return null;

         return selectedRound.SelectedCompetitor;
      }
   }

   public TimingWindow()
   {
      InitializeComponent();
   }

   protected override void OnInitialized(EventArgs e)
   {
      base.OnInitialized(e);

      this.app = Application.Current as App;
      this.tournament = this.app.Database.SelectedTournament;

      // XAML bindings such as the class, round and competitor combo boxes resolve against this
      // tournament.
      this.DataContext = this.tournament;

      AgilityPanel.Visibility = app.Settings.SportsType == SportsTypes.Agility ? Visibility.Visible : Visibility.Collapsed;

      // Paired with EnableTimyPrintImpulses in Window_Closing; the printer stays without those
      // impulses for as long as this window is open.
      this.app.Printer.DisableTimyPrintImpulses();

      // Each subscription made here is removed in Window_Closing; an event left subscribed would
      // keep this closed window reachable from app.Timing and still reacting to impulses.
      this.app.Timing.Channel += this.Timing_Channel;

      this.refreshTimer = new DispatcherTimer();
      this.refreshTimer.Tick += this.Timer_Tick;

      // The interval is set before Start below, so the first tick already comes after three
      // seconds.
      this.refreshTimer.Interval = TimeSpan.FromSeconds(3);

      this.app.Timing.BibStaged += Timing_BibStaged;

      this.app.Timing.SecondsOrPoints += this.Timing_SecondsOrPoints;

      this.refreshTimer.Start();
   }

   private void Window_Loaded(object sender, RoutedEventArgs e)
   {
   }

   /// <summary>
   /// Reverses OnInitialized: unsubscribes the timing events, stops the timer and gives the printer
   /// its impulses back.
   /// </summary>
   private void Window_Closing(object sender, CancelEventArgs e)
   {
      this.app.Timing.Channel -= this.Timing_Channel;
      this.refreshTimer.Stop();
      this.app.Timing.SecondsOrPoints -= this.Timing_SecondsOrPoints;
      this.app.Printer.EnableTimyPrintImpulses();
      this.app.Timing.BibStaged -= Timing_BibStaged;
   }

   /// <summary>
   /// The index is taken as a bib number and looked up in OriginalStartlist; stageType is not used.
   /// A staged bib 17 selects the competitor with Bib 17, while a bib with no match makes
   /// FirstOrDefault return null and clears the selection.
   /// </summary>
   private void Timing_BibStaged(object sender, int index, StageTypes stageType)
   {
      var currentClass = this.app.Database.SelectedTournament.SelectedClass;
      var currentRound = currentClass?.SelectedRound;

      if (currentRound == null) return;

      currentRound.SelectedCompetitor = currentRound.OriginalStartlist.FirstOrDefault(c => c.Bib == index);
   }

   /// <summary>
   /// Each hardware channel impulse becomes a Timestamp whose source is Timing, always marked new
   /// and never force-assigned.
   /// </summary>
   private void Timing_Channel(object sender, ChannelEventArgs e)
   {
      var timestamp = new Timestamp(e.Channel, e.Time, TimestampSources.Timing, e.ChannelType);

      this.OnTimestampReceived(timestamp, isNew: true, forceAssignment: false);
   }

   /// <summary>
   /// Public so that other callers can pass a timestamp again with isNew false or forceAssignment
   /// true; the link to the competitor is made inside CompetitorUserControl.
   /// </summary>
   public void OnTimestampReceived(Timestamp timestamp, bool isNew, bool forceAssignment = false)
   {
      this.CompetitorUserControl.LinkTimestamp(timestamp, isNew, forceAssignment);
   }

   /// <summary>
   /// Points go to faults and penalty points, seconds go to time corrections; any other type falls
   /// through and is ignored.
   /// </summary>
   private void Timing_SecondsOrPoints(object sender, SecondsOrPointsEventArgs e)
   {
      switch (e.Type)
      {
         case SecondsOrPointsEventArgs.Types.Points:
            this.CompetitorUserControl.AssignFaultsPenaltyPoints(e.Value);
            return;

         case SecondsOrPointsEventArgs.Types.Seconds:
            this.CompetitorUserControl.AssignTimeCorrections(e.Time);
            return;
      }

      return;
   }

   /// <summary>
   /// Enables Previous only above the first item and Next only below the last. With three classes
   /// and index 2, Next is disabled; with nothing selected (index -1), Previous is disabled and
   /// Next enabled.
   /// </summary>
   private void ClassesComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
   {
      this.PreviousClassButton.IsEnabled = this.ClassesComboBox.SelectedIndex > 0;
      this.NextClassButton.IsEnabled = this.ClassesComboBox.SelectedIndex < this.ClassesComboBox.Items.Count - 1;
   }

   private void RoundsComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
   {
      this.PreviousRoundButton.IsEnabled = this.RoundsComboBox.SelectedIndex > 0;
      this.NextRoundButton.IsEnabled = this.RoundsComboBox.SelectedIndex < this.RoundsComboBox.Items.Count - 1;

      // The obstacle button appears only when a round is selected and the sport type is agility.
      this.ObstacleButton.Visibility =
         this.tournament.SelectedClass?.SelectedRound != null && this.app.Settings.SportsType == SportsTypes.Agility
            ? Visibility.Visible
            : Visibility.Collapsed;
   }

   private void CompetitorsComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
   {
      this.PreviousCompetitorButton.IsEnabled = this.CompetitorsComboBox.SelectedIndex > 0;
      this.NextCompetitorButton.IsEnabled = this.CompetitorsComboBox.SelectedIndex < this.CompetitorsComboBox.Items.Count - 1;

      // Shown only when the selected round reports IsSecondRoundOrPhaseOrAmericanStyleJumpOff, the
      // case in which a competitor links back to a previous round.
      this.PreviousRoundNextCompetitorButton.Visibility = this.tournament.SelectedClass?.SelectedRound != null
                                                             && this.tournament.SelectedClass?.SelectedRound.IsSecondRoundOrPhaseOrAmericanStyleJumpOff == true
                                                             ? Visibility.Visible
                                                             : Visibility.Collapsed;
   }

   /// <summary>
   /// Moving the index by one stays in range because the SelectionChanged handlers disable the
   /// button at either end.
   /// </summary>
   private void PreviousClassButton_Click(object sender, RoutedEventArgs e)
   {
      this.ClassesComboBox.SelectedIndex =  this.ClassesComboBox.SelectedIndex -1;
   }

   private void NextClassButton_Click(object sender, RoutedEventArgs e)
   {
      this.ClassesComboBox.SelectedIndex += 1;
   }

   private void PreviousHeatButton_Click(object sender, RoutedEventArgs e)
   {
      this.RoundsComboBox.SelectedIndex -= 1;
   }

   private void NextHeatButton_Click(object sender, RoutedEventArgs e)
   {
      this.RoundsComboBox.SelectedIndex += 1;
   }

   private void PreviousCompetitorButton_Click(object sender, RoutedEventArgs e)
   {
      this.NextPreviousRound(next: false);
   }

   private void NextCompetitorButton_Click(object sender, RoutedEventArgs e)
   {
      this.NextPreviousRound(next: true);
   }

   /// <summary>
   /// Needs a selected class and round. Going forward it takes the first NotStarted competitor
   /// after the current one, going back the nearest NotStarted one before it; if none is found the
   /// selection stays. Example: start list [A Classified, B current, C Classified, D NotStarted]
   /// moving next selects D. A current competitor missing from the list gives index -1, so next
   /// searches from the start and previous does nothing.
   /// </summary>
   private void NextPreviousRound(bool next)
   {
      var competitors = this.tournament.SelectedClass.SelectedRound.Startlist;
      var currentCompetitor = this.CurrentCompetitor;
      var index = competitors.IndexOf(currentCompetitor);

      if (next)
      {
         if (index < competitors.Count - 1)
         {
            var newCompetitor = competitors.Skip(index+1).FirstOrDefault(c => c.Status == RoundCompetitorStatus.NotStarted);
            if (newCompetitor != null)
            {
               // The selection is set on the round the competitor belongs to, which is the round
               // the start list came from.
               newCompetitor.Round.SelectedCompetitor = newCompetitor;
            }
         }
         else
         {
            // At the end of the list, moving on into the next round depends on that button being
            // enabled.
            if (this.PreviousRoundNextCompetitorButton.IsEnabled)
            {
               this.SelectNextCompetitorOfNextRound();
            }
         }
      }
      else if (index > 0)
      {
         var newCompetitor = competitors.Take(index).LastOrDefault(c => c.Status == RoundCompetitorStatus.NotStarted);
         if (newCompetitor != null)
         {
            newCompetitor.Round.SelectedCompetitor = newCompetitor;
         }
      }
   }

   private void PreviousRoundNextCompetitorButton_Click(object sender, RoutedEventArgs e)
   {
      this.SelectNextCompetitorOfNextRound();
   }

   /// <summary>
   /// Switches the selected round to the round of the current competitor's PreviousRoundCompetitor,
   /// then advances forward from whoever that round has selected. Nothing happens without a current
   /// competitor or a previous-round link.
   /// </summary>
   private void SelectNextCompetitorOfNextRound()
   {
      var currentCompetitor = this.CurrentCompetitor;
      if (currentCompetitor == null) return;

      var previousRoundCompetitor = currentCompetitor.PreviousRoundCompetitor;
      if (previousRoundCompetitor == null) return;

      this.tournament.SelectedClass.SelectedRound = previousRoundCompetitor.Round;

      this.NextPreviousRound(next: true);
   }

   /// <summary>
   /// Enter parses the box as a bib and selects that competitor in the current round's start list;
   /// an unknown bib turns the box salmon and non-numeric text changes nothing. The text is then
   /// selected so that the next entry replaces it.
   /// </summary>
   private void CurrentCompetitorBibTextBix_KeyUp(object sender, KeyEventArgs e)
   {
      if (e.Key == Key.Enter)
      {
         if (int.TryParse(this.CurrentCompetitorBibTextBox.Text, out var bib))
         {
            var competitor = this.tournament.SelectedClass.SelectedRound.Startlist.FirstOrDefault(c => c.Bib == bib);
            if (competitor != null)
            {
               this.tournament.SelectedClass.SelectedRound.SelectedCompetitor = competitor;
            }
            else
            {
               this.CurrentCompetitorBibTextBox.Background = new SolidColorBrush(Colors.Salmon);
            }
         }

         this.CurrentCompetitorBibTextBox.SelectAll();
      }
   }

   /// <summary>
   /// Any edit removes the salmon warning by restoring the background from the style.
   /// </summary>
   private void CurrentCompetitorBibTextBix_TextChanged(object sender, TextChangedEventArgs e)
   {
      this.CurrentCompetitorBibTextBox.ClearValue(Control.BackgroundProperty);
   }

   /// <summary>
   /// The settings are saved after the dialog closes whatever its result, since the ShowDialog
   /// return value is not checked.
   /// </summary>
   private void ClassSettingsButton_Click(object sender, RoutedEventArgs e)
   {
      var @class = this.tournament.SelectedClass;
      if (@class == null) return;

      var form = new EditSettings(@class.Name, @class.Settings);
      form.ShowDialog();

      this.app.Database.SaveChanges();
      // What is derived from the settings has to be raised again by hand for bound views to
      // refresh.
      @class.OnPropertyChanged(nameof(Class.Settings));
   }

   /// <summary>
   /// Same flow as class settings, applied to the selected round.
   /// </summary>
   private void RoundSettingsButton_Click(object sender, RoutedEventArgs e)
   {
      var round = this.tournament.SelectedClass?.SelectedRound;
      if (round == null) return;

      var form = new EditSettings(round.Name, round.Settings);
      form.ShowDialog();

      this.app.Database.SaveChanges();
      // Likewise for the round settings: re-announced after an edit.
      round.OnPropertyChanged(nameof(Round.Settings));
   }

   /// <summary>
   /// Runs every three seconds; a null current competitor is passed on as it is.
   /// </summary>
   private void Timer_Tick(object sender, EventArgs e)
   {
      this.CompetitorUserControl.Update(this.CurrentCompetitor);
   }

   /// <summary>
   /// Translates the key through KeyboardCommandSupervisor with None as the default meaning. A
   /// recognised command marks the key handled and returns true; anything else reaches the default
   /// branch, returns false and leaves the key for the caller to process.
   /// </summary>
   internal bool OnKeyDown(KeyEventArgs e)
   {
      var currentCompetitor = this.CurrentCompetitor;

      var command = this.app.KeyboardCommandSupervisor.GetCommand(e, defaultMeaning: KeyboardMeanings.None);

      switch (command)
      {
         case KeyboardMeanings.OpenDatabase:
            this.app.OpenDatabase();
            break;

         case KeyboardMeanings.ActivateTiming:
            this.app.Timing.EnableStartFinish = true;
            break;

         case KeyboardMeanings.ArmStartFinish:
            this.app.Timing.EnableStartFinish = !this.app.Timing.EnableStartFinish;
            break;

         case KeyboardMeanings.DeactivateStartandTimingByReload:
            this.app.Timing.EnableStartFinish = false;
            this.CompetitorUserControl.ClearAllScores();
            break;

         case KeyboardMeanings.ManualCountdownStart:
         case KeyboardMeanings.CountdownStart:
            this.CompetitorUserControl.ProcessManualCountdownStart();
            break;

         case KeyboardMeanings.CountdownPauseResume:
            this.CompetitorUserControl.AssignCountdownPauseOrResume();
            break;

         case KeyboardMeanings.Start:
            this.CompetitorUserControl.AssignStart();
            break;

         case KeyboardMeanings.FaultsMax:
         case KeyboardMeanings.FaultsMin:
            this.CompetitorUserControl.AddFaultsPenaltyPoints(positive: command == KeyboardMeanings.FaultsMax);
            break;

         case KeyboardMeanings.FalseImpulse:
            this.CompetitorUserControl.ClearAllFaultsPenaltyPoints();
            break;

         case KeyboardMeanings.NextCompetitorNoStart:
            this.CompetitorUserControl.NextCompetitorNoStart();
            break;

         case KeyboardMeanings.NextCompetitorAsStarted:
            this.CompetitorUserControl.NextCompetitorAsStarted();
            break;

         case KeyboardMeanings.Finish:
            this.CompetitorUserControl.AssignFinish();
            break;

         case KeyboardMeanings.CorrectionPlus1Second:
         case KeyboardMeanings.TimeCorrectionMax:
            this.CompetitorUserControl.ProcessManualTimeCorrection(positive: true);
            break;

         case KeyboardMeanings.CorrectionMinus1Second:
         case KeyboardMeanings.TimeCorrectionMin:
            this.CompetitorUserControl.ProcessManualTimeCorrection(positive: false);
            break;

         case KeyboardMeanings.CorrectionPlus1Bib:
            this.CompetitorUserControl.ProcessManualBibCorrection(isPlus: true);
            break;

         case KeyboardMeanings.CorrectionMinus1Bib:
            this.CompetitorUserControl.ProcessManualBibCorrection(isPlus: false);
            break;

         case KeyboardMeanings.Repeat:
         case KeyboardMeanings.ClearAllTiming:
            this.CompetitorUserControl.Repeat();
            break;

         case KeyboardMeanings.NextHeat:
            this.NextPreviousRound(next: true);
            break;

         case KeyboardMeanings.PreviousHeat:
            this.NextPreviousRound(next: false);
            break;

         case KeyboardMeanings.ToggleStartFinish:
            // While timing is off, it is refused if the current competitor's runtime is above zero
            // but no more than IgnoreTimingActivationAfterStartDuration; a warning is logged
            // instead. With a threshold of 5 and a runtime of 3 it stays off, with a runtime of 8
            // it is switched on.
            if (!this.app.Timing.EnableStartFinish && currentCompetitor != null && currentCompetitor.CurrentRuntime.Value > 0 && currentCompetitor.CurrentRuntime <= this.app.Settings.IgnoreTimingActivationAfterStartDuration)
            {
               this.app.Log.Log(LogTypes.Warning, Strings.TimingDeactivatedDueToRecentStart, null, true);

               break;
            }

            this.app.Timing.EnableStartFinish = !this.app.Timing.EnableStartFinish;

            break;

         case KeyboardMeanings.ToggleInitialized:
            // The status keys need a current competitor and are no-ops otherwise; each one sets a
            // fixed status rather than switching between two.
            if (currentCompetitor == null) break;
            currentCompetitor.Status = RoundCompetitorStatus.NotStarted;
            break;

         case KeyboardMeanings.ToggleStarted:
            if (currentCompetitor == null) break;
            currentCompetitor.Status = RoundCompetitorStatus.NotStarted;
            break;

         case KeyboardMeanings.ToggleFinished:
            if (currentCompetitor == null) break;
            currentCompetitor.Status = RoundCompetitorStatus.Classified;
            break;

         case KeyboardMeanings.ToggleNoStart:
            if (currentCompetitor == null) break;
            currentCompetitor.Status = RoundCompetitorStatus.Withdrawn;
            break;

         case KeyboardMeanings.ToggleElimitation:
            if (currentCompetitor == null) break;
            currentCompetitor.Status = RoundCompetitorStatus.Eliminated;
            break;

         case KeyboardMeanings.ToggleRetired:
            if (currentCompetitor == null) break;
            currentCompetitor.Status = RoundCompetitorStatus.Retired;
            break;

         case KeyboardMeanings.TimingDisplay:
            // The display keys show the TimingDisplayWindow singleton in the matching mode.
            TimingDisplayWindow.Instance.Show(DisplayModes.Live);
            break;

         case KeyboardMeanings.TimeDisplay:
            TimingDisplayWindow.Instance.Show(DisplayModes.Clock);
            break;

         case KeyboardMeanings.ResultlistDisplay:
            TimingDisplayWindow.Instance.Show(DisplayModes.Resultlist);
            break;

         case KeyboardMeanings.StartlistDisplay:
            TimingDisplayWindow.Instance.Show(DisplayModes.Startlist);
            break;

         case KeyboardMeanings.CompetitorDisplay:
            TimingDisplayWindow.Instance.Show(DisplayModes.Live);
            break;

         case KeyboardMeanings.ClearDisplay:
            TimingDisplayWindow.Instance.Show(DisplayModes.Clear);
            break;

         case KeyboardMeanings.ConfigureTimeCorrectionTiming:
            this.CompetitorUserControl.ConfigureTimeCorrectionTiming();
            break;

         case KeyboardMeanings.AssignObstaclesManually:
            // Reuses the click handler, which ignores its sender and event arguments.
            this.ObstacleButton_Onclick(null, null);
            break;

         case KeyboardMeanings.ToggleImmediatePrint:
            this.CompetitorUserControl.ToggleImmediatePrint();
            break;

         default:
            e.Handled = false;
            return false;
      }

      e.Handled = true;
      return true;
   }

   /// <summary>
   /// After the obstacles dialog closes, the round's class is reinitialized and then the database
   /// changes are saved.
   /// </summary>
   private void ObstacleButton_Onclick(object sender, RoutedEventArgs e)
   {
      var round = this.tournament.SelectedClass?.SelectedRound;
      if (round == null) return;

      var form = new ObstaclesWindow(round);
      form.ShowDialog();

      round.Class.Initialize();

      this.app.Database.SaveChanges();
   }

   /// <summary>
   /// Switches the class detail row between automatic height and a 10-pixel strip, and swaps the
   /// arrow image to match: down when collapsed, up when expanded.
   /// </summary>
   private void ShowHideCurrentClassOverflow_OnClick(object sender, RoutedEventArgs e)
   {
      if (this.CurrentClassRowDefinition.Height.IsAuto)
      {
         {
            this.CurrentClassRowDefinition.Height = new GridLength(10, GridUnitType.Pixel);
            ToggleCurrentClassImage.Source = new BitmapImage(new Uri("/ShowJumping.Timing;component/Images/down.png", UriKind.Relative));
         }
      }
      else
      {
         {
            this.CurrentClassRowDefinition.Height = new GridLength(4, GridUnitType.Auto);
            ToggleCurrentClassImage.Source = new BitmapImage(new Uri("/ShowJumping.Timing;component/Images/up.png", UriKind.Relative));
         }
      }
   }

   /// <summary>
   /// Same toggle for the round detail row and its arrow image.
   /// </summary>
   private void ShowHideCurrentRoundOverflow_OnClick(object sender, RoutedEventArgs e)
   {
      if (this.CurrentRoundRowDefinition.Height.IsAuto)
      {
         {
            this.CurrentRoundRowDefinition.Height = new GridLength(10, GridUnitType.Pixel);
            ToggleCurrentRoundImage.Source = new BitmapImage(new Uri("/ShowJumping.Timing;component/Images/down.png", UriKind.Relative));
         }
      }
      else
      {
         {
            this.CurrentRoundRowDefinition.Height = new GridLength(4, GridUnitType.Auto);
            ToggleCurrentRoundImage.Source = new BitmapImage(new Uri("/ShowJumping.Timing;component/Images/up.png", UriKind.Relative));
         }
      }
   }
}
