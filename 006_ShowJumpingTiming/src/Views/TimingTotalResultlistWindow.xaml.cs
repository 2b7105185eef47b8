/*
 * Window that shows the overall result list of the selected class in the selected tournament and
 * acts on that class. Window_Loaded fetches the App and its selected tournament, keeps both in
 * fields, and makes the tournament the DataContext. Every button handler then reads the
 * tournament's SelectedClass and returns quietly when none is selected. The handlers push the
 * class to the infosystem or ride exchange, write it to files through several exporters, add medal
 * jump-offs for tied top places, or split the class into departments that become new classes of
 * the same tournament.
 */
namespace ShowJumping.Timing.Views
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data.Entity;
    using evdaro.Assorted;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using C1.WPF.Excel;
    using evdaro.Reports;
    using Microsoft.VisualBasic;
    using Microsoft.Win32;
    using ShowJumping.Exchange.Localization;
    using ShowJumping.Timing.Competition;
    using ShowJumping.Timing.Exchange;
    using ShowJumping.Timing.Export;
    using ShowJumping.Timing.Reports;
    using ShowJumping.Timing.Windows;
    using Strings = ShowJumping.Exchange.Localization.Strings;
    using Localization = ShowJumping.Exchange.Localization.Localization;
    using Round = ShowJumping.Timing.Competition.Round;
    using ExchangeRound = ShowJumping.Timing.Exchange.Round;

    public partial class TimingTotalResultlistWindow : evdaro.Wpf.WindowBase
    {
        /// <summary>
        /// Set in Window_Loaded; the handlers use it without a null check, so they depend on
        /// Application.Current being an App.
        /// </summary>
        private App ap;
        /// <summary>
        /// The tournament selected when the window loaded; the handlers read its current
        /// SelectedClass at click time.
        /// </summary>
        private Tournament ds;

        public TimingTotalResultlistWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // If the application is not an App, the method returns early and both fields stay
            // null.
            this.ap = Application.Current as App;
            if (this.ap == null)
            {
                return;
            }
            this.ds = this.ap.Database.SelectedTournament;
            this.DataContext = this.ds;
            // The report is bound to the button; its Refresh event lets ReportButtonRefresh supply
            // the class or cancel.
            new ResultlistReport(null, this.ResultlistReportButton).Refresh += ReportButtonRefresh;
        }

        private void ReportButtonRefresh(object sender, evdaro.Reports.RefreshEventArgs e)
        {
            // Reads the selection through the App at refresh time rather than through the cached
            // tournament field.
            Class playingClass = this.ap.Database.SelectedTournament.SelectedClass;
            if (playingClass == null)
            {
                // Cancelling the refresh keeps the report from running without a class.
                e.Cancel = true;
                return;
            }
            (sender as ResultlistReport).Class = playingClass;
        }

        void Window_Closing(object sender, CancelEventArgs e)
        {
        }

        private void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            RefreshResultlist();
        }

        private void RefreshResultlist()
        {
            // Passes the selected class to the infosystem exchange without a null check, so a null
            // selection is forwarded as is.
            this.ap.InfosystemExchange.ClassChanged(this.ds.SelectedClass);
        }

        private void ExportTvsButton_Click(object sender, RoutedEventArgs e)
        {
            bool? dialogResult;

            Class playingClass = this.ds.SelectedClass;
            if (playingClass == null)
            {
                return;
            }

            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = Strings.ExcelExportFilter;
            // Only this export suggests a file name, built from the class by TvsExport.
            saveFileDialog.FileName = TvsExport.GetFilename(playingClass);
            dialogResult = saveFileDialog.ShowDialog();
            if (dialogResult != true)
            {
                return;
            }
            // Unlike the other export handlers, this one has no try/catch, so an export failure is
            // not logged or shown here.
            TvsExport tvsExport = new TvsExport(this.ap.Database, this.ap.IsDemo);
            tvsExport.Export(playingClass, saveFileDialog.FileName);

            // In demo mode the same finish message gets an extra line and a warning icon, since
            // the exporter is given IsDemo.
            if (this.ap.IsDemo == false)
            {
                MessageBox.Show(
                    Strings.ExportFinished,
                    Strings.Finished,
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
            }
            else
            {
                MessageBox.Show(
                    Strings.ExportFinished + System.Environment.NewLine +
                    Strings.DemoModeScrambled,
                    Strings.Finished,
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
            }
        }

        private void ActivateButton_Click(object sender, RoutedEventArgs e)
        {
            Class playingClass = this.ds.SelectedClass;
            if (playingClass == null)
            {
                return;
            }
            Activate(playingClass);
        }

        private void Activate(Class category)
        {
            // Builds one message for the whole class: one result entry per competitor in
            // result-list order, then one entry per round.
            CompetitionResult send = new CompetitionResult();
            send.RideId = category.RideId;
            foreach (ClassCompetitor k in category.Resultlist)
            {
                EntryResult en = new EntryResult();
                // Ride id and team come from the competitor's latest round entry, while rank and
                // totals come from the class-level result.
                en.RideId = k.LatestRoundCompetitor.RideId;
                en.Team = k.LatestRoundCompetitor.Team;
                en.Rank = k.Rank;
                en.Faults = k.TotalPointsOrFaults;
                en.TimeFaults = k.TotalTimeFaults;
                en.JumpOff = k.JumpOffNr;
                en.ObstacleFaults = k.TotalObstacleFaults;
                en.Status = k.Status;
                en.Time = k.RuntimeForExchange;
                send.Resultlist.Add(en);
            }
            foreach (Round r in category.Rounds)
            {
                ExchangeRound s = new ExchangeRound
                {
                    RideId = r.RideId,
                    Name = r.Name,
                };
                // The round settings object is assigned directly rather than rebuilt field by
                // field.
                s.Settings = r.Settings;
                send.Rounds.Add(s);
            }
            // The class message is sent before the per-round messages below, so each round follows
            // the class it belongs to.
            this.ap.RideExchange.Send(send);
            foreach (Round r in category.Rounds)
            {
                TimingResultlistWindow.SendRoundToRideExchange(r);
            }
        }

        private void ResultlistMenuButton_Click(object sender, RoutedEventArgs e)
        {
            ((sender as Button).ContextMenu).IsOpen = true;
        }

        private void ListBox_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ClassCompetitor classCompetitor = (sender as ListBox).SelectedItem as ClassCompetitor;
            if (classCompetitor == null)
            {
                return;
            }
            // The round must be selected first, because the competitor is then set on that newly
            // selected round.
            this.ds.SelectedClass.SelectedRound = classCompetitor.LatestRoundCompetitor.Round;
            this.ds.SelectedClass.SelectedRound.SelectedCompetitor = classCompetitor.LatestRoundCompetitor;
        }

        private void EditRiderMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Uses the list's current selection, so a right-click menu acts on whichever row is
            // highlighted.
            ClassCompetitor classCompetitor = this.ListBox.SelectedItem as ClassCompetitor;
            if (classCompetitor == null)
            {
                return;
            }
            EditRoundCompetitorWindow w = new EditRoundCompetitorWindow(classCompetitor.LatestRoundCompetitor);
            // Modal dialog that edits the competitor's latest round entry, not the class-level
            // result.
            w.ShowDialog();
        }

        private void ExportFenrizoSpain1Button_Click(object sender, RoutedEventArgs e)
        {
            Class playingClass = this.ds.SelectedClass;
            if (playingClass == null)
            {
                return;
            }

            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = Strings.ExcelExportFilter;
            // No file name is suggested, and cancelling the dialog leaves nothing written.
            if (saveFileDialog.ShowDialog() != true)
            {
                return;
            }
            try
            {
                FenrizoExport fenrizoExport = new FenrizoExport(this.ap.Database, this.ap.IsDemo);
                fenrizoExport.Export(playingClass, saveFileDialog.FileName);
                if (this.ap.IsDemo == true)
                {
                    // Two line breaks here separate the demo note from the finish message.
                    MessageBox.Show(
                        Strings.ExportFinished + System.Environment.NewLine + System.Environment.NewLine +
                        Strings.DemoModeScrambled,
                        Strings.Finished,
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                }
                else
                {
                    MessageBox.Show(
                        Strings.ExportFinished,
                        Strings.Finished,
                        MessageBoxButton.OK,
                        MessageBoxImage.Information);
                }
            }
            catch (Exception ex)
            {
                // Any exception from the exporter is logged under the code EER-1 and shown with
                // that code as the caption.
                this.ap.Log.Log("EER-1", ex, null, true);
                MessageBox.Show(
                    "Error" + System.Environment.NewLine + ex.Message,
                    "EER-1",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }

        private void ExportTallalioSpain2Button_Click(object sender, RoutedEventArgs e)
        {
            Class playingClass = this.ds.SelectedClass;
            if (playingClass == null)
            {
                return;
            }

            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = Strings.ExcelExportFilter;
            if (saveFileDialog.ShowDialog() != true)
            {
                return;
            }
            try
            {
                TallalioExport tallalioExport = new TallalioExport(this.ap.Database, this.ap.IsDemo);
                tallalioExport.Export(playingClass, saveFileDialog.FileName);
                if (this.ap.IsDemo == true)
                {
                    MessageBox.Show(
                        Strings.ExportFinished + System.Environment.NewLine + System.Environment.NewLine +
                        Strings.DemoModeScrambled,
                        Strings.Finished,
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                }
                else
                {
                    MessageBox.Show(
                        Strings.ExportFinished,
                        Strings.Finished,
                        MessageBoxButton.OK,
                        MessageBoxImage.Information);
                }
            }
            catch (Exception ex)
            {
                // Same handling as the Fenrizo export, with the code EER-2.
                this.ap.Log.Log("EER-2", ex, null, true);
                MessageBox.Show(
                    "Error" + System.Environment.NewLine + ex.Message,
                    "EER-2",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }

        private void Export2Button_Click(object sender, RoutedEventArgs e)
        {
            Class playingClass = this.ds.SelectedClass;
            if (playingClass == null)
            {
                return;
            }

            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = Strings.ExcelExportFilter;
            if (saveFileDialog.ShowDialog() != true)
            {
                return;
            }
            try
            {
                // This item also uses FenrizoExport. Errors are logged as OACE-1.
                FenrizoExport fenrizoExport = new FenrizoExport(this.ap.Database, this.ap.IsDemo);
                fenrizoExport.Export(playingClass, saveFileDialog.FileName);
                if (this.ap.IsDemo == true)
                {
                    MessageBox.Show(
                        Strings.ExportFinished + System.Environment.NewLine +
                        Strings.DemoModeScrambled,
                        Strings.Finished,
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                }
                else
                {
                    MessageBox.Show(
                        Strings.ExportFinished,
                        Strings.Finished,
                        MessageBoxButton.OK,
                        MessageBoxImage.Information);
                }
            }
            catch (Exception ex)
            {
                // Logged with the code OACE-1, but shown under the generic caption "Export".
                this.ap.Log.Log("OACE-1", ex, null, true);
                MessageBox.Show(
                    "Fehler beim Exportieren" + System.Environment.NewLine + ex.Message,
                    "Export",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }

        private void ExportButton_SpanishFederation_Click(object sender, RoutedEventArgs e)
        {
            Class playingClass = this.ds.SelectedClass;
            if (playingClass == null)
            {
                return;
            }

            SaveFileDialog dialog = new SaveFileDialog();
            // Uses its own file filter instead of the Excel filter used by the other exports.
            dialog.Filter = Strings.ExportOES;
            if (dialog.ShowDialog() != true)
            {
                return;
            }
            try
            {
                SpanishFederationExport spanishFederationExport = new SpanishFederationExport(this.ap.Database, this.ap.IsDemo);
                spanishFederationExport.Export(playingClass, dialog.FileName);
                if (this.ap.IsDemo == true)
                {
                    MessageBox.Show(
                        Strings.ExportFinished + System.Environment.NewLine +
                        Strings.DemoModeScrambled,
                        Strings.Finished,
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                }
                else
                {
                    MessageBox.Show(
                        Strings.ExportFinished,
                        Strings.Finished,
                        MessageBoxButton.OK,
                        MessageBoxImage.Information);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged under the code OSF-1.
                this.ap.Log.Log("OSF-1", ex, null, true);
                MessageBox.Show(
                    "Fehler beim Exportieren" + System.Environment.NewLine + ex.Message,
                    "Export",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }

        private void AddJumpOff_ButtonClick(object sender, RoutedEventArgs e)
        {
            Class category = this.ds.SelectedClass;
            if (category == null)
            {
                return;
            }

            // No jump-off is needed when places 1, 2 and 3 are each held by exactly one
            // competitor. Rank.Value assumes every listed competitor has a rank.
            if (category.Resultlist.Count(t => t.Rank.Value == 1) == 1 &&
                category.Resultlist.Count(t => t.Rank.Value == 2) == 1 &&
                category.Resultlist.Count(t => t.Rank.Value == 3) == 1)
            {
                return;
            }

            if (MessageBox.Show(
                Localization.GetText("Wollen Sie ein Stechen der Platzierten erstellen?"),
                Localization.GetText("Frage"),
                MessageBoxButton.OKCancel,
                MessageBoxImage.Warning
                ) != MessageBoxResult.OK)
            {
                return;
            }

            // Works from third place up to first, so the jump-offs are created in the order 3, 2,
            // 1.
            for (int k = 3; k >= 1; k--)
            {
                string artikel = k == 1 ? "den" : k == 2 ? "die" : "die";

                // Deferred query: every Count() and the foreach below re-read the class's current
                // result list.
                IEnumerable<ClassCompetitor> olds = category.Resultlist.Where(t => t.Rank.Value == k);
                if (olds.Any() == true)
                {
                    // The round name is chosen by group size: the "Extra-" form for a single
                    // competitor, the plain form for a tie.
                    Round jumpOff = category.CreateJumpOff(olds.Count() == 1 ? "Extra-Stechen" + artikel : "Stechen" + artikel);
                    jumpOff.Settings.JumpOffIsMedalJumpOff = true;
                    foreach (ClassCompetitor old in olds)
                    {
                        RoundCompetitor competitor = old.LatestRoundCompetitor;
                        // The second argument is true only when the settings say this is not the
                        // Daldemex version.
                        RoundCompetitor r = jumpOff.CreateStartlistCompetitor(competitor, this.ap.Settings.IsDaldemexVersion == false);
                        // Tied competitors start the jump-off with empty results; a lone
                        // competitor has the latest round's results copied across.
                        if (olds.Count() != 1)
                        {
                            continue;
                        }
                        competitor.CopyResultsTo(r);
                    }
                    jumpOff.UpdateStartlist();
                    jumpOff.UpdateResultlist();
                }
            }


            // Selects the first medal jump-off with more than one starter. Example: ranks 1, 1, 3
            // give a two-starter round for place 1, which is selected. If every created round has
            // a single starter, the selection becomes null.
            category.SelectedRound = category.Rounds.FirstOrDefault(t => t.Settings.JumpOffIsMedalJumpOff && t.Startlist.Count() > 1);
            category.Update(true);
        }

        private void CreateSeperateDepartementsButton_Click(object sender, RoutedEventArgs e)
        {
            // The default answer is 2. Input that is not a number parses to 0 and, like 1, ends
            // the method.
            string departementCount = Interaction.InputBox(
                Localization.GetText("Bitte Anzahl der Abteilungen eingeben."),
                Strings.Question,
                "2");
            int n;
            int.TryParse(departementCount, out n);
            if (n <= 1)
            {
                return;
            }
            Class sourceClass = this.ds.SelectedClass;
            if (sourceClass == null)
            {
                return;
            }

            // One bucket per department, filled in result-list order.
            List<ClassCompetitor>[] lists = new List<ClassCompetitor>[n];
            for (int k = 0; k < lists.Length; k = k + 1)
            {
                lists[k] = new List<ClassCompetitor>();
            }

            Queue<ClassCompetitor> q = new Queue<ClassCompetitor>(sourceClass.Resultlist);
            ClassCompetitor previous = null;
            List<ClassCompetitor> out1 = lists[0];
            while (q.Any() == true)
            {
                ClassCompetitor c = q.Dequeue();
                if (previous != null)
                {
                    // A move is only considered when the rank changes or the rank is odd, so
                    // competitors sharing an even rank always stay in the same bucket.
                    if (previous.Rank.Value != c.Rank.Value || (c.Rank.Value % 2) == 1)
                    {
                        // lists.Next gives the candidate bucket to move to; its exact choice is
                        // decided by that extension method.
                        List<ClassCompetitor> hval = lists.Next(out1, true, true);
                        // Moves only when the candidate holds fewer competitors, or when the
                        // current bucket is the last one and the candidate is equally full. This
                        // keeps the bucket sizes close.
                        if (hval.Count < out1.Count || (out1 == lists.Last() && hval.Count == out1.Count))
                        {
                            out1 = hval;
                        }
                    }
                }
                out1.Add(c);
                previous = c;
            }

            List<Class> createdCategoryList = new List<Class>();
            for (int i = 0; i < n; i = i + 1)
            {
                // Each department is a structural copy of the source class. The source class
                // itself is left in the tournament.
                Class dept = sourceClass.CreateStructureCopy();
                // Department numbers are 1-based: for n = 3 they are 1, 2 and 3.
                dept.DepartementNr = i + 1;
                createdCategoryList.Add(dept);
                // The copy is saved before it is attached to the tournament and filled with
                // competitors.
                this.ap.Database.SaveChanges();
                dept.Tournament = sourceClass.Tournament;
                sourceClass.Tournament.Classes.Add(dept);
                foreach (ClassCompetitor c in lists[i])
                {
                    // Copies each competitor of bucket i into department i, so bucket order
                    // decides department membership.
                    c.CopyTo(dept);
                }
                foreach (Round round in dept.Rounds)
                {
                    // Rebuilds each round's start list from the copied competitors before the
                    // round and then the department are updated.
                    round.UpdateStartlist();
                    round.Update(true);
                }

                dept.Update(true);
                // A second save per department commits the competitors and the updated rounds.
                this.ap.Database.SaveChanges();
            }

            Class departement1Category = createdCategoryList.First();
            // Prefers the last round that already has starters, and falls back to the first round
            // when no round has any.
            Round roundToSelect = departement1Category.Rounds.LastOrDefault(t => t.Startlist.Any()) ?? departement1Category.Rounds.FirstOrDefault();
            departement1Category.SelectedRound = roundToSelect;
            // Switches the tournament's selection to department 1, which moves the view away from
            // the source class.
            sourceClass.Tournament.SelectedClass = departement1Category;
        }
    }
}
