using evdaro.ExceptionHandling;
using evdaro.Logging;
using evdaro.Wpf;
using evdaroCommunication.ScreensExchange;
using ShowJumping.Timing.Communication;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows;

namespace ShowJumping.Timing
{
	public class App : System.Windows.Application
	{
		private string documentsPath;

		private string competitionsPath;

		private string exportsPath;

		private string reportsPath;

		private string customRuleTemplatesPath;

		private Settings settings;

		private ShowJumping.Timing.Competition.DatabaseContext database;

		private ShowJumping.Timing.Views.DockingManager dockingManager;

		private ShowJumping.Timing.Communication.Timing timing;

		private DaldemexDisplay daldemexDisplay;

		private DaldemexOldDisplay oldDaldemexDisplay;

		private ActDisplay actDisplay;

		private RideExchange rideExchange;

		private Printer printer;

		private Logging log;

		private InfosystemExchange infosystemExchange;

		private Videowall videowall;

		private TvExchange tvExchange;

		private ScreensExchangeNetworks screens;

		private NetworkStatus screensNetworkStatus;

		private bool m_ScreensFirstTime;

		internal SplashScreen m_SplashScreen;

		private readonly System.Diagnostics.Stopwatch splashStopwatch = new System.Diagnostics.Stopwatch();

		private static readonly System.TimeSpan MinimumSplashTime = System.TimeSpan.FromSeconds(10.0);

		private ExternalExchange externalExchange;

		private string userName;

		private CommandBindings commandBindings;

		private string helpFilename;

		private bool hasInfosystemLicense;

		private bool _contentLoaded;

		/// <summary>The running program (Timing and the licence check read it off the UI thread).</summary>
		public static App Instance => (App)Current;

		/// <summary>Set by the licence check: no licence (demo), so names are scrambled for the screens.</summary>
		internal bool al = true;

		public bool ShuffleTextes => al;

		public string DocumentsPath
		{
			get
			{
				return this.documentsPath;
			}
			set
			{
				this.documentsPath = value;
			}
		}

		public string CompetitionsPath
		{
			get
			{
				return this.competitionsPath;
			}
			set
			{
				this.competitionsPath = value;
			}
		}

		public string ExportsPath
		{
			get
			{
				return this.exportsPath;
			}
			set
			{
				this.exportsPath = value;
			}
		}

		public string ReportsPath
		{
			get
			{
				return this.reportsPath;
			}
			set
			{
				this.reportsPath = value;
			}
		}

		public string CustomRuleTemplatesPath
		{
			get
			{
				return this.customRuleTemplatesPath;
			}
			set
			{
				this.customRuleTemplatesPath = value;
			}
		}

		public Settings Settings
		{
			get
			{
				return this.settings;
			}
			set
			{
				this.settings = value;
			}
		}

		public ShowJumping.Timing.Competition.DatabaseContext Database
		{
			get
			{
				return this.database;
			}
			set
			{
				this.database = value;
			}
		}

		public ShowJumping.Timing.Views.DockingManager DockingManager
		{
			get
			{
				return this.dockingManager;
			}
			set
			{
				this.dockingManager = value;
			}
		}

		public ShowJumping.Timing.Communication.Timing Timing
		{
			get
			{
				return this.timing;
			}
			set
			{
				this.timing = value;
			}
		}

		public DaldemexDisplay DaldemexDisplay
		{
			get
			{
				return this.daldemexDisplay;
			}
			set
			{
				this.daldemexDisplay = value;
			}
		}

		public DaldemexOldDisplay OldDaldemexDisplay
		{
			get
			{
				return this.oldDaldemexDisplay;
			}
			set
			{
				this.oldDaldemexDisplay = value;
			}
		}

		public ActDisplay ActDisplay
		{
			get
			{
				return this.actDisplay;
			}
			set
			{
				this.actDisplay = value;
			}
		}

		public RideExchange RideExchange
		{
			get
			{
				return this.rideExchange;
			}
			set
			{
				this.rideExchange = value;
			}
		}

		public Printer Printer
		{
			get
			{
				return this.printer;
			}
			set
			{
				this.printer = value;
			}
		}

		public Logging Log
		{
			get
			{
				return this.log;
			}
			set
			{
				this.log = value;
			}
		}

		public InfosystemExchange InfosystemExchange
		{
			get
			{
				return this.infosystemExchange;
			}
			set
			{
				this.infosystemExchange = value;
			}
		}

		public Videowall Videowall
		{
			get
			{
				return this.videowall;
			}
			set
			{
				this.videowall = value;
			}
		}

		public TvExchange TvExchange
		{
			get
			{
				return this.tvExchange;
			}
			set
			{
				this.tvExchange = value;
			}
		}

		internal ScreensExchangeNetworks Screens
		{
			get
			{
				return this.screens;
			}
			set
			{
				this.screens = value;
			}
		}

		internal NetworkStatus ScreensNetworkStatus
		{
			get
			{
				return this.screensNetworkStatus;
			}
			set
			{
				this.screensNetworkStatus = value;
			}
		}

		internal bool ScreensFirstTime
		{
			get
			{
				return this.m_ScreensFirstTime;
			}
			set
			{
				this.m_ScreensFirstTime = value;
			}
		}

		internal ExternalExchange ExternalExchange
		{
			get
			{
				return this.externalExchange;
			}
			set
			{
				this.externalExchange = value;
			}
		}

		internal string UserName
		{
			get
			{
				return this.userName;
			}
			set
			{
				this.userName = value;
			}
		}

		internal CommandBindings CommandBindings
		{
			get
			{
				return this.commandBindings;
			}
			set
			{
				this.commandBindings = value;
			}
		}

		public string HelpFilename
		{
			get
			{
				return this.helpFilename;
			}
			set
			{
				this.helpFilename = value;
			}
		}

		public bool HasInfosystemLicense
		{
			get
			{
				return this.hasInfosystemLicense;
			}
			internal set
			{
				this.hasInfosystemLicense = value;
			}
		}

		private Logic.ShowJumpingLicenceProvider licenceProvider;

		private ShowjumpingLicenceProvider usbLicenceProvider;

		/// <summary>
		/// The dongle provider reads the key assignments (SJTUSBDongles.txt, which the licence menu
		/// downloads) with the product key the main window reads Normtab.xml with; the vendor id is
		/// only kept by the provider.
		/// </summary>
		private const string ShowjumpingUsbProductId = "GPPW37G5VGTDPTAK2EYY";

		private const string DaldemexUsbVendorId = "Daldemex";

		/// <summary>
		/// The external exchange, as the main window's status bar names it.
		/// </summary>
		internal ExternalExchange Exchange => ExternalExchange;

		/// <summary>
		/// The keyboard bindings (CommandBindings), under the names the windows read them by.
		/// </summary>
		internal CommandBindings Bindings => CommandBindings;

		internal CommandBindings KeyboardSettings => CommandBindings;

		internal KeyboardCommandSupervisor KeyboardCommandSupervisor { get; private set; }

		/// <summary>
		/// No licence (al): exports scramble names and report exports are disabled.
		/// </summary>
		public bool IsDemo => al;

		internal bool StartWithDemoData => al;

		/// <summary>
		/// The USB key assignments (DALDEMEX edition), loaded when the main window opens.
		/// </summary>
		internal NormTafeln normTafeln;

		internal Skd Skd;

		/// <summary>
		/// Starts the licence check once the main window is shown (the providers colour its licence
		/// menu): the USB dongle in the DALDEMEX edition, the computer's fingerprint otherwise.
		/// </summary>
		internal void StartServices()
		{
			if (Settings.IsDaldemexVersion) {
				usbLicenceProvider = new ShowjumpingLicenceProvider(DaldemexUsbVendorId, ShowjumpingUsbProductId);
				usbLicenceProvider.CheckLicences();
			}
			else {
				licenceProvider = new Logic.ShowJumpingLicenceProvider();
				licenceProvider.SetLicence();
			}
		}

		/// <summary>
		/// The open-competition job of the File menu, for the keyboard command.
		/// </summary>
		internal void OpenDatabase()
		{
			(MainWindow as MainWindow).LoadMenuItem.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.MenuItem.ClickEvent));
		}

		/// <summary>
		/// Loads the open competition again: loading upgrades a file of an older version (after a
		/// copy "before Upgrade"), while the notice window is shown.
		/// </summary>
		internal void UpdateDatabase()
		{
			if (Database == null) {
				return;
			}
			Windows.UpdateDatabaseWindow window = new Windows.UpdateDatabaseWindow { Owner = MainWindow };
			window.Show();
			try {
				evdaro.Application.Entity.DatabaseContext.LoadOrCreate<ShowJumping.Timing.Competition.DatabaseContext>(Database.Filename);
			}
			finally {
				window.Close();
			}
			// The views show the reloaded database, as after a load.
			DockingManager.Show(DockingManager.CurrentLayout);
		}

		internal void ShowSplashScreenAtLeast()
		{
			System.TimeSpan remaining = MinimumSplashTime - splashStopwatch.Elapsed;
			if (remaining <= System.TimeSpan.Zero) {
				m_SplashScreen.Close(System.TimeSpan.Zero);
				return;
			}
			System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer { Interval = remaining };
			timer.Tick += delegate (object sender, System.EventArgs args) {
				timer.Stop();
				m_SplashScreen.Close(System.TimeSpan.Zero);
			};
			timer.Start();
		}

		protected override void OnStartup(StartupEventArgs e)
		{
			base.OnStartup(e);
			AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
			evdaro.Assorted.Environment.CheckIsSingleInstance(true);
			System.Windows.Forms.Application.EnableVisualStyles();

			DocumentsPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "ShowJumping Timing");
			if (!Directory.Exists(DocumentsPath)) {
				Directory.CreateDirectory(DocumentsPath);
			}
			CompetitionsPath = Path.Combine(DocumentsPath, "Competitions");
			if (!Directory.Exists(CompetitionsPath)) {
				Directory.CreateDirectory(CompetitionsPath);
			}
			ExportsPath = Path.Combine(DocumentsPath, "Exports");
			if (!Directory.Exists(ExportsPath)) {
				Directory.CreateDirectory(ExportsPath);
			}
			ReportsPath = Path.Combine(DocumentsPath, "Reports");
			if (!Directory.Exists(ReportsPath)) {
				Directory.CreateDirectory(ReportsPath);
			}
			CustomRuleTemplatesPath = Path.Combine(DocumentsPath, "CustomRuleTemplates");
			if (!Directory.Exists(CustomRuleTemplatesPath)) {
				Directory.CreateDirectory(CustomRuleTemplatesPath);
			}
			string text = Path.Combine(DocumentsPath, "Logs");
			if (!Directory.Exists(text)) {
				Directory.CreateDirectory(text);
			}
			Log = new Logging((ISynchronizeInvoke)new SynchronizeInvokeWrapper(Dispatcher), text, "Timing", true);
			Logging.DefaultLogging = Log;
			ExceptionHandler.Attach();

			Settings = evdaro.Settings.XMLSettings.LoadFromFile<Settings>(Path.Combine(DocumentsPath, "Settings.xml"), (StartupEventArgs)null, (System.Xml.Serialization.XmlAttributeOverrides)null);
			Settings.FixSerializationProblems();

			string splashLanguage = "en";
			if (Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName == "de") {
				splashLanguage = "de";
			}
			string splashEdition = Settings.IsDaldemexVersion ? "_Daldemex" : "";
			m_SplashScreen = new SplashScreen(string.Concat("Images/Splash_", splashLanguage, splashEdition, ".png"));
			m_SplashScreen.Show(true, false);
			splashStopwatch.Start();
			if (Settings.IsDaldemexVersion) {
				Resources.MergedDictionaries.Add(new ResourceDictionary {
					Source = new Uri("Themes/Daldemex.xaml", UriKind.Relative)
				});
			}
			evdaro.Assorted.Environment.SetLanguage(Settings.Language);

			evdaro.Application.Entity.DatabaseContext.Settings = Settings.Database;
			evdaro.Application.Entity.DatabaseContext.LoadingChanged += new EventHandler<evdaro.Application.Entity.DatabaseContextLoadingChanged>(DatabaseContext_LoadingChanged);
			evdaro.Competition.Rank.ExAequoSign = "";

			Timing = new ShowJumping.Timing.Communication.Timing();
			DaldemexDisplay = new DaldemexDisplay();
			OldDaldemexDisplay = new DaldemexOldDisplay();
			ActDisplay = new ActDisplay();
			RideExchange = new RideExchange();
			Printer = new Printer();
			InfosystemExchange = new InfosystemExchange();
			Videowall = new Videowall();
			TvExchange = new TvExchange();
			ExternalExchange = new ExternalExchange();
			CommandBindings = new CommandBindings(Path.Combine(Path.GetDirectoryName(Settings.SettingsFilename), "CommandBindings.xml"));
			KeyboardCommandSupervisor = new KeyboardCommandSupervisor(CommandBindings);

			InitializeHelp();
		}

		private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
		{
			return evdaro.Assorted.Environment.AssemblyResolveForObfuscation(sender, args);
		}

		private void InitializeHelp()
		{
			CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
			string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Help", "Manual");
			if (culture.TwoLetterISOLanguageName == "de") {
				path += "_de";
			}
			else {
				path += "_en";
			}
			path += ".pdf";
			HelpFilename = path;
			evdaro.Wpf.Help.Filename = HelpFilename;
		}

		internal void ShowHelp()
		{
			string path = HelpFilename;
			if (File.Exists(path)) {
				Process.Start(path);
				return;
			}
			MessageBox.Show("The help file could not be found.", "Help", MessageBoxButton.OK, MessageBoxImage.Information);
		}

		private void DatabaseContext_LoadingChanged(object sender, evdaro.Application.Entity.DatabaseContextLoadingChanged e)
		{
			if (e.LoadingState == evdaro.Application.Entity.DatabaseContextLoadingChanged.LoadingStates.Loaded) {
				Database = (object)e.Context as ShowJumping.Timing.Competition.DatabaseContext;
			}
		}

		protected override void OnExit(ExitEventArgs e)
		{
			Settings.Save();
			CommandBindings.SaveBindings();
			base.OnExit(e);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		public void InitializeComponent()
		{
			if (_contentLoaded) {
				return;
			}
			_contentLoaded = true;
			StartupUri = new Uri("Windows/MainWindow.xaml", UriKind.Relative);
			Uri resourceLocator = new Uri("/ShowJumping.Timing;component/app.xaml", UriKind.Relative);
			System.Windows.Application.LoadComponent(this, resourceLocator);
		}

		[STAThread]
		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		public static void Main() {
			App app = new App();
			app.InitializeComponent();
			app.Run();
		}
	}
}
