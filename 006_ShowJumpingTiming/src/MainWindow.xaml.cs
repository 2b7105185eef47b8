/*
 * Main window of the timing application. On load it takes the running App as data context and
 * settings source, and picks icon, title and visible controls from the IsDaldemexVersion and
 * SportsType settings. It then pairs each communication channel with its status-bar control,
 * connects it and starts the services. Finally it either opens the loading layout for the last
 * competition file or shows the main menu. A handler on DatabaseContext.LoadingChanged updates the
 * title, status text and tournament defaults whenever a database finishes loading, whether the
 * load came from a menu or from the loading view. The other handlers read settingsApp, so they
 * depend on Window_Loaded having run first.
 */
using Localization = ShowJumping.Exchange.Localization.Localization;
using evdaro.Application.Entity;
using evdaro.Assorted;
using evdaro.Communication;
using evdaro.Communication.Timing.Usb.Wpf;
using evdaro.Communication.Wpf;
using evdaro.Logging;
using evdaro.Reports;
using evdaro.UserInterface;
using Newtonsoft.Json;
using ShowJumping.Exchange;
using ShowJumping.Exchange.Localization;
using ShowJumping.Timing.Communication;
using ShowJumping.Timing.Views;
using ShowJumping.Timing.Windows;
using SoftwareUpdate;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xaml;

namespace ShowJumping.Timing {

	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window {

		/// <summary>
		/// The running App, cast once in Window_Loaded. It holds the settings, database, timing and
		/// communication objects that every handler uses, and it stays null until the window has
		/// loaded.
		/// </summary>
		private App settingsApp;
		private evdaro.Assorted.KeyboardListener keyboardListener;
		/// <summary>
		/// Set in Window_Loaded with edition-specific update settings; any exception while creating
		/// or starting it is ignored there.
		/// </summary>
		private SoftwareUpdate.SoftwareUpdateService updateService;

		public MainWindow() {
			InitializeComponent();
		}

		/// <summary>
		/// The order matters: the LoadingChanged handler and the status-bar items are in place
		/// before the automatic load of the last competition starts near the end.
		/// </summary>
		private void Window_Loaded(object sender, RoutedEventArgs e) {
			settingsApp = Application.Current as App;
			DataContext = settingsApp;

			// The pack URI picks ApplicationLogoDaldemex.ico when IsDaldemexVersion is set,
			// otherwise ApplicationLogo.ico, both from the application's resources.
			Icon = new BitmapImage(new Uri("pack://application:,,,/ApplicationLogo" + (settingsApp.Settings.IsDaldemexVersion ? "Daldemex" : "") + ".ico", UriKind.Absolute));
			Title = Localization.GetText(settingsApp.Settings.IsDaldemexVersion ? "ShowJumpingTimingDaldemex#AmpersandTitle" : "ShowJumpingTiming#AmpersandTitle");

			// Hands the XAML DockingManager to the App so code elsewhere can reach it;
			// Window_Window_KeyDown reads the timing window through settingsApp.DockingManager.
			settingsApp.DockingManager = DockingManager;

			// A static event, so it also fires for loads started by NewMenuItem_Click,
			// LoadMenuItem_Click and the loading view.
			DatabaseContext.LoadingChanged += (s, args) => {
				if (args.LoadingState == DatabaseContextLoadingChanged.LoadingStates.Loaded) {
					DatabaseTextBlock.Text = Path.GetFileName((settingsApp.Database as DatabaseContext).Filename);
					// Remembering the file lets the next start reopen it automatically and lets
					// LastDirectory open file dialogs in its folder.
					settingsApp.Settings.LastLoadedCompetition = (settingsApp.Database as DatabaseContext).Filename;

					CompetitionMenuItem.IsEnabled = true;

					Title = Localization.GetText(settingsApp.Settings.IsDaldemexVersion ? "ShowJumpingTimingDaldemex#AmpersandTitle" : "ShowJumpingTiming#AmpersandTitle") + " - "
					             + Path.GetFileName((settingsApp.Database as DatabaseContext).Filename) + " " + "Database #ampEditor";

					// Runs only while DefaultArenaId is null; because this block sets it, the
					// default logos and heights are written once per tournament and later changes
					// survive reloads.
					if (settingsApp.Database.SelectedTournament.Settings.DefaultArenaId == null) {
						settingsApp.Database.SelectedTournament.Settings.ListLabel.TopLogo = Path.Combine(settingsApp.DocumentsPath, "Logo.png");
						settingsApp.Database.SelectedTournament.Settings.ListLabel.TopLogoHeight = 120;
						settingsApp.Database.SelectedTournament.Settings.ListLabel.BottomLogo = Path.Combine(settingsApp.DocumentsPath, "Bottomlogo.png");
						settingsApp.Database.SelectedTournament.Settings.ListLabel.BottomLogoHeight = 120;

						settingsApp.Database.SelectedTournament.Settings.DefaultArenaId = settingsApp.Settings.IsDaldemexVersion ? "Jaltavan" : "32622861";
					}
				}
			};

			// Built from the saved window-position settings and this window; the instance is not
			// kept in a field.
			new evdaro.Settings.WindowPosition(settingsApp.Settings.WindowPosition, this);

			DaldemexLicenseMenuItem.Visibility = settingsApp.Settings.IsDaldemexVersion ? Visibility.Visible : Visibility.Collapsed;
			CyreniaAtLicenseMenuItem.Visibility = !settingsApp.Settings.IsDaldemexVersion ? Visibility.Visible : Visibility.Collapsed;

			ActDisplayControl.Visibility = settingsApp.Settings.IsDaldemexVersion ? Visibility.Collapsed : Visibility.Visible;
			RideControl.Visibility = settingsApp.Settings.IsDaldemexVersion ? Visibility.Collapsed : Visibility.Visible;

			// The debug menu is visible only if a debugger is attached at load time.
			DebugMenuIterm.Visibility = Debugger.IsAttached ? Visibility.Visible : Visibility.Collapsed;
			// The legacy import creates a local SQLite file, so the item is offered only for the
			// SQLiteLocalFile connection type; the separator takes the same visibility.
			ImportLegacyMenuItem.Visibility = settingsApp.Settings.Database.ConnectionType == DatabaseContext.DatabaseConnectionTypes.SQLiteLocalFile ? Visibility.Visible : Visibility.Collapsed;
			ImportLegacySeparator.Visibility = ImportLegacyMenuItem.Visibility;

			// For any sport type other than ShowJumping the menus read DogGuide and Dog instead of
			// Riders and Horses.
			RidersMenuItem.Header = settingsApp.Settings.SportsType == SportsTypes.ShowJumping ? Strings.Riders : Strings.DogGuide;
			HorsesMenuItem.Header = settingsApp.Settings.SportsType == SportsTypes.ShowJumping ? Strings.Horses : Strings.Dog;

			// Update checking is optional: a failure while building settings or starting the
			// automatic check is swallowed so the window still loads.
			try {
				SoftwareUpdateServiceSettings updateSettings = settingsApp.Settings.IsDaldemexVersion ? SoftwareUpdateServiceSettings.ForDaldemex("SJV") : SoftwareUpdateServiceSettings.ForEvdaroAppService("SJT");
				updateService = new SoftwareUpdateService(updateSettings);
				updateService.AutomaticallyCheckForUpdates();
			} catch (Exception) {
			}

			// Each channel is paired with its status-bar control first and then connected; TimyUsb
			// gets the USB-specific item and no Connect call here.
			new evdaro.Communication.Wpf.StatusBarItem(settingsApp.Timing.TimingPort, TimingControl);
			settingsApp.Timing.Connect();
			new evdaro.Communication.Timing.Usb.Wpf.StatusBarItem(settingsApp.Timing.TimyUsb, TimyUsbControl);
			new evdaro.Communication.Wpf.StatusBarItem(settingsApp.DaldemexDisplay, DaldemexDisplayControl);
			settingsApp.DaldemexDisplay.Connect();
			new evdaro.Communication.Wpf.StatusBarItem(settingsApp.OldDaldemexDisplay, OldDaldemexDisplayControl);
			settingsApp.OldDaldemexDisplay.Connect();
			new evdaro.Communication.Wpf.StatusBarItem(settingsApp.ActDisplay, ActDisplayControl);
			settingsApp.ActDisplay.Connect();
			new evdaro.Communication.Wpf.StatusBarItem(settingsApp.RideExchange, RideControl);
			settingsApp.RideExchange.Connect();
			new evdaro.Communication.Wpf.StatusBarItem(settingsApp.InfosystemExchange, InfosystemControl);
			settingsApp.InfosystemExchange.Connect();
			new evdaro.Communication.Wpf.StatusBarItem(settingsApp.Videowall, VideowallControl);
			settingsApp.Videowall.Connect();
			new evdaro.Communication.Wpf.StatusBarItem(settingsApp.TvExchange, TvExchangeControl);
			settingsApp.TvExchange.Connect();
			new evdaro.Communication.Wpf.StatusBarItem(settingsApp.Exchange, ExchangeControl);
			settingsApp.Exchange.Connect();

			// The handler is attached before EnableStartFinish is set, so a change notification
			// from that assignment already reaches it.
			settingsApp.Timing.PropertyChanged += settingsApp_Timing_PropertyChanged;
			settingsApp.Timing.EnableStartFinish = true;

			settingsApp.StartServices();

			// Holding left Shift at start skips reopening the last competition. The automatic path
			// also needs no database loaded yet and the remembered file to still exist.
			// Timing.Initialize is called here only on the main-menu path.
			if (settingsApp.Database == null && System.IO.File.Exists(settingsApp.Settings.LastLoadedCompetition) && !Keyboard.IsKeyDown(Key.LeftShift)) {
				LoadingView.DatabaseFilename = settingsApp.Settings.LastLoadedCompetition;
				DockingManager.Show(DockingManager.Layouts.Loading);
			} else {
				DockingManager.Show(DockingManager.Layouts.MainMenu);
				settingsApp.Timing.Initialize();
			}

			// Edition-specific data: normTafeln, which ShowAttachedUsbKeysMenuItem_Click reads, is
			// created only for IsDaldemexVersion; otherwise Skd is created and its live update is
			// started.
			if (settingsApp.Settings.IsDaldemexVersion) {
				settingsApp.normTafeln = new NormTafeln(Path.Combine(settingsApp.DocumentsPath, "Normtab.xml") , "GPPW37G5VGTDPTAK2EYY");
				settingsApp.normTafeln.returnAllValues();
			} else {
				settingsApp.Skd = new Skd();
				settingsApp.Skd.LiveUpdateSkdData();
			}

			// Calling the handler once with nulls fills the shortcut label at start; after that it
			// follows every change to the bindings.
			settingsApp.Bindings.BindingsChanged += Bindings_BindingsChanged;
			Bindings_BindingsChanged(null, null);
		}

		private void Bindings_BindingsChanged(object sender, evdaro.Settings.BindingsChangedEventArgs e) {
			// Shows the ArmStartFinish key in parentheses. With no command bound, ?. yields null
			// and the label reads "()".
			StartFinishArmKeyboardTextBlock.Text = "(" + settingsApp.Bindings.GetCommand(KeyboardMeanings.ArmStartFinish.ToString())?.KeyboardKeys + ")";
		}

		private void Window_Closing(object sender, CancelEventArgs e) {
			// settingsApp is null if the window closes before Window_Loaded ran; then nothing is
			// asked or saved.
			if (settingsApp == null) {
				return;
			}

			if (settingsApp.Settings.WarnBeforeExit) {
				// If the user answers anything other than OK, closing is cancelled and nothing is
				// saved.
				if (MessageBox.Show(Localization.GetText("ExitAreYouSureYouWantToQuit"), Localization.GetText("ExitQuestion"), MessageBoxButton.OKCancel, MessageBoxImage.Information) != MessageBoxResult.OK) {
					e.Cancel = true;
					return;
				}
			}

			// The database is saved before DockingManager.Close.
			if (settingsApp.Database != null) {
				(settingsApp.Database as DatabaseContext).SaveChanges();
			}

			DockingManager.Close();
		}

		private void Window_Window_KeyDown(object sender, KeyEventArgs e) {
			// Key presses reach the timing window only while one is open; otherwise they are
			// dropped here.
			var timingWindow = settingsApp.DockingManager.TimingWindow;
			if (timingWindow != null) {
				timingWindow.OnKeyDown(e);
			}
		}

		private void settingsApp_Timing_PropertyChanged(object sender, PropertyChangedEventArgs e) {
			if (e.PropertyName == "EnableStartFinish") {
				// Light green while start/finish is enabled, salmon while it is disabled.
				EnableStartFinishCheckBox.Background = new SolidColorBrush(settingsApp.Timing.EnableStartFinish ? Colors.LightGreen : Colors.Salmon);
			}
		}

		private void SettingsMenuItem_Click(object sender, RoutedEventArgs e) {
			// With this window as Owner, the modal dialog stays above it.
			new ShowjumpingSettingsWindow() { Owner = this }.ShowDialog();
		}

		private void CompetitionSettingsMenuItem_Click(object sender, RoutedEventArgs e) {
			// Edits the selected tournament's settings object directly under the "Competition"
			// key, so a database must be loaded.
			new GenericSettingsWindow(Strings.CompetitionSettings, settingsApp.Database.SelectedTournament.Settings, "Competition").ShowDialog();
		}

		private void AboutMenuItem_Click(object sender, RoutedEventArgs e) {
			if (settingsApp.Settings.IsDaldemexVersion) {
				new AboutScreenDALDEMEX("ShowjumpingTimingDaldemex", "Show Jumping Timing DALDEMEX Edition", "").ShowDialog();
			} else {
				new AboutScreen("ShowjumpingTiming", "Show Jumping Timing", "", true).ShowDialog();
			}
		}

		private void TimingMenuItem_Click(object sender, RoutedEventArgs e) {
			DockingManager.Show(DockingManager.Layouts.Timing);
		}

		private void RidersMenuItem_Click(object sender, RoutedEventArgs e) {
			DockingManager.Show(DockingManager.Layouts.Riders);
		}

		private void HorsesMenuItem_Click(object sender, RoutedEventArgs e) {
			DockingManager.Show(DockingManager.Layouts.Horses);
		}

		private void ClassesMenuItem_Click(object sender, RoutedEventArgs e) {
			DockingManager.Show(DockingManager.Layouts.Classes);
		}

		private void NewMenuItem_Click(object sender, RoutedEventArgs e) {
			// Switches to the main menu and then creates the database at the chosen path. The UI
			// updates through the LoadingChanged handler from Window_Loaded once loading finishes.
			var saveDialog = new Microsoft.Win32.SaveFileDialog();
			// The filter shows only files with the database's own extension; for an extension ".x"
			// it reads "Shjuti Competitions (*.x)|*.x".
			saveDialog.Filter = "Shjuti Competitions (*" + DatabaseContext.GetDatabaseFileExtension() + ")|*" + DatabaseContext.GetDatabaseFileExtension();
			saveDialog.InitialDirectory = LastDirectory();
			var dialogResult = saveDialog.ShowDialog();
			if (dialogResult != true) {
				return;
			}

			DockingManager.Show(DockingManager.Layouts.MainMenu);

			try {
				DatabaseContext.LoadOrCreate<Competition.DatabaseContext>(saveDialog.FileName, true, null, true);
			} catch (System.Reflection.ReflectionTypeLoadException rtle) {
				StringBuilder errorMessage = new StringBuilder();
				var exceptions = rtle.LoaderExceptions;
				for (int i = 0; i < exceptions.Length; i++) {
					Exception exception = exceptions[i];
					errorMessage.AppendLine(exception.Message);
					if (exception is FileNotFoundException) {
						FileNotFoundException fileNotFoundException = exception as FileNotFoundException;
						// For a missing assembly, the fusion log is appended when one was
						// recorded.
						if (!string.IsNullOrEmpty(fileNotFoundException.FusionLog)) {
							errorMessage.AppendLine("Fusion Log:");
							errorMessage.AppendLine(fileNotFoundException.FusionLog);
						}
					} else {
						// Any other loader exception is followed by the outer exception's message
						// and type name.
						errorMessage.AppendLine("in " + rtle.Message + " of " + rtle.GetType().Name + ": ");
					}
					errorMessage.AppendLine();
				}
				MessageBox.Show(errorMessage.ToString());
			}

			settingsApp.Settings.LastLoadedCompetition = saveDialog.FileName;
		}

		private string LastDirectory() {
			// Falls back to CompetitionsPath when no competition is remembered or its folder no
			// longer exists. For example, "D:\Shows\A.db" with D:\Shows present yields "D:\Shows".
			if (!string.IsNullOrEmpty(settingsApp.Settings.LastLoadedCompetition)) {
				if (Directory.Exists(Path.GetDirectoryName(settingsApp.Settings.LastLoadedCompetition))) {
					return Path.GetDirectoryName(settingsApp.Settings.LastLoadedCompetition);
				}
			}
			return settingsApp.CompetitionsPath;
		}

		private void LoadMenuItem_Click(object sender, RoutedEventArgs e) {
			var loadDialog = new Microsoft.Win32.OpenFileDialog();
			loadDialog.Filter = "Shjuti Competitions (*" + DatabaseContext.GetDatabaseFileExtension() + ")|*" + DatabaseContext.GetDatabaseFileExtension();
			loadDialog.InitialDirectory = LastDirectory();
			var dialogResult = loadDialog.ShowDialog();
			if (dialogResult != true) {
				return;
			}

			DockingManager.Show(DockingManager.Layouts.MainMenu);

			// Same flow as NewMenuItem_Click, but opening an existing file and without the
			// type-load message handling.
			DatabaseContext.LoadOrCreate<Competition.DatabaseContext>(loadDialog.FileName, true, null, true);
			settingsApp.Settings.LastLoadedCompetition = loadDialog.FileName;
		}

		private void SaveMenuItem_Click(object sender, RoutedEventArgs e) {
			(settingsApp.Database as DatabaseContext).SaveChanges();
		}

		private void TimingControl_MouseDown(object sender, MouseButtonEventArgs e) {
			// Opens the communication dialog for the single timing port under the title "Timing".
			new CommunicationWindow(new[] { settingsApp.Timing.TimingPort }, "Timing").ShowDialog();
		}

		private void EnableStartFinishCheckBox_MouseDown(object sender, MouseButtonEventArgs e) {
			// Flips the flag: because of the == true comparison, any value other than true turns
			// it on.
			settingsApp.Timing.EnableStartFinish = !(settingsApp.Timing.EnableStartFinish == true);
		}

		private void TimerTestButton_Click(object sender, RoutedEventArgs e) {
			System.Threading.Thread.Sleep(5000);
		}

		private void VideowallControl_MouseDown(object sender, MouseButtonEventArgs e) {
			// Opens the communication dialog over all videowall ports.
			var w = new CommunicationWindow(settingsApp.Videowall.Ports, "Videowall");
			w.ShowDialog();
		}

		private void GetFingerprintMenuItem_Click(object sender, RoutedEventArgs e) {
			// If reading the fingerprint fails, an error box appears and the empty string is still
			// shown and copied.
			string fingerprint = "";
			try {
				fingerprint = evdaro.Assorted.Environment.GetFingerprint();
			} catch (Exception ex) {
				MessageBox.Show("Exception at evdaro.Assorted.Environment.GetFingerprint(): " + ex.ToCombinedString());
			}
			MessageBox.Show(fingerprint);
			// Clipboard access can throw while another process holds the clipboard, so it has its
			// own try block.
			try {
				System.Windows.Clipboard.SetText(fingerprint);
			} catch (Exception ex) {
				MessageBox.Show("Exception at System.Windows.Clipboard.SetText(): " + ex.ToCombinedString());
			}
		}

		private void CheckForUpdatesMenuItem_Click(object sender, RoutedEventArgs e) {
			// A true result closes the window, which runs Window_Closing with its exit warning and
			// database save.
			if (updateService.CheckForUpdatesAndShowDialog(null, true) == true) {
				this.Close();
			}	
		}

		private void DownloadNewestDongleMenuItem_Click(object sender, RoutedEventArgs e) {
			DownloadNewestDongleFromInternet();
		}

		public void DownloadNewestDongleFromInternet() {
			// The log entry is written before the download starts. The download runs on a task so
			// the UI doesn't wait. This catch only covers starting the task;
			// AsyncAssignementsDownload reports download errors itself.
			settingsApp.Log.Log(LogTypes.Info, Localization.GetText("CheckingOnlineForNewAssignements"), null, true);
			try {
				var task = new Task(AsyncAssignementsDownload);
				task.Start();
			} catch (Exception e) {
				MessageBox.Show(Localization.GetText("ExceptionWhileCheckingForActualisationOfAssignements", e.Message));
			}
		}

		/// <summary>
		/// Downloads the dongle assignment list and overwrites SJTUSBDongles.txt in DocumentsPath.
		/// Both success and failure end in a message box.
		/// </summary>
		private void AsyncAssignementsDownload() {
			string actDongles = "";
			try {
				Uri fileLocation = new Uri("http://timing.show-jumping.com/Timing/Config/SJTUSBDongles.txt");
				actDongles = new WebClient().DownloadString(fileLocation);
				File.WriteAllText(Path.Combine(settingsApp.DocumentsPath, "SJTUSBDongles.txt"), actDongles);
				MessageBox.Show(Localization.GetText("AssignementsSuccessfullyUpdated"));
			} catch (Exception e) {
				MessageBox.Show(Localization.GetText("CheckingForActualisationOfAssignementsError", e.Message));
			}
		}

		private void ShowAttachedUsbKeysMenuItem_Click(object sender, RoutedEventArgs e) {
			// Reads the attached keys from normTafeln. With at least one key the text lists them
			// under a header; with none it shows a warning.
			List<ShowjumpingUsbDongle> keys = settingsApp.normTafeln.GetUsbKeys();
			string messageText;
			MessageBoxImage icon;
			if (keys.Count > 0) {
				messageText = Localization.GetText("FollowingKeysAreTheRightOnesAndCanBeBoundToTheCompetition") + System.Environment.NewLine;
				// {3} is the newline, so a key K with serial S and licenses L gives three lines:
				// "Key: K", "Serial number: S", "Licenses: L". Entries are joined by a further
				// newline.
				messageText += string.Join(System.Environment.NewLine, keys.Select(t => string.Format("Key: {0}{3}Serial number: {1}{3}Licenses: {2}", t.Key, t.SerialNumber, t.LicensesString, System.Environment.NewLine)));
				icon = MessageBoxImage.Information;
			} else {
				messageText = Localization.GetText("NoUsbKeysFound");
				icon = MessageBoxImage.Warning;
			}
			// The text is copied to the clipboard before the box is shown.
			evdaro.Assorted.Environment.CopyToClipboard(messageText);
			MessageBox.Show(messageText, "CurrentlyAttachedUsbKeys", MessageBoxButton.OK, icon);
		}

		private void UpdateDatabaseMenuItem_Click(object sender, RoutedEventArgs e) {
			settingsApp.UpdateDatabase();
		}

		private void ResetWindowLayout_Click(object sender, RoutedEventArgs e) {
			// Switches to the main menu first, so no timing layout is active when its file is
			// removed.
			DockingManager.Show(DockingManager.Layouts.MainMenu);
			// Without the saved timing layout, the next Timing shows every pane in the default arrangement.
			File.Delete(System.IO.Path.Combine(settingsApp.DocumentsPath, "Timing.layout"));
		}

		private void BindingsMenuItem_Click(object sender, RoutedEventArgs e) {
			settingsApp.Bindings.ShowWindow();
		}

		private void InfosystemControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
			(sender as FrameworkElement).ContextMenu.IsOpen = true;
		}

		private void SetInfosystemMessage_Click(object sender, RoutedEventArgs e) {
			// VB InputBox returns an empty string on cancel, so cancelling clears the stored
			// message.
			string result = Microsoft.VisualBasic.Interaction.InputBox("SetInfosystemMessage", "SetInfosystemMessage", settingsApp.Settings.InfosystemMessage);

			settingsApp.Settings.InfosystemMessage = result;

			// ClassChanged is called with the selected class, which needs a loaded database.
			settingsApp.InfosystemExchange.ClassChanged(settingsApp.Database.SelectedTournament.SelectedClass);
		}

		private void ImportLegacyMenuItem_Click(object sender, RoutedEventArgs e) {
			Microsoft.Win32.OpenFileDialog loadDialog = new Microsoft.Win32.OpenFileDialog();
			loadDialog.Filter = "simple showjumping timing competitions (*.shjuti)|*.shjuti";
			loadDialog.InitialDirectory = LastDirectory();
			bool? dialogResult = loadDialog.ShowDialog();
			if (dialogResult != true) {
				return;
			}

			// Runs the external converter from the program folder on the chosen .shjuti file and
			// waits for it. It then creates <name>Legacy.shjut next to the source and executes the
			// whole generated <name>Legacy.sql in one command. For example, C:\Old\Show.shjuti
			// gives C:\Old\ShowLegacy.sql and C:\Old\ShowLegacy.shjut.
			string legacySQLiteDatabaseFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "import_into_showjumping_timing.exe");
			string filenameValueString = "data source=\"" + loadDialog.FileName + "\"";
			string outputFilenameValueString = Path.Combine(Path.GetDirectoryName(loadDialog.FileName), Path.GetFileNameWithoutExtension(loadDialog.FileName) + "Legacy.sql");
			// The arguments read: data source="<source path>" outputfilename="<sql path>". The
			// quotes keep paths with spaces together.
			ProcessStartInfo ps = new ProcessStartInfo(legacySQLiteDatabaseFile, $" {filenameValueString} outputfilename=\"{outputFilenameValueString}\"") {
				CreateNoWindow = true,
			};
			Process process = new Process { StartInfo = ps };
			process.Start();
			// Waiting ensures the SQL script is complete before it is read below.
			process.WaitForExit();

			string legacySQLiteDatabaseFilename = Path.Combine(Path.GetDirectoryName(loadDialog.FileName), Path.GetFileNameWithoutExtension(loadDialog.FileName) + "Legacy.shjut");
			// Creates an empty SQLite database file under the Legacy name.
			SQLiteConnection.CreateFile(legacySQLiteDatabaseFilename);
			using (SQLiteConnection conn = new SQLiteConnection($"data source={legacySQLiteDatabaseFilename}")) {
				try {
					conn.Open();

					SQLiteCommand insertSQL = new SQLiteCommand(File.ReadAllText(outputFilenameValueString), conn);
					insertSQL.ExecuteNonQuery();
				} finally {
					// The finally closes the connection even when the script fails; the using
					// block disposes it afterwards.
					conn.Close();
				}
			}
		}

		private void CreateDummyResult_Click(object sender, RoutedEventArgs e) {
			// Returns early when no tournament, class or round is selected; Database itself must
			// already be loaded.
			var round = settingsApp.Database.SelectedTournament?.SelectedClass?.SelectedRound;
			if (round == null) {
				return;
			}

			round.DummyResults();
		}

		private void ClearAllResults_Click(object sender, RoutedEventArgs e) {
			// Same guard as CreateDummyResult_Click; ClearResults acts on the selected round only.
			var round = settingsApp.Database.SelectedTournament?.SelectedClass?.SelectedRound;
			if (round == null) {
				return;
			}

			round.ClearResults();
		}
	}
}
