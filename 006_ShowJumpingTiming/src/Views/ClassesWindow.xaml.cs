/*
 * Edits the selected tournament's classes, their rounds and each round's original start list
 * through data grids, and fills them from rule templates, custom template files, RideExchange
 * messages, competition and event files, and start list files including Excel workbooks. The
 * static CurrentRound lets a caller ask for a round to be preselected before the window
 * initializes, and Initialized clears it after use. Most import paths save pending database
 * changes first and run an importer on ap.Database. They then re-sort riders and horses and
 * reassign the Rider and Horse column sources to the new ordered lists. After a start list import,
 * OriginalStartlist is replaced with a new collection holding the same entries. On closing, the
 * window unsubscribes from RideExchange, commits open row edits in every grid it has recorded and
 * saves the database.
 */
using Strings = ShowJumping.Exchange.Localization.Strings;
using Localization = ShowJumping.Exchange.Localization.Localization;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Serialization;
using Microsoft.VisualBasic;
using Microsoft.Win32;
using evdaro.Assorted;
using evdaro.Communication;
using evdaro.Excel;
using evdaro.Serialization;
using evdaro.UserInterface;
using ShowJumping.Exchange;
using ShowJumping.Exchange.Localization;
using ShowJumping.Timing.Competition;
using ShowJumping.Timing.Import;
using ShowJumping.Timing.RuleTemplates;
using ShowJumping.Timing.Windows;
using Round = ShowJumping.Timing.Competition.Round;

namespace ShowJumping.Timing.Views
{
	/// <summary>
	/// Interaction logic for ClassesWindow.xaml
	/// </summary>
	public partial class ClassesWindow
	{
		/// <summary>
		/// Set in both the constructor and Initialized; outside an App host it is null, Initialized
		/// returns early and ds stays null.
		/// </summary>
		private App ap;
		/// <summary>
		/// The tournament selected at Initialized; it is the DataContext and the source of the
		/// ordered rider and horse lists given to the grid columns.
		/// </summary>
		Tournament ds;
		/// <summary>
		/// Static, so one value is shared by all instances: a round to preselect in the next window
		/// that initializes.
		/// </summary>
		private static Round currentRound;
		/// <summary>
		/// Each DataGrid that raised Initialized, listed once, so Closing can commit its pending
		/// row edit.
		/// </summary>
		private List<DataGrid> editedDataGrids = new List<DataGrid>();

		/// <summary>
		/// Riders and horses are sorted before InitializeComponent builds the XAML, and Initialized
		/// sorts them again once the tournament is captured.
		/// </summary>
		public ClassesWindow()
		{
			ap = Application.Current as App;
			if (ap != null)
				ap.Database.SelectedTournament.SortRidersAndHorses();
			InitializeComponent();
		}

		/// <summary>
		/// Runs after the XAML has loaded: binds the tournament, subscribes to RideExchange and
		/// points the Rider and Horse columns at the ordered lists.
		/// </summary>
		void WindowBase_Initialized(object sender, EventArgs e)
		{
			ap = Application.Current as App;
			if (ap == null) return;
			ds = ap.Database.SelectedTournament;
			ds.SortRidersAndHorses();
			DataContext = ds;
			ap.RideExchange.ObjectReceived += new EventHandler<ObjectReceivedEventArgs>(RideExchange_ObjectReceived);
			// These three menu items depend on RideExchange and are hidden in the Daldemex
			// version.
			ImportEventsFromRideMenuItem.Visibility = ap.Settings.IsDaldemexVersion ? Visibility.Collapsed : Visibility.Visible;
			ImportEventsFromRideFileMenuItem.Visibility = ap.Settings.IsDaldemexVersion ? Visibility.Collapsed : Visibility.Visible;
			ImportStartlistFromRideMenuItem.Visibility = ap.Settings.IsDaldemexVersion ? Visibility.Collapsed : Visibility.Visible;
			RiderColumn.ItemsSource = ds.RidersOrdered;
			HorseColumn.ItemsSource = ds.HorsesOrdered;

			// The round's class is selected before the round itself, and CurrentRound is then
			// cleared so a later window opens without a preselection.
			if (CurrentRound != null)
			{
				ClassDataGrid.SelectedItem = CurrentRound.Class;
				RoundDataGrid.SelectedItem = CurrentRound;
				CurrentRound = null;
			}
		}

		void WindowBase_Loaded(object sender, RoutedEventArgs e)
		{
		}
		
		/// <summary>
		/// The setter is internal, so only code in this assembly can request a preselected round.
		/// </summary>
		public static Round CurrentRound
		{
			get { return currentRound; }
			internal set { currentRound = value; }
		}

		/// <summary>
		/// Shared by several grids; the Contains check keeps a grid from being listed twice if
		/// Initialized fires again.
		/// </summary>
		void DataGrid_Initialized(object sender, EventArgs e)
		{
			DataGrid grid = sender as DataGrid;
			if (!editedDataGrids.Contains(grid))
				editedDataGrids.Add(grid);
		}

		/// <summary>
		/// Removing a new delegate instance works because delegates to the same method and target
		/// compare equal. Grids are committed in reverse of the order they initialized, and only
		/// then does the single SaveChanges run, so rows still being edited are saved too.
		/// </summary>
		void WindowBase_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			ap.RideExchange.ObjectReceived -= new EventHandler<ObjectReceivedEventArgs>(RideExchange_ObjectReceived);
			editedDataGrids.Reverse();
			foreach (DataGrid datagrid in editedDataGrids)
				datagrid.CommitEdit(DataGridEditingUnit.Row, true);
			ap.Database.SaveChanges();
		}
	#region Classes
		/// <summary>
		/// The class is added to the tournament's collection and saved, then linked back through
		/// Tournament and saved again; the new class is selected in the grid at the end.
		/// </summary>
		private void AddClassButton_Click(object sender, RoutedEventArgs e)
		{
			Class newClass = new Class();
			ds.Classes.Add(newClass);
			ap.Database.SaveChanges();
			newClass.Tournament = ds;
			ap.Database.SaveChanges();
			ClassDataGrid.SelectedItem = newClass;
		}
		
		/// <summary>
		/// The button's DataContext is the class row it sits in; a null class does nothing.
		/// Position is one past the current count, so a class with 3 rounds gets a new round at
		/// Position 4.
		/// </summary>
		private void AddRoundButton_Click(object sender, RoutedEventArgs e)
		{
			Class parentClass = (sender as Button).DataContext as Class;
			if (parentClass == null) return;
			Round round = new Round();
			round.Position = parentClass.Rounds.Count + 1;
			parentClass.Rounds.Add(round);
			ap.Database.SaveChanges();
			round.Class = parentClass;
			ap.Database.SaveChanges();
			RoundDataGrid.SelectedItem = round;
		}

		/// <summary>
		/// The start position follows the same count-plus-one rule: a start list of 10 entries
		/// gives the new entry StartPosition 11.
		/// </summary>
		private void AddCompetitorButton_Click(object sender, RoutedEventArgs e)
		{
			Round round = (sender as Button).DataContext as Round;
			if (round == null) return;
			RoundCompetitor startlistEntry = new RoundCompetitor();
			startlistEntry.StartPosition = round.OriginalStartlist.Count + 1;
			round.OriginalStartlist.Add(startlistEntry);
			ap.Database.SaveChanges();
			startlistEntry.Round = round;
			ap.Database.SaveChanges();
        }

		/// <summary>
		/// Links a row the grid creates on its own to the round that is the grid's DataContext.
		/// </summary>
		private void StartlistDataGrid_InitializingNewItem(object sender, InitializingNewItemEventArgs e)
        {
			Round round = (sender as DataGrid).DataContext as Round;
			(e.NewItem as RoundCompetitor).Round = round;
		}

		/// <summary>
		/// Raises a Settings change notification on the class before opening its settings editor;
		/// for a class no settings path is passed, while the round editor below passes
		/// SettingsPaths.Round.
		/// </summary>
		private void AddClassMenuItem_Click(object sender, RoutedEventArgs e)
        {
			Class parentClass = (sender as Button).DataContext as Class;
			parentClass.OnPropertyChanged("Settings");
			GenericSettingsWindow settingsWindow = new GenericSettingsWindow(parentClass.Name, parentClass.Settings, null);
			settingsWindow.ShowDialog();
		}
		
		/// <summary>
		/// Same as the class editor, but for the round in the button's DataContext and with the
		/// round settings path.
		/// </summary>
		private void AddRoundMenuItem_Click(object sender, RoutedEventArgs e)
        {
			Round parentRound = (sender as Button).DataContext as Round;
			parentRound.OnPropertyChanged("Settings");
			GenericSettingsWindow settingsWindow = new GenericSettingsWindow(parentRound.Name, parentRound.Settings, SettingsPaths.Round);
			settingsWindow.ShowDialog();
		}

		/// <summary>
		/// The menu is filled with the Fei templates only on its first opening; later clicks reuse
		/// the items already built.
		/// </summary>
		private void AddClassMenuButton_Click(object sender, RoutedEventArgs e)
        {
			ContextMenu contextMenu = (sender as Button).ContextMenu;
			if (contextMenu.Items.Count == 0)
				AddRuleMenuItems(contextMenu, "Fei");
			contextMenu.IsOpen = true;
		}
		
		/// <summary>
		/// Filled once with the Oeps templates, like the class menu above.
		/// </summary>
		private void AddRoundMenuButton_Click(object sender, RoutedEventArgs e)
        {
			ContextMenu contextMenu = (sender as Button).ContextMenu;
			if (contextMenu.Items.Count == 0)
				AddRuleMenuItems(contextMenu, "Oeps");
			contextMenu.IsOpen = true;
		}

		/// <summary>
		/// Unlike the template menus, this menu is rebuilt on each click from the *.xml files in
		/// CustomRuleTemplatesPath, so files added or removed since the last click show up. Each
		/// item's Tag is the full file path, and a last item after a separator creates a new
		/// template.
		/// </summary>
		private void CreateRoundMenuButton_Click(object sender, RoutedEventArgs e)
        {
			ContextMenu contextMenu = (sender as Button).ContextMenu;
			contextMenu.Items.Clear();
			string[] files = Directory.GetFiles(ap.CustomRuleTemplatesPath, "*.xml");
			for (int i = 0; i < files.Length; i++)
			{
				string file = files[i];
				MenuItem item = new MenuItem();
				item.Header = Path.GetFileNameWithoutExtension(file);
				item.Tag = file;
				item.Click += new RoutedEventHandler(CustomTemplateMenuItem_Click);
				contextMenu.Items.Add(item);
			}
			contextMenu.Items.Add(new Separator());
            MenuItem customRoundItem = new MenuItem();
            customRoundItem.Header = Strings.Add;
            customRoundItem.Click += new RoutedEventHandler(CustomRoundItem_Click);
            contextMenu.Items.Add(customRoundItem);
			contextMenu.IsOpen = true;
        }

		/// <summary>
		/// Items are sorted by paragraph, and templates that are not available are shown but
		/// disabled. Each Tag holds the template instance that AddTemplateMenuItem_Click fills in.
		/// The templates are those of the federation the button names (Fei, Oeps).
		/// </summary>
		private void AddRuleMenuItems(ContextMenu contextMenu, string federationNamespace)
		{
			List<RuleTemplateBase> ruleTemplates = RuleTemplateHelper.GetRuleTemplates(federationNamespace);
			foreach (RuleTemplateBase template in ruleTemplates.OrderBy(r => r.Paragraph))
			{
				// The header reads "paragraph: name", both passed through TryGetText; unavailable
				// templates stay visible but cannot be clicked.
				MenuItem item = new MenuItem() { Header = $"{Localization.TryGetText(template.Paragraph)}: {Localization.TryGetText(template.Name)}", Tag = template, IsEnabled = template.Available };
				item.Click += new RoutedEventHandler(AddTemplateMenuItem_Click);
				contextMenu.Items.Add(item);
			}
		}

        /// <summary>
        /// Builds a new competition in the settings editor, then offers to save it as XML in the
        /// custom template folder. The suggested file name comes from the paragraph made
        /// filename-safe with '_', or is empty when there is no paragraph; cancelling the save
        /// dialog writes nothing.
        /// </summary>
        private void CustomRoundItem_Click(object sender, RoutedEventArgs e)
        {
			Exchange.Competition competition = new Exchange.Competition();
			EditSettings editSettings = new EditSettings(competition);
			editSettings.ShowDialog();
			SaveFileDialog saveFileDialog = new SaveFileDialog();
			saveFileDialog.FileName = !string.IsNullOrEmpty(competition.Settings.Paragraph) ? evdaro.Assorted.Environment.GetSafeFilename(competition.Settings.Paragraph, ".xml", '_') : "";
			saveFileDialog.Filter = Strings.CustomRuleTemplates + " (*.xml)|*.xml";
			saveFileDialog.InitialDirectory = ap.CustomRuleTemplatesPath;
			bool? result = saveFileDialog.ShowDialog();
			if (result == true)
			{
				using (StreamWriter writer = new StreamWriter(saveFileDialog.FileName))
				{
					new XmlSerializer(competition.GetType()).Serialize(writer, competition);
					writer.Flush();
				}
			}
		}

		/// <summary>
		/// Loads the template file named by the item's Tag and replaces null names on the
		/// competition and its rounds with empty strings.
		/// </summary>
		private void CustomTemplateMenuItem_Click(object sender, RoutedEventArgs e)
		{
			string fileName = (string)(sender as MenuItem).Tag;
			Exchange.Competition competition = null;
			using (StreamReader reader = new StreamReader(fileName))
			{
				XmlSerializer serializer = new XmlSerializer(typeof(Exchange.Competition));
				competition = (Exchange.Competition)serializer.Deserialize(reader);
			}
			if (competition.Name == null)
				competition.Name = "";
			competition.Rounds.ForEach(r =>
			{
				if (r.Name == null)
					r.Name = "";
			});
			// Holding left Shift opens the template in the settings editor and writes it back to
			// the same file instead of importing it.
			if (Keyboard.IsKeyDown(Key.LeftShift))
			{
				EditSettings editSettings = new EditSettings(competition);
				editSettings.ShowDialog();
				using (StreamWriter writer = new StreamWriter(fileName))
				{
					XmlSerializer serializer = new XmlSerializer(competition.GetType());
					serializer.Serialize(writer, competition);
					writer.Flush();
				}
			}
			else
			{
				// Imports into the selected class; nothing is imported if no class is selected.
				Class tournamentClass = ClassDataGrid.SelectedItem as Class;
				if (tournamentClass == null) return;
				// RideImport turns the competition into rounds of that class; afterwards its first
				// round is selected, if it has one.
				new RideImport(ap.Database).Import(competition, tournamentClass);
				if (tournamentClass.Rounds.Count > 0)
					RoundDataGrid.SelectedItem = tournamentClass.Rounds[0];
			}
		}

		private void EditRuleTemplateButton_Click(object sender, RoutedEventArgs e)
        {
			EditCompetition((sender as Button).DataContext as Round);
		}

		/// <summary>
		/// Opens the obstacles window for the given round as a modal dialog.
		/// </summary>
		private static void EditCompetition(Round round)
        {
            ObstaclesWindow window = new ObstaclesWindow(round);
			window.ShowDialog();
        }

		private void TournamentSettingsButton_Click(object sender, RoutedEventArgs e)
        {
			(sender as Button).ContextMenu.IsOpen = true;
		}

		/// <summary>
		/// After confirmation, pending changes are saved and an event request is sent. No reply is
		/// handled here; objects received from RideExchange go through RideExchange_ObjectReceived.
		/// </summary>
		private void ImportEventsFromRideMenuItem_Click(object sender, RoutedEventArgs e)
		{
			if (MessageBox.Show(Localization.GetText("QuestionLoginRide"), Strings.Attention, MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.OK)
			{
				ap.Database.SaveChanges();
				Exchange.EventRequest request = new Exchange.EventRequest();
				ap.RideExchange.Send(request);
			}
		}
			
		private void ImportEventsFromRideFileMenuItem_Click(object sender, RoutedEventArgs e)
		{
			if (MessageBox.Show(Localization.GetText("QuestionLoginRideFile"), Strings.Attention, MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.OK)
			{
				ap.Database.SaveChanges();
				OpenFileDialog openFileDialog = new OpenFileDialog();
				openFileDialog.Filter = "CJG (*.cjg;*.ejg)|*.cjg;*.ejg";
				bool? result = openFileDialog.ShowDialog();
				if (result == true)
				{
					try
					{
						// The file type is chosen by extension: .cjg is read as one competition
						// and .ejg as an event. EndsWith here is case-sensitive, so a name ending
						// in .CJG gets the file-type message. Read and import errors are shown in
						// a message box.
						if (openFileDialog.FileName.EndsWith(".cjg"))
						{
							Exchange.Competition competition = XmlSerialization.FromXml<Exchange.Competition>(openFileDialog.FileName);
							ProcessRecievedObject(competition);
						}
						else if (openFileDialog.FileName.EndsWith(".ejg"))
						{
							Exchange.Event @event = XmlSerialization.FromXml<Exchange.Event>(openFileDialog.FileName);
							ProcessRecievedObject(@event);
						}
						else
							MessageBox.Show("Incorrect filtype, *.cjg or *.ejg needed");
					}
					catch (Exception ex)
					{
						MessageBox.Show(ex.Message);
					}
				}
			}
		}

		/// <summary>
		/// Forwards each object received from RideExchange; the handler is attached only while the
		/// window is open.
		/// </summary>
		private void RideExchange_ObjectReceived(object sender, ObjectReceivedEventArgs e)
		{
			ProcessRecievedObject(e.Object);
		}

		/// <summary>
		/// Dispatches on the runtime type: events and competitions are imported on their own, while
		/// a round start list goes into the round selected in the grid when it arrives.
		/// </summary>
		private void ProcessRecievedObject(object obj)
		{
			RideImport import = new RideImport(ap.Database);
			if (obj is Exchange.Event)
				import.Import(obj as Exchange.Event);
			else if (obj is Exchange.Competition)
				import.Import(obj as Exchange.Competition);
			else if (obj is Exchange.RoundStartlist)
			{
				Exchange.RoundStartlist roundStartlist = obj as Exchange.RoundStartlist;
				Round round = RoundDataGrid.SelectedItem as Round;
				// With no round selected the start list is dropped and no message appears. For an
				// object of any other type nothing is imported, but the completion message still
				// shows.
				if (round == null) return;
				import.Import(roundStartlist.Startlist, round);
			}
			MessageBox.Show("Import completed.");
		}

		/// <summary>
		/// Several files can be chosen. Pending changes are saved before TvsImport reads them, then
		/// the lists are re-sorted and both columns get the new ordered lists.
		/// </summary>
		private void ImportRidersAndHorsesButton_Click(object sender, RoutedEventArgs e)
		{
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.Filter = "All files (*.*)|*.*";
			openFileDialog.Multiselect = true;
			bool? result = openFileDialog.ShowDialog();
			if (result != true) return;
			ap.Database.SaveChanges();
			new TvsImport(ap.Database).Import(openFileDialog.FileNames);
			ap.Database.SelectedTournament.SortRidersAndHorses();
			RiderColumn.ItemsSource = ds.RidersOrdered;
			HorseColumn.ItemsSource = ds.HorsesOrdered;
			MessageBox.Show("Riders and horses imported.");
		}
		
		/// <summary>
		/// Asks how many placeholder entries to add, defaulting to 30; cancelling returns an empty
		/// string, which like any non-numeric answer fails TryParse and ends the method.
		/// </summary>
		private void AddDummyEntriesButton_Click(object sender, RoutedEventArgs e)
		{
			int number = 1;
			if (!int.TryParse(Interaction.InputBox(Localization.GetText("HowMuchEnters"), "", "30"), out number)) return;
			Round round = (sender as Button).DataContext as Round;
			if (round == null) return;
			for (int i = 0; i < number; i++)
			{
				int team = 0;
				// In a team class entries are paired into groups: i = 0 and 1 get group 1, i = 2
				// and 3 get group 2. Other classes use group 0.
				if (round.Class.Settings.Type == ClassTypes.Team)
					AddStartlistEntry(round, (i / 2) + 1);
				else
					AddStartlistEntry(round, team);
			}
			ap.Database.SaveChanges();
			ap.Database.SelectedTournament.SortRidersAndHorses();
			RiderColumn.ItemsSource = ds.RidersOrdered;
			HorseColumn.ItemsSource = ds.HorsesOrdered;
			// The start list is replaced with a new collection holding the same entries once all
			// placeholders are added.
			round.OriginalStartlist = new ObservableCollection<RoundCompetitor>(round.OriginalStartlist);
		}

		/// <summary>
		/// Each placeholder takes the next start position and uses it as its bib, so with 5
		/// existing entries the new one gets position and bib 6. Rider and horse are named from the
		/// localized rider and horse labels, or dog guide and dog outside show jumping, plus the
		/// bib. The competitor, rider and horse are each added to their database set.
		/// </summary>
		private void AddStartlistEntry(Round round, int team)
		{
			RoundCompetitor competitor = new RoundCompetitor();
			ap.Database.RoundCompetiors.Add(competitor);
			competitor.Round = round;
			competitor.StartPosition = round.OriginalStartlist.Count + 1;
			competitor.Bib = competitor.StartPosition;
			competitor.Group = team;
			competitor.Rider = new Rider() { Lastname = $"{(ap.Settings.SportsType == SportsTypes.ShowJumping ? Strings.Rider : Strings.DogGuide)} {competitor.Bib}" };
			ap.Database.Riders.Add(competitor.Rider);
			competitor.Horse = new Horse() { Name = $"{(ap.Settings.SportsType == SportsTypes.ShowJumping ? Strings.Horse : Strings.Dog)} {competitor.Bib}" };
			ap.Database.Horses.Add(competitor.Horse);
			round.OriginalStartlist.Add(competitor);
		}

		private void ImportMenuButton_Click(object sender, RoutedEventArgs e)
        {
			(sender as Button).ContextMenu.IsOpen = true;
		}

		string OnConvertGetText(object value)
		{
			return value == null ? string.Empty : value.ToString();
		}

		int OnConvertGetInt(object value)
		{
			// Accepts a boxed int, or a boxed double truncated toward zero, so 3.7 gives 3; null,
			// strings and any other type give 0.
			return value is int ? (int)value : value is double ? (int)(double)value : 0;
		}

		/// <summary>
		/// Sends a request carrying the selected round's RideId. A received RoundStartlist is
		/// imported by ProcessRecievedObject into whichever round is selected at that moment, which
		/// may not be this one.
		/// </summary>
		private void ImportStartlistFromRideMenuItem_Click(object sender, RoutedEventArgs e)
        {
			Round round = RoundDataGrid.SelectedItem as Round;
			if (round == null) return;
			Exchange.RoundStartlistRequest request = new Exchange.RoundStartlistRequest();
			request.RideId = round.RideId;
			ap.RideExchange.Send(request);
		}

		/// <summary>
		/// Imports the chosen file into the selected round. Afterwards the start list becomes a new
		/// collection of the same entries and both columns are reassigned; errors are logged and
		/// shown, not rethrown.
		/// </summary>
		private void ImportStartlistFromFenrizoMenuItem_Click(object sender, RoutedEventArgs e)
		{
			Round round = RoundDataGrid.SelectedItem as Round;
			if (round == null) return;
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.Filter = "All files (*.*)|*.*";
			bool? result = openFileDialog.ShowDialog();
			if (result == true)
			{
				try
				{
					new FenrizoImport(ap.Database).Import(openFileDialog.FileName, round);
					ap.Database.SelectedTournament.SortRidersAndHorses();
					round.OriginalStartlist = new ObservableCollection<RoundCompetitor>(round.OriginalStartlist);
					HorseColumn.ItemsSource = ds.HorsesOrdered;
					RiderColumn.ItemsSource = ds.RidersOrdered;
				}
				catch (Exception ex)
				{
					ap.Log.Log("Error while importing Fenrizo startlist", ex, null, true);
					MessageBox.Show("Error importing Fenrizo startlist:\r\n" + ex.Message, "Import Error", MessageBoxButton.OK, MessageBoxImage.Error);
				}
			}
		}
		
		/// <summary>
		/// Same flow as the Fenrizo import above, using TallalioImport.
		/// </summary>
		private void ImportStartlistFromTallalioMenuItem_Click(object sender, RoutedEventArgs e)
		{
			Round round = RoundDataGrid.SelectedItem as Round;
			if (round == null) return;
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.Filter = "All files (*.*)|*.*";
			bool? result = openFileDialog.ShowDialog();
			if (result == true)
			{
				try
				{
					new TallalioImport(ap.Database).Import(openFileDialog.FileName, round);
					ap.Database.SelectedTournament.SortRidersAndHorses();
					round.OriginalStartlist = new ObservableCollection<RoundCompetitor>(round.OriginalStartlist);
					HorseColumn.ItemsSource = ds.HorsesOrdered;
					RiderColumn.ItemsSource = ds.RidersOrdered;
				}
				catch (Exception ex)
				{
					ap.Log.Log("Error while importing ZES startlist", ex, null, true);
					MessageBox.Show("Error importing WES startlist:\r\n" + ex.Message, "Import Error", MessageBoxButton.OK, MessageBoxImage.Error);
				}
			}
		}

		/// <summary>
		/// Same flow as the Fenrizo item, with FenrizoImport reading the file and errors logged
		/// under the concours label.
		/// </summary>
		private void ImportStartlistFromConcoursMenuItem_Click(object sender, RoutedEventArgs e)
		{
			Round round = RoundDataGrid.SelectedItem as Round;
			if (round == null) return;
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.Filter = "All files (*.*)|*.*";
			bool? result = openFileDialog.ShowDialog();
			if (result == true)
			{
				try
				{
					new FenrizoImport(ap.Database).Import(openFileDialog.FileName, round);
					ap.Database.SelectedTournament.SortRidersAndHorses();
					round.OriginalStartlist = new ObservableCollection<RoundCompetitor>(round.OriginalStartlist);
					HorseColumn.ItemsSource = ds.HorsesOrdered;
					RiderColumn.ItemsSource = ds.RidersOrdered;
				}
				catch (Exception ex)
				{
					ap.Log.Log("Error while importing concours startlist", ex, null, true);
					MessageBox.Show("Error importing concours startlist:\r\n" + ex.Message, "Import Error", MessageBoxButton.OK, MessageBoxImage.Error);
				}
			}
		}
		
		/// <summary>
		/// A selected round is required before the dialog opens. TvsImport is given only the file
		/// names, and the selected round's start list is then replaced with a new collection of its
		/// own entries.
		/// </summary>
		private void ImportStartlistButton_Click(object sender, RoutedEventArgs e)
		{
			Round round = RoundDataGrid.SelectedItem as Round;
			if (round == null) return;
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.Filter = "All files (*.*)|*.*";
			openFileDialog.Multiselect = true;
			bool? result = openFileDialog.ShowDialog();
			if (result != true) return;
			try
			{
				ap.Database.SaveChanges();
				new TvsImport(ap.Database).Import(openFileDialog.FileNames);
				ap.Database.SelectedTournament.SortRidersAndHorses();
				RiderColumn.ItemsSource = ds.RidersOrdered;
				HorseColumn.ItemsSource = ds.HorsesOrdered;
				round.OriginalStartlist = new ObservableCollection<RoundCompetitor>(round.OriginalStartlist);
			}
			catch (Exception ex)
			{
				ap.Log.Log("Error while importing TVS startlist", ex, null, true);
				MessageBox.Show("Error importing TVS startlist:\r\n" + ex.Message, "Import Error", MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		/// <summary>
		/// Shuffles the start list in place, then numbers start positions 1, 2, 3 and so on in the
		/// new order before UpdateStartlist.
		/// </summary>
		private void StartlistRandomizeMenuItem_Click(object sender, RoutedEventArgs e)
		{
			Round round = RoundDataGrid.SelectedItem as Round;
			if (round == null) return;
			round.OriginalStartlist.Shuffle();
			int i = 1;
			foreach (var competitor in round.OriginalStartlist)
			{
				competitor.StartPosition = i++;
			}
			round.UpdateStartlist();
		}

		/// <summary>
		/// Overwrites each bib with the entry's start position, so the entry at position 4 gets bib
		/// 4 whatever bib it had.
		/// </summary>
		private void AssignBibToStartPositionMenuItem_Click(object sender, RoutedEventArgs e)
		{
			Round currentRound = RoundDataGrid.SelectedItem as Round;
			if (currentRound == null) return;
			foreach (RoundCompetitor competitor in currentRound.OriginalStartlist)
			{
				competitor.Bib = competitor.StartPosition;
			}
			currentRound.UpdateStartlist();
		}

		private void ImportStartlistFromExcel_Click(object sender, RoutedEventArgs e)
        {
			(sender as Button).ContextMenu.IsOpen = true;
		}

		/// <summary>
		/// Only .xls and .xlsx files are offered; the mapping and import happen in ImportStartlist.
		/// </summary>
		private void ImportStartlistFromExcelMenuItem_Click(object sender, RoutedEventArgs e)
		{
			Round round = RoundDataGrid.SelectedItem as Round;
			if (round == null) return;
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.Filter = "Excel (*.xls;*.xlsx)|*.xls;*.xlsx";
			bool? result = openFileDialog.ShowDialog();
			if (result == true)
			{
				ImportStartlist(openFileDialog.FileName, round);
			}
		}

		/// <summary>
		/// Each MenuItem is a target field a workbook column can be mapped to. The same item
		/// objects are later passed to the row getters to read the cell mapped to that field.
		/// </summary>
		private void ImportStartlist(string fileName, Round round)
		{
			MenuItem startPositionColumn = new MenuItem() { Header = Localization.GetText("StartPosition"), Tag = "StartPosition" };
			MenuItem bibColumn = new MenuItem() { Header = Localization.GetText("Bib"), Tag = "Bib" };
			MenuItem teamColumn = new MenuItem() { Header = Localization.GetText("Team"), Tag = "Team" };
			MenuItem groupColumn = new MenuItem() { Header = Localization.GetText("Group"), Tag = "Group" };
			MenuItem rideIdColumn = new MenuItem() { Header = Localization.GetText("RideId"), Tag = "RideId" };
			MenuItem horseHeadNrColumn = new MenuItem() { Header = Localization.GetText("HeadNr"), Tag = "HeadNr" };
			MenuItem horseNameColumn = new MenuItem() { Header = Localization.GetText("HorseName"), Tag = "HorseName" };
			MenuItem horseDescendantColumn = new MenuItem() { Header = Localization.GetText("Descendant"), Tag = "Descendant" };
			MenuItem horseOwnerColumn = new MenuItem() { Header = Localization.GetText("Owner"), Tag = "Owner" };
			MenuItem riderCodeColumn = new MenuItem() { Header = Localization.GetText("RiderCode"), Tag = "RiderCode" };
			MenuItem riderFirstnameColumn = new MenuItem() { Header = Localization.GetText("Firstname"), Tag = "Firstname" };
			MenuItem riderLastnameColumn = new MenuItem() { Header = Localization.GetText("Lastname"), Tag = "Lastname" };
			MenuItem riderFirstLastnameColumn = new MenuItem() { Header = Localization.GetText("FirstnameLastname"), Tag = "FirstnameLastname" };
			MenuItem riderLastFirstnameColumn = new MenuItem() { Header = Localization.GetText("LastnameFirstname"), Tag = "LastnameFirstname" };
			MenuItem riderNationColumn = new MenuItem() { Header = Localization.GetText("Nation"), Tag = "Nation" };
			MenuItem riderClubColumn = new MenuItem() { Header = Localization.GetText("Club"), Tag = "Club" };
			MenuItem riderStateColumn = new MenuItem() { Header = Localization.GetText("State"), Tag = "State" };
			List<MenuItem> columnProfiles = new List<MenuItem>
			{
				startPositionColumn,
				bibColumn,
				teamColumn,
				groupColumn,
				rideIdColumn,
				horseHeadNrColumn,
				horseNameColumn,
				horseDescendantColumn,
				horseOwnerColumn,
				riderCodeColumn,
				riderFirstnameColumn,
				riderLastnameColumn,
				riderFirstLastnameColumn,
				riderLastFirstnameColumn,
				riderNationColumn,
				riderClubColumn,
				riderStateColumn
			};
			// The mapping is loaded from Excel-Import-Mapping.xml in the documents folder and
			// saved back at the end, even when the dialog is cancelled. It is neither loaded nor
			// saved if the workbook fails to open.
			string columnMappingPath = Path.Combine((System.Windows.Application.Current as App).DocumentsPath, "Excel-Import-Mapping.xml");
			ExcelImportWindow excelImportWindow = new ExcelImportWindow(columnProfiles);
			if (!excelImportWindow.OpenWorkbook(fileName))
				return;
			excelImportWindow.LoadColumnMapping(columnMappingPath);
			bool? result = excelImportWindow.ShowDialog();
			if (result == true)
			{
				// Accepting the dialog clears the current start list first, and the rows then
				// rebuild it.
				round.OriginalStartlist.Clear();
				foreach (ExcelWorkbookRow row in excelImportWindow.Workbook.Rows)
				{
					int stPos = row.GetInt(startPositionColumn);
					int bib = row.GetInt(bibColumn);
					// A row is skipped only when both its start position and its bib are 0 or
					// less.
					if (stPos <= 0 && bib <= 0) continue;
					string team = row.GetString(teamColumn);
					int group = row.GetInt(groupColumn);
					int rideId = row.GetInt(rideIdColumn);
					string horseHeadNbr = row.GetString(horseHeadNrColumn);
					string horseName = row.GetString(horseNameColumn);
					string horseMother = row.GetString(horseDescendantColumn);
					string horseOwner = row.GetString(horseOwnerColumn);
					string riderCode = row.GetString(riderCodeColumn);
					string riderLastname = row.GetString(riderLastnameColumn);
					string riderFirstname = row.GetString(riderFirstnameColumn);
					string riderFirstLastname = row.GetString(riderFirstLastnameColumn);
					string riderLastFirstname = row.GetString(riderLastFirstnameColumn);
					string riderNationCode = row.GetString(riderNationColumn);
					string riderClub = row.GetString(riderClubColumn);
					string riderState = row.GetString(riderStateColumn);
					RoundCompetitor roundCompetitor = new RoundCompetitor() { Bib = bib, Team = team, Group = group, RideId = rideId, Round = round };
					// A horse is reused only for a non-empty head number that matches, so an empty
					// head number always creates a new horse. Name, descendant and owner are then
					// overwritten from the row, even when the cells are empty.
					Horse horse = ap.Database.SelectedTournament.Horses.Where(h => !string.IsNullOrEmpty(horseHeadNbr) && h.HeadNr == horseHeadNbr).FirstOrDefault();
					if (horse == null)
					{
						horse = new Horse() { HeadNr = horseHeadNbr };
						ap.Database.SelectedTournament.Horses.Add(horse);
						ap.Database.SelectedTournament.SortRidersAndHorses();
						HorseColumn.ItemsSource = ap.Database.SelectedTournament.HorsesOrdered;
					}
					horse.Name = horseName;
					horse.Descendant = horseMother;
					horse.Owner = horseOwner;
					roundCompetitor.Horse = horse;
					// Riders follow the same rule by code: a matching non-empty code reuses the
					// rider, otherwise a new one is added and the column list refreshed.
					Rider rider = ap.Database.SelectedTournament.Riders.Where(r => !string.IsNullOrEmpty(riderCode) && r.Code == riderCode).FirstOrDefault();
					if (rider == null)
					{
						rider = new Rider() { Code = riderCode };
						ap.Database.SelectedTournament.Riders.Add(rider);
						ap.Database.SelectedTournament.SortRidersAndHorses();
						RiderColumn.ItemsSource = ap.Database.SelectedTournament.RidersOrdered;
					}
					// A combined first-last column overrides the separate name columns.
					// "First,Last" splits at the first comma into first "First" and last "Last",
					// and a space after the comma stays in the last name. Without a comma the
					// whole text is the first name and the last name is empty.
					if (!string.IsNullOrEmpty(riderFirstLastname))
					{
						if (riderFirstLastname.Contains(","))
						{
							riderFirstname = riderFirstLastname.Substring(0, riderFirstLastname.IndexOf(","));
							riderLastname = riderFirstLastname.Substring(riderFirstLastname.IndexOf(",") + 1);
						}
						else
						{
							riderFirstname = riderFirstLastname;
							riderLastname = "";
						}
					}
					// Checked after the first-last column, so when both are mapped and filled this
					// one wins; it splits at the first comma the other way round, last name first.
					if (!string.IsNullOrEmpty(riderLastFirstname))
					{
						if (riderLastFirstname.Contains(","))
						{
							riderLastname = riderLastFirstname.Substring(0, riderLastFirstname.IndexOf(","));
							riderFirstname = riderLastFirstname.Substring(riderLastFirstname.IndexOf(",") + 1);
						}
						else
						{
							riderLastname = riderLastFirstname;
							riderFirstname = "";
						}
					}
					rider.Lastname = riderLastname;
					rider.Firstname = riderFirstname;
					rider.Nation = riderNationCode;
					rider.Club = riderClub;
					rider.State = riderState;
					roundCompetitor.Rider = rider;
					// The start position is used as read, so a row kept only because of its bib
					// gets a start position of 0 or less.
					roundCompetitor.StartPosition = stPos;
					round.OriginalStartlist.Add(roundCompetitor);
				}
			}
			excelImportWindow.SaveColumnMapping(columnMappingPath);
			ap.Database.SelectedTournament.SortRidersAndHorses();
			RiderColumn.ItemsSource = ds.RidersOrdered;
			HorseColumn.ItemsSource = ds.HorsesOrdered;
			round.OriginalStartlist = new ObservableCollection<RoundCompetitor>(round.OriginalStartlist);
		}
	#endregion

		/// <summary>
		/// Asks for each template property by its type: int, bool, Time or enum. Cancelling or
		/// giving an empty or non-numeric answer aborts the whole template without importing. In
		/// the Daldemex version, existing rounds are replaced only after confirmation.
		/// </summary>
		private void AddTemplateMenuItem_Click(object sender, RoutedEventArgs e)
		{
			// The template is the menu item's Tag and is built once per menu, so values set here
			// stay on it for later clicks.
			RuleTemplateBase template = (RuleTemplateBase)(sender as MenuItem).Tag;
			Class tournamentClass = ClassDataGrid.SelectedItem as Class;
			if (tournamentClass == null) return;
			bool replaceRounds = false;
			if (ap.Settings.IsDaldemexVersion && tournamentClass.Rounds.Count > 0)
			{
				if (MessageBox.Show(Strings.WarningRoundsExistMessage, Strings.Warning, MessageBoxButton.OKCancel, MessageBoxImage.Warning) != MessageBoxResult.OK)
					return;
				replaceRounds = true;
			}
			foreach (PropertyInfo propertyInfo in RuleTemplateHelper.GetCompetitionProperties(template))
			{
				string name = Localization.TryGetText(propertyInfo.Name);
				// An int answer must be non-empty and numeric; otherwise the method returns before
				// any rounds are replaced, leaving the properties set so far on the template.
				if (propertyInfo.GetMethod.ReturnType == typeof(int))
				{
					int value = 1;
					string input = Interaction.InputBox(Localization.GetText("QuestionValue", new[] { name }), name);
					if (input != "" && int.TryParse(input, out value))
					{
						propertyInfo.SetValue(template, value);
						continue;
					}
					return;
				}
				if (propertyInfo.GetMethod.ReturnType == typeof(bool))
				{
					// Yes sets true and No sets false; Cancel ends the method without importing.
					MessageBoxResult result = MessageBox.Show(name, name, MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
					switch (result)
					{
						case MessageBoxResult.Cancel:
							return;
						default:
							propertyInfo.SetValue(template, (result == MessageBoxResult.Yes));
							continue;
					}
				}
				if (propertyInfo.GetMethod.ReturnType == typeof(evdaro.Competition.Time))
				{
					string input = Interaction.InputBox(Localization.GetText("QuestionValue", new[] { name }), name);
					if (input != "")
					{
						// Any non-empty text goes to the Time constructor for parsing; an empty
						// answer ends the method.
						propertyInfo.SetValue(template, new evdaro.Competition.Time(input, false));
						continue;
					}
					return;
				}
				if (propertyInfo.GetMethod.ReturnType.IsEnum)
				{
					// Lists each enum value as "number = name" on its own line; the typed number
					// is set on the property as an int.
					string options = "";
					for (int i = 0; i < Enum.GetValues(propertyInfo.GetMethod.ReturnType).Length; i++)
					{
						options += $"\r\n{(int)Enum.GetValues(propertyInfo.GetMethod.ReturnType).GetValue(i)} = {Enum.GetValues(propertyInfo.GetMethod.ReturnType).GetValue(i)}";
					}
					int value = 1;
					string input = Interaction.InputBox(name + ":" + options, name);
					if (input != "" && int.TryParse(input, out value))
					{
						propertyInfo.SetValue(template, value);
						continue;
					}
					return;
				}
			}
			// Rounds are cleared only in the Daldemex version after confirmation; otherwise the
			// existing rounds are left for RideImport.
			if (replaceRounds)
			{
				tournamentClass.Rounds.Clear();
				tournamentClass.SelectedRound = null;
			}
			// The template's competition takes the class's number, name, department and RideId.
			Exchange.Competition round = template.ToCompetition();
			round.CompetitionNr = tournamentClass.CompetitionNr;
			round.Name = tournamentClass.Name;
			round.DepartementNr = tournamentClass.DepartementNr;
			round.RideId = tournamentClass.RideId;
			int i2;
			// Round RideIds are copied by position for as many rounds as both have: 3 template
			// rounds and 2 class rounds copy indices 0 and 1. After the rounds are cleared the
			// class has none, so nothing is copied.
			for (i2 = 0; i2 < Math.Min(round.Rounds.Count, tournamentClass.Rounds.Count); i2++)
			{
				round.Rounds[i2].RideId = tournamentClass.Rounds[i2].RideId;
			}
			new RideImport(ap.Database).Import(round, tournamentClass);

			if (tournamentClass.Rounds.Count > 0)
				RoundDataGrid.SelectedItem = tournamentClass.Rounds[0];
		}

		/// <summary>
		/// Saves pending changes before checking for a selected class, then requests that class's
		/// competition by its RideId.
		/// </summary>
		private void ImportCompetitionRideButton_Click(object sender, RoutedEventArgs e)
		{
			ap.Database.SaveChanges();
			Class selectedClass = ClassDataGrid.SelectedItem as Class;
			if (selectedClass == null) return;
			Exchange.CompetitionRequest request = new Exchange.CompetitionRequest();
			request.RideId = selectedClass.RideId;
			ap.RideExchange.Send(request);
		}
	}
}
