/*
 * Shows and edits the startlist of the selected round in the selected class, and moves startlists
 * in and out over the ride exchange, spreadsheet files and deserialized files. On initialization
 * it takes the running App, binds the window to the selected tournament and subscribes to the ride
 * exchange's ObjectReceived event, which it drops again on closing. Received or loaded
 * competitions and round startlists are imported into the selected round. Menu handlers add, edit
 * and reorder competitors in the round's OriginalStartlist, renumber start positions from 1 and
 * then call UpdateStartlist so the shown Startlist follows. Many handlers return early when the
 * selected class or its selected round is null.
 */
using Localization = ShowJumping.Exchange.Localization.Localization;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using C1.WPF.Excel;
using evdaro.Communication;
using evdaro.Serialization;
using Microsoft.VisualBasic;
using Microsoft.Win32;
using ShowJumping.Exchange.Localization;
using ShowJumping.Timing.Competition;
using ShowJumping.Timing.Import;
using ShowJumping.Timing.Reports;
using ShowJumping.Timing.Windows;
using EditRoundCompetitorWindowModel = ShowJumping.Timing.Windows.EditRoundCompetitorWindow;
using Environment = evdaro.Assorted.Environment;
using Strings = ShowJumping.Exchange.Localization.Strings;

namespace ShowJumping.Timing.Views
{
	public partial class TimingStartlistWindow : evdaro.Wpf.WindowBase
	{
        /// <summary>
        /// Set in the Initialized handler; when the current application is not an App it stays
        /// null, and ds, the DataContext and the event subscription are then never set.
        /// </summary>
        private App ap;
        /// <summary>
        /// Tournament that was selected at initialization and also the DataContext; some handlers
        /// instead read ap.Database.SelectedTournament each time they run.
        /// </summary>
        private Tournament ds;

		public TimingStartlistWindow()
		{
			this.InitializeComponent();
		}

        private void TimingStartlistWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The report object is held by no field here; it reaches this window only through its
            // Refresh event, whose handler supplies the round.
            new StartlistReport(null, this.StartlistReportButton).Refresh += this.OnStartlistReportRefresh;
        }

        private void OnStartlistReportRefresh(object sender, evdaro.Reports.RefreshEventArgs e)
        {
            // The round is looked up when the refresh happens, not when the window loaded, so the
            // report always uses the round selected at that moment; with none selected the refresh
            // is cancelled.
            Round round = this.ap.Database.SelectedTournament.SelectedClass?.SelectedRound;
            if (round == null)
            {
                e.Cancel = true;
                return;
            }
            (sender as StartlistReport).Round = round;
        }

		private void TimingStartlistWindow_Initialized(object sender, EventArgs e)
		{
			this.ap = System.Windows.Application.Current as App;
			if (this.ap == null)
			{
				return;
			}
			this.ds = this.ap.Database.SelectedTournament;
			this.DataContext = this.ds;
			// Must be paired with the removal in the Closing handler, or the exchange keeps a
			// reference to this window and keeps calling it.
			this.ap.RideExchange.ObjectReceived += new EventHandler<ObjectReceivedEventArgs>(this.OnObjectReceived);
		}

		private void TimingStartlistWindow_Closing(object sender, CancelEventArgs e)
		{
			// Removal works because a new delegate for the same method on the same instance
			// compares equal to the one that was added.
			this.ap.RideExchange.ObjectReceived -= new EventHandler<ObjectReceivedEventArgs>(this.OnObjectReceived);
		}

		private void RefreshButton_Click(object sender, RoutedEventArgs e)
		{
			this.RefreshStartlist();
		}

		private void RefreshStartlist()
		{
			this.ap.InfosystemExchange.ClassChanged(this.ds.SelectedClass);
		}

		private void ListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			RoundCompetitor roundCompetitor = ((ListBox)sender).SelectedItem as RoundCompetitor;
			if (roundCompetitor == null)
			{
				return;
			}
			// Double-clicking a row makes it the selected competitor of the round; clicks that hit
			// no RoundCompetitor item are ignored.
			this.ds.SelectedClass.SelectedRound.SelectedCompetitor = roundCompetitor;
		}

		private void CreateStartlistButton_Click(object sender, RoutedEventArgs e)
		{
			if (MessageBox.Show(Localization.GetText("DialogStringCreateStartlist"), Localization.GetText("DialogStringCreateStartlistHeadline"), MessageBoxButton.YesNo, MessageBoxImage.Exclamation) != MessageBoxResult.Yes)
			{
				return;
			}
			Round round = this.ap.Database.SelectedTournament.SelectedClass?.SelectedRound;
			if (round == null)
			{
				return;
			}
			// Rebuilds the startlist of the selected round only after the user confirmed the
			// dialog above.
			round.CreateStartlist(this.ap.Settings.IsDaldemexVersion == true);
		}

		private void ContextMenuButton_Click(object sender, RoutedEventArgs e)
		{
			((Button)sender).ContextMenu.IsOpen = true;
		}

		private void RequestRoundStartlistMenuItem_Click(object sender, RoutedEventArgs e)
		{
			Class @class = this.ds.SelectedClass;
			if (@class == null)
			{
				return;
			}
			Round round = @class.SelectedRound;
			if (round == null)
			{
				return;
			}
			// Only the round's RideId is sent; any reply arrives later through OnObjectReceived.
			Exchange.RoundStartlistRequest roundStartlistRequest = new Exchange.RoundStartlistRequest();
            roundStartlistRequest.RideId = round.RideId;
			this.ap.RideExchange.Send(roundStartlistRequest);
		}

		private void OnObjectReceived(object sender, ObjectReceivedEventArgs e)
		{
            // Competition is tested first and imported as a whole class; a RoundStartlist goes to
            // the other overload, and every other received type is ignored.
            if (e.Object is Exchange.Competition)
            {
                OnRoundStartlistReceived(e.Object as Exchange.Competition);
                return;
            }

			Exchange.RoundStartlist roundStartlist = e.Object as Exchange.RoundStartlist;
			if (roundStartlist == null)
			{
				return;
			}
			OnRoundStartlistReceived(roundStartlist);
		}

        private void OnRoundStartlistReceived(Exchange.RoundStartlist roundStartlist)
        {
			Class @class = ds.SelectedClass;
			if(@class == null)
			{
				return;
			}

			Round round = @class.SelectedRound;
			if(round == null)
			{
				return;
			}

			// A startlist for another ride is not imported; the message shows the received id as
			// {1} and the selected round's id as {0}.
			if(round.RideId != roundStartlist.RideId)
			{
				MessageBox.Show(string.Format("Die empfangene Startliste ({1}) passt nicht zur gewählten Runde ({0}).", round.RideId, roundStartlist.RideId));
				return;
			}
			RideImport importer = new RideImport(ap.Database);
			importer.Import(roundStartlist.Startlist, round);
			// Initialize runs after the import so that the round is rebuilt from the newly
			// imported entries.
			round.Initialize();
			MessageBox.Show("Startliste wurde importiert.");
        }

        private void OnRoundStartlistReceived(Exchange.Competition competition)
        {
			Class @class = ds.SelectedClass;
			// Unlike a round startlist, a competition is matched against the class's RideId, and a
			// mismatch is dropped without any message.
			if(@class == null || @class.RideId != competition.RideId)
            {
                return;

            }

			Round round = @class.SelectedRound;
			if(round == null)
            {
                return;

            }
			RideImport importer = new RideImport(ap.Database);
			importer.Import(competition.Entries, round);
			// The whole owning class is initialized, not just the round, because the import covers
			// the competition's entries.
			round.Class.Initialize();
			MessageBox.Show("Prüfung wurde importiert.");
		}

		private void ContextMenuButton2_Click(object sender, RoutedEventArgs e)
		{
			((Button)sender).ContextMenu.IsOpen = true;
		}

		private void SendRoundStartlistMenuItem_Click(object sender, RoutedEventArgs e)
		{
			Class @class = this.ds.SelectedClass;
			if (@class == null)
			{
				return;
			}
			Round round = @class.SelectedRound;
			if (round == null)
			{
				return;
			}
			Exchange.RoundStartlist roundStartlist = new Exchange.RoundStartlist();
            roundStartlist.RideId = round.RideId;
            roundStartlist.Settings = round.Settings;
            // Entries follow the order of round.Startlist; adding an entry before filling Horse
            // and Rider still sends them, because the list holds the same object.
            foreach (RoundCompetitor roundCompetitor in round.Startlist)
            {
                Exchange.Entry entry = new Exchange.Entry();
                entry.RideId = roundCompetitor.RideId;
                entry.Bib = roundCompetitor.Bib;
                entry.StartPosition = roundCompetitor.StartPosition;
                entry.Team = roundCompetitor.Team;
                roundStartlist.Startlist.Add(entry);
                entry.Horse = roundCompetitor.Horse.ToRideExchange();
                entry.Rider = roundCompetitor.Rider.ToRideExchange();
            }
			this.ap.RideExchange.Send(roundStartlist);
		}

		private void AddCompetitorMenuItem_Click(object sender, RoutedEventArgs e)
		{
			Class @class = this.ds.SelectedClass;
			if (@class == null)
			{
				return;
			}
			Round round = @class.SelectedRound;
			if (round == null)
			{
				return;
			}
			RoundCompetitor roundCompetitor = new RoundCompetitor();
			this.ap.Database.RoundCompetiors.Add(roundCompetitor);
			roundCompetitor.Round = round;
			// Appends after the last original position; with 12 competitors the new one gets
			// position 13, bib 13, rider "Write13" and horse "Horse13".
			roundCompetitor.StartPosition = round.OriginalStartlist.Count + 1;
			roundCompetitor.Bib = roundCompetitor.StartPosition;
			roundCompetitor.Rider = new Rider
			{
				Lastname = "Write" + roundCompetitor.Bib.ToString()
			};
			this.ap.Database.Riders.Add(roundCompetitor.Rider);
			roundCompetitor.Horse = new Horse
			{
				Name = "Horse" + roundCompetitor.Bib.ToString()
			};
			this.ap.Database.Horses.Add(roundCompetitor.Horse);
			round.OriginalStartlist.Add(roundCompetitor);
			// UpdateStartlist rebuilds the shown list from OriginalStartlist, and obstacles are
			// initialized only after the round has been assigned.
			round.UpdateStartlist();
			roundCompetitor.InitializeObstacles();
		}

		private void EditCompetitorMenuItem_Click(object sender, RoutedEventArgs e)
		{
			RoundCompetitor roundCompetitor = this.ListBox.SelectedItem as RoundCompetitor;
			if (roundCompetitor == null)
			{
				return;
			}
			// Edits the list's selected competitor in a modal dialog; nothing happens without a
			// selection.
			EditRoundCompetitorWindowModel editRoundCompetitorWindowModel = new EditRoundCompetitorWindowModel(roundCompetitor);
			editRoundCompetitorWindowModel.ShowDialog();
		}

		private void ImportFromXmlMenuItem_Click(object sender, RoutedEventArgs e)
		{
			bool? flag = false;
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.Filter = "XML|*.xml";
			flag = openFileDialog.ShowDialog();
			bool flag2;
			// flag2 is true only when the dialog returned true; false or null means cancel.
			if (!flag.GetValueOrDefault())
			{
				flag2 = false;
			}
			else
			{
				flag2 = true;
			}
			if (flag2)
			{
				try
				{
					// The check is case-sensitive, so a name ending in upper-case XML gets the
					// format message.
					if (openFileDialog.FileName.EndsWith("xml"))
					{
						Exchange.Competition competition = XmlSerialization.FromXml<Exchange.Competition>(openFileDialog.FileName);
						// The file takes the same path as a received object, so it is imported
						// only when its RideId matches the selected class; any exception from
						// reading or importing is shown as a message.
						this.OnObjectReceived(this.ap.RideExchange, new ObjectReceivedEventArgs
						{
							Object = competition
						});
					}
					else
					{
						MessageBox.Show("Datei muss im Format .xml vorliegen.");
					}
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.Message);
				}
			}
		}

		private void ExportToXmlMenuItem_click(object sender, RoutedEventArgs e)
		{
            bool? flag = false;
            Class @class = this.ds.SelectedClass;
            if (@class == null)
            {
                return;
            }
            Round round = @class.SelectedRound;
            if (round == null) return;
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            // The suggested name joins the class info, the round name and a startlist suffix,
            // passed through ToSafeFilename with the xml extension.
            saveFileDialog.FileName = Environment.ToSafeFilename(@class.InfoString + "_" + round.Name + "_Startliste", "xml", '.');
            saveFileDialog.Filter = "XML|*.xml";
            flag = saveFileDialog.ShowDialog();
            bool flag2;
            if (!flag.GetValueOrDefault())
            {
                flag2 = false;
            }
            else
            {
                flag2 = true;
            }
            if (flag2)
            {
                this.ExportToXml(round, saveFileDialog.FileName);
            }
		}

		private void ExportToXml(Round round, string filename)
		{
			// A C1XLBook workbook is written to the chosen path: row 0 holds headers and
			// competitor n of Startlist goes to row n, columns 0 to 5.
			C1XLBook c1XLBook = new C1XLBook();
			C1.WPF.Excel.XLSheet xLSheet = c1XLBook.Sheets[0];
			int num = 0;
			int num2 = 0;
			
			xLSheet[num, num2++].Value = "StartPosition";
			xLSheet[num, num2++].Value = "HorseHeadNumber";
			xLSheet[num, num2++].Value = "Horse";
			xLSheet[num, num2++].Value = "Nr";
			xLSheet[num, num2++].Value = "Rider";
			xLSheet[num, num2++].Value = "Club";
			foreach (RoundCompetitor roundCompetitor in round.Startlist)
			{
				// num2 is the column and restarts at 0 for each row, while num is the row and
				// advances once per competitor.
				num2 = 0;
				num++;
				xLSheet[num, num2++].Value = roundCompetitor.StartPosition;
				xLSheet[num, num2++].Value = roundCompetitor.HorseHeadNr;
				xLSheet[num, num2++].Value = roundCompetitor.HorseName;
				xLSheet[num, num2++].Value = roundCompetitor.BibString;
				xLSheet[num, num2++].Value = roundCompetitor.RiderName;
				xLSheet[num, num2++].Value = roundCompetitor.RiderNation;
			}
			c1XLBook.Save(filename);
			try
			{
				// Opens the saved file with its associated program; a failure here is ignored, and
				// the file stays saved.
				System.Diagnostics.Process.Start(filename);
			}
			catch (Exception)
			{
			}
		}

		private void MoveByXMenuItem_Click(object sender, RoutedEventArgs e)
		{
			RoundCompetitor roundCompetitor = this.ListBox.SelectedItem as RoundCompetitor;
			if (roundCompetitor == null)
			{
				return;
			}
			string text = Strings.ByNumberOfStartPositions;
			string title = Strings.ByNumberOfStartPositions;
			int val;
            if (!int.TryParse(Interaction.InputBox(text, title, "0", -1, -1), out val))
            {
                return;
            }
			// The offset is relative to the competitor's index in OriginalStartlist and is clamped
			// to the list; in a list of 5, index 2 with offset 10 gives 4 and with offset -5 gives
			// 0.
			int num = roundCompetitor.Round.OriginalStartlist.IndexOf(roundCompetitor);
			int num2 = num + val;
			if (num2 < 0)
			{
				num2 = 0;
			}
			if (num2 >= roundCompetitor.Round.OriginalStartlist.Count)
			{
				num2 = roundCompetitor.Round.OriginalStartlist.Count - 1;
			}
			roundCompetitor.Round.OriginalStartlist.Move(num, num2);
			// Start positions are renumbered 1 to n in list order after every move, so they always
			// match the order.
			int num3 = 1;
			foreach (RoundCompetitor roundCompetitor2 in roundCompetitor.Round.OriginalStartlist)
			{
				int num4 = num3++;
				roundCompetitor2.StartPosition = num4;
			}
			roundCompetitor.Round.UpdateStartlist();
		}

		private void MoveToXMenuItem_Click(object sender, RoutedEventArgs e)
		{
			RoundCompetitor roundCompetitor = this.ListBox.SelectedItem as RoundCompetitor;
			if (roundCompetitor == null)
			{
				return;
			}
			string text = Strings.ToSpecificStartPosition;
			string title = Strings.ToSpecificStartPosition;
			int val2;
            // The dialog starts with the current position, and entering it unchanged does nothing.
            if (!int.TryParse(Interaction.InputBox(text, title, roundCompetitor.StartPosition.ToString(), -1, -1), out val2))
            {
                return;
            }
			if (val2 == roundCompetitor.StartPosition)
			{
				return;
			}
			if (val2 > roundCompetitor.Round.OriginalStartlist.Count)
			{
				val2 = roundCompetitor.Round.OriginalStartlist.Count;
			}
			if (val2 < 1)
			{
				val2 = 1;
			}
			// The position is clamped to 1 to count and made zero-based; with 5 competitors and
			// input 9, the index is 4, which after Remove equals the shorter list's count, so
			// Insert appends at the end.
			int num2 = val2 - 1;
			roundCompetitor.Round.OriginalStartlist.Remove(roundCompetitor);
			roundCompetitor.Round.OriginalStartlist.Insert(num2, roundCompetitor);
			int num3 = 1;
			foreach (RoundCompetitor roundCompetitor2 in roundCompetitor.Round.OriginalStartlist)
			{
				int num4 = num3++;
				roundCompetitor2.StartPosition = num4;
			}
			roundCompetitor.Round.UpdateStartlist();
		}

		private void TimingMenuItem_Click(object sender, RoutedEventArgs e)
		{
			Class @class = this.ds.SelectedClass;
			if (@class == null)
			{
				return;
			}
			Round selectedRound = @class.SelectedRound;
			if(selectedRound == null)
            {
				return;
            }
			// ClassesWindow.CurrentRound is static and must be set before the timing layout is
			// shown.
			ClassesWindow.CurrentRound = selectedRound;
			ap.DockingManager.Show(DockingManager.Layouts.Timing);
		}
	}
}
