/*
 * Drives the scoreboard, line display and videowall outputs from one control window. The
 * constructor builds one editable row per entry of AppInst.ActDisplay.LinesToSend, restores the
 * saved brightness and display mode, and starts a one-second timer. That timer mirrors the strings
 * the displays currently hold back into the window. Each mode radio button stores its mode in
 * AppInst.Settings.DisplayMode, closes the team window if one is open and asks AppInst.Videowall
 * for the matching view. The free text rows are read back by position, so the row layout built in
 * the constructor and the indexes used by FreetextAll and the timer must stay in step.
 */
using evdaro.Assorted;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ShowJumping.Timing.Communication;
using ShowJumping.Timing.Competition;

namespace ShowJumping.Timing.Views
{
    public partial class TimingDisplayWindow : evdaro.Wpf.WindowBase
    {
        /// <summary>
        /// Set to the most recently constructed window, so other code can reach it without holding
        /// a reference.
        /// </summary>
        internal static TimingDisplayWindow Instance;
        private App AppInst;
        private Tournament __Tournament = null;
        /// <summary>
        /// Refreshes the mirror blocks and line previews once a second from construction until the
        /// window closes.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer DisplayTimer;

        public TimingDisplayWindow()
        {
            Instance = this;
            this.AppInst = App.Current as App;
            this.InitializeComponent();
            // When the current application object isn't of type App, the constructor stops here
            // and the window gets no display rows, no timer and no tournament subscription.
            if (AppInst == null) return;
            this.DataContext = AppInst;
            // The Daldemex setting hides the Act line editor, the old scoreboard mirror and the free
            // text panel, and also the Text mode button further down.
            if (AppInst.Settings.IsDaldemexVersion)
            {
                ActDisplayGroupBox.Visibility = Visibility.Collapsed;
                DaldemexOldDisplayGroupBox.Visibility = Visibility.Collapsed;
                ActFreetextPanel.Visibility = Visibility.Collapsed;
            }
            // Builds one row per line to send. Each row's children are the black preview TextBlock
            // at index 0, the left TextBox at 1 and the right TextBox at 2. With three lines,
            // ActDisplayPanel gets three rows, and row i belongs to LinesToSend[i].
            for (int i = 0; i < AppInst.ActDisplay.LinesToSend.Length; i++)
            {
                System.Windows.Controls.StackPanel stackPanel = new System.Windows.Controls.StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal };
                TextBox tbLeft = new System.Windows.Controls.TextBox {
                    FontSize = FontSize * 1.5,
                    Width = 220,
                    FontFamily = new System.Windows.Media.FontFamily("Consolas"),
                    Margin = new System.Windows.Thickness(5),
                    VerticalAlignment = System.Windows.VerticalAlignment.Center,
                    ToolTip = "Display line left"
                };
                TextBlock tbText = new System.Windows.Controls.TextBlock {
                    FontSize = FontSize * 1.5,
                    Width = 220,
                    Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black),
                    Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White),
                    FontFamily = new System.Windows.Media.FontFamily("Consolas"),
                    Padding = new System.Windows.Thickness(3),
                    SnapsToDevicePixels = true,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Left
                };
                TextBox tbRight = new System.Windows.Controls.TextBox {
                    FontSize = FontSize * 1.5,
                    Width = 220,
                    Margin = new System.Windows.Thickness(5),
                    VerticalAlignment = System.Windows.VerticalAlignment.Center,
                    ToolTip = "Display line right (max. 8 chars visible, if longer can be seen on Activ´T)",
                    MaxLines = 5,
                    TextWrapping = System.Windows.TextWrapping.Wrap,
                    AcceptsReturn = true
                };
                // The preview is added first although it is created second. The timer and
                // FreetextAll look children up by these positions, so changing the Add order
                // breaks both.
                stackPanel.Children.Add(tbText);
                // Enter in either box resends every row, not just this one, through FreetextAll.
                tbLeft.KeyDown += TbDisplay_KeyDown;
                stackPanel.Children.Add(tbLeft);
                tbRight.KeyDown += TbDisplay_KeyDown;
                stackPanel.Children.Add(tbRight);
                ActDisplayPanel.Children.Add(stackPanel);
            }

            // A DispatcherTimer ticks on the UI thread, so the tick handler can write to the
            // controls directly.
            this.DisplayTimer = new System.Windows.Threading.DispatcherTimer();
            this.DisplayTimer.Interval = TimeSpan.FromSeconds(1);
            this.DisplayTimer.Tick += DispatcherTimerTick;
            this.DisplayTimer.Start();

            // Assigning Value raises ValueChanged when it differs from the slider's current value,
            // and that handler stores the brightness and sends it again.
            this.BrightnessSlider.Value = AppInst.Settings.DLineBrightness;
            if (AppInst.Settings.IsDaldemexVersion)
            {
                TextRadioButton.Visibility = Visibility.Collapsed;
            }
            AppInst.Database.SelectedTournament.CompetitorStaged += OnCompetitorStaged;
            // Checks the radio button for the saved mode. Checking raises that button's Checked
            // event, so its handler runs just as it would for a click. Test has no button and
            // leaves the selection as it is.
            ShowJumping.Timing.Communication.DaldemexDisplay.DisplayModes displayMode = AppInst.Settings.DisplayMode;
            switch (displayMode)
            {
                case ShowJumping.Timing.Communication.DaldemexDisplay.DisplayModes.Clear:
                    BlankRadioButton.IsChecked = true;
                    break;
                case ShowJumping.Timing.Communication.DaldemexDisplay.DisplayModes.Clock:
                    ClockRadioButton.IsChecked = true;
                    break;
                case ShowJumping.Timing.Communication.DaldemexDisplay.DisplayModes.Freetext:
                    TextRadioButton.IsChecked = true;
                    break;
                case ShowJumping.Timing.Communication.DaldemexDisplay.DisplayModes.Live:
                    LiveRadioButton.IsChecked = true;
                    break;
                case ShowJumping.Timing.Communication.DaldemexDisplay.DisplayModes.Test:
                    break;
                case ShowJumping.Timing.Communication.DaldemexDisplay.DisplayModes.Startlist:
                    StartlistRadioButton.IsChecked = true;
                    break;
                case ShowJumping.Timing.Communication.DaldemexDisplay.DisplayModes.Resultlist:
                    ReultlistRadioButton.IsChecked = true;
                    break;
                case ShowJumping.Timing.Communication.DaldemexDisplay.DisplayModes.TeamResultlist:
                    TeamResultlistRadioButton.IsChecked = true;
                    break;
                case ShowJumping.Timing.Communication.DaldemexDisplay.DisplayModes.Podium:
                    PodiumRadioButton.IsChecked = true;
                    break;
                default:
                    break;
            }
        }

        private void OnCompetitorStaged(object sender, CompetitorStagedEventArgs e)
        {
        }

        private void TbDisplay_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Enter sends; any other key is left to the box as normal typing.
            if (e.Key != Key.Enter) return;
            FreetextAll();
        }

        private void DispatcherTimerTick(object sender, EventArgs e)
        {
            // Copies the current strings of both scoreboard objects into their mirror blocks.
            RuntimeTextBlock.Text = AppInst.DaldemexDisplay.BibRankFaultsString;
            FaultsTextBlock.Text = AppInst.DaldemexDisplay.FaultsRuntimeString;
            OldRankRuntimeTextBlock.Text = AppInst.OldDaldemexDisplay.RankRuntimeString;
            OldBibFaultsTextBlock.Text = AppInst.OldDaldemexDisplay.BibFaultsString;
            // TrimAndClean runs before the lines are read, so each preview shows LinesToSend after
            // that method has changed it.
            AppInst.ActDisplay.TrimAndClean();
            // Row i is found by index, so the length of LinesToSend must match the number of rows
            // the constructor built.
            for (int i = 0; i < AppInst.ActDisplay.LinesToSend.Length; i++)
            {
                (((ActDisplayPanel.Children[i] as Panel).Children[0]) as TextBlock).Text = AppInst.ActDisplay.LinesToSend[i];
            }
        }

        private void TimingDisplayWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Reads the application again and replaces the DataContext set in the constructor with
            // the selected tournament.
            AppInst = App.Current as App;
            if (AppInst == null) return;
            __Tournament = AppInst.Database.SelectedTournament;
            this.DataContext = __Tournament;
        }

        /// <summary>
        /// Lets other code switch the display mode by checking the matching radio button, so the
        /// same Checked handler runs as for a click. Freetext and Test are not handled here and
        /// change nothing.
        /// </summary>
        public void Show(ShowJumping.Timing.Communication.DaldemexDisplay.DisplayModes mode)
        {
            switch (mode)
            {
                case ShowJumping.Timing.Communication.DaldemexDisplay.DisplayModes.Clear:
                    BlankRadioButton.IsChecked = true;
                    break;
                case ShowJumping.Timing.Communication.DaldemexDisplay.DisplayModes.Clock:
                    ClockRadioButton.IsChecked = true;
                    break;
                case ShowJumping.Timing.Communication.DaldemexDisplay.DisplayModes.Live:
                    LiveRadioButton.IsChecked = true;
                    break;
                case ShowJumping.Timing.Communication.DaldemexDisplay.DisplayModes.Startlist:
                    StartlistRadioButton.IsChecked = true;
                    break;
                case ShowJumping.Timing.Communication.DaldemexDisplay.DisplayModes.Resultlist:
                    ReultlistRadioButton.IsChecked = true;
                    break;
                case ShowJumping.Timing.Communication.DaldemexDisplay.DisplayModes.TeamResultlist:
                    TeamResultlistRadioButton.IsChecked = true;
                    break;
                case ShowJumping.Timing.Communication.DaldemexDisplay.DisplayModes.Podium:
                    PodiumRadioButton.IsChecked = true;
                    break;
            }
        }

        private void TimingDisplayWindow_Closing(object sender, CancelEventArgs e)
        {
            // Detaches from the tournament event so it no longer calls into this window, and stops
            // the timer so no later tick writes to the closed window.
            AppInst.Database.SelectedTournament.CompetitorStaged -= OnCompetitorStaged;
            this.DisplayTimer.Stop();
        }

        private void BlankRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Every mode handler keeps the same order: store the mode in the settings, close the
            // team window if its static Instance is set, then switch the videowall. Clear unloads
            // all videowall windows.
            AppInst.Settings.DisplayMode = ShowJumping.Timing.Communication.DaldemexDisplay.DisplayModes.Clear;
            TimingTeamWindow timingTeamWindow = TimingTeamWindow.Instance;
            if (!(timingTeamWindow == null)) timingTeamWindow.CloseWindow();
            AppInst.Videowall.UnloadAllWindows();
        }

        private void ClockRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            AppInst.Settings.DisplayMode = ShowJumping.Timing.Communication.DaldemexDisplay.DisplayModes.Clock;
            TimingTeamWindow timingTeamWindow = TimingTeamWindow.Instance;
            if (!(timingTeamWindow == null)) timingTeamWindow.CloseWindow();
            // Clock shows the layout named by VideowallClockLayout in the settings.
            AppInst.Videowall.LoadAndShowLayout(AppInst.Settings.VideowallClockLayout);
        }

        private void LiveRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            AppInst.Settings.DisplayMode = ShowJumping.Timing.Communication.DaldemexDisplay.DisplayModes.Live;
            TimingTeamWindow timingTeamWindow = TimingTeamWindow.Instance;
            if (!(timingTeamWindow == null)) timingTeamWindow.CloseWindow();
            // Live hands the videowall the timing view, which LiveRadioButton_Unchecked ends
            // again.
            AppInst.Videowall.ShowTiming();
        }

        private void LiveRadioButton_Unchecked(object sender, RoutedEventArgs e)
        {
            // Leaving Live ends the property updates on the timing layout and drops the reference.
            // The null check makes an Unchecked with no layout do nothing.
            if (AppInst.Videowall.timingLayout != null)
            {
                AppInst.Videowall.timingLayout.EndSetProperties();
                AppInst.Videowall.timingLayout = null;
            }
        }

        private void TextRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            AppInst.Settings.DisplayMode = ShowJumping.Timing.Communication.DaldemexDisplay.DisplayModes.Freetext;
            TimingTeamWindow timingTeamWindow = TimingTeamWindow.Instance;
            if (!(timingTeamWindow == null)) timingTeamWindow.CloseWindow();
            // The rows are sent straight away, so switching to Text shows whatever the boxes
            // already hold.
            FreetextAll();
        }

        private void FreetextAll()
        {
            // The left box of each row replaces its entry in LinesToSend, and the next timer tick
            // shows it in that row's preview.
            for (int i = 0; i < AppInst.ActDisplay.LinesToSend.Length; i++)
            {
                AppInst.ActDisplay.LinesToSend[i] = (((ActDisplayPanel.Children[i] as Panel).Children[1]) as TextBox).Text;
            }

            var Strings = new List<string>();
            // The right boxes go to the videowall as a list in row order. A box holding several
            // lines is passed as one string with its line breaks.
            for (int i = 0; i < AppInst.ActDisplay.LinesToSend.Length; i++)
            {
                Strings.Add((((ActDisplayPanel.Children[i] as Panel).Children[2]) as TextBox).Text);
            }
            AppInst.Videowall.ShowFreetext(Strings);
        }

        private void PodiumRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            AppInst.Settings.DisplayMode = ShowJumping.Timing.Communication.DaldemexDisplay.DisplayModes.Test;
        }

        private void BrightnessSlider_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            // The slider snaps to whole steps from 0 to 10, so the cast to int loses nothing. The
            // value is stored first, then sent to the Daldemex display and to the timing device.
            AppInst.Settings.DLineBrightness = (int)BrightnessSlider.Value;
            AppInst.DaldemexDisplay.SetBrightness(AppInst.Settings.DLineBrightness);
            AppInst.Timing.BrightnessQ(evdaro.Display.GazDLine.GetDLineBrightnessString(AppInst.Settings.DLineBrightness));
        }

        private void SendToActTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter) return;
            // The box text is sent unchanged. Selecting it afterwards lets the next typing replace
            // the old text.
            AppInst.ActDisplay.SendPlain(SendToActTextBox.Text);
            SendToActTextBox.SelectAll();
        }

        private void SendQuicktextButton_Click(object sender, RoutedEventArgs e)
        {
            // Checking Blank first runs its handler, which sets Clear mode, closes the team window
            // and unloads the videowall before the quick text is sent.
            BlankRadioButton.IsChecked = true;
            string s;
            // Both commands pass the text through the Trim extension with width 20, left alignment
            // and a space. The blinking form has no space after "B:" and ends with "\n". The
            // steady form has a space there and no newline.
            if (QuicktextBlinkCheckBox.IsChecked == true)
            {
                s = "SP,B:, , , ," + QuicktextTextBox.Text.Trim(20, evdaro.Assorted.StringExtensions.enumAlignment.left, " ", false) + "\n";
            }
            else
            {
                s = "SP,B: , , , ," + QuicktextTextBox.Text.Trim(20, evdaro.Assorted.StringExtensions.enumAlignment.left, " ", false);
            }
            AppInst.ActDisplay.SendPlain(s);
        }

        private void StartlistRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // The shared list offset is reset to 0 before each list mode starts, so a new list
            // does not begin where the previous one stopped.
            AppInst.ActDisplay.listOffset = 0;
            AppInst.Settings.DisplayMode = ShowJumping.Timing.Communication.DaldemexDisplay.DisplayModes.Startlist;
            TimingTeamWindow timingTeamWindow = TimingTeamWindow.Instance;
            if (!(timingTeamWindow == null)) timingTeamWindow.CloseWindow();
            AppInst.Videowall.ShowStartlist();
        }

        private void ReultlistRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Same reset as for the start list, then the result list is shown.
            AppInst.ActDisplay.listOffset = 0;
            AppInst.Settings.DisplayMode = ShowJumping.Timing.Communication.DaldemexDisplay.DisplayModes.Resultlist;
            TimingTeamWindow timingTeamWindow = TimingTeamWindow.Instance;
            if (!(timingTeamWindow == null)) timingTeamWindow.CloseWindow();
            AppInst.Videowall.ShowResultlist();
        }

        private void TeamResultlistRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Same reset, then the team result list is shown.
            AppInst.ActDisplay.listOffset = 0;
            AppInst.Settings.DisplayMode = ShowJumping.Timing.Communication.DaldemexDisplay.DisplayModes.TeamResultlist;
            TimingTeamWindow timingTeamWindow = TimingTeamWindow.Instance;
            if (!(timingTeamWindow == null)) timingTeamWindow.CloseWindow();
            AppInst.Videowall.ShowTeamResultlist();
        }

        private void PodiumRadioButton_Checked_1(object sender, RoutedEventArgs e)
        {
            // Same reset, then the podium is shown. The stored mode is Podium, which the
            // constructor maps back to this button on the next opening.
            AppInst.ActDisplay.listOffset = 0;
            AppInst.Settings.DisplayMode = ShowJumping.Timing.Communication.DaldemexDisplay.DisplayModes.Podium;
            TimingTeamWindow timingTeamWindow = TimingTeamWindow.Instance;
            if (!(timingTeamWindow == null)) timingTeamWindow.CloseWindow();
            AppInst.Videowall.ShowPodium();
        }
    }
}
