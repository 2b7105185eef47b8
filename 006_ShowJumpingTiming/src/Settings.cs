/*
 * Holds the timing program's configuration as one settings object derived from
 * evdaro.Settings.XMLSettings, with each option exposed as a public read-write property. The
 * LocalizedDisplayName and LocalizedCategory attributes give each property a localized label and
 * group, and Browsable(false) keeps a property out of any property grid that honors it. Defaults
 * come from property initializers, which run first, and then from the constructor body, which
 * builds the connection, device, channel, database and sound defaults. FixSerializationProblems is
 * separate: it fills any null second-phase or American jump-off channel from the main start or
 * finish channel.
 */
using ShowJumping.Exchange.Localization;
using DisplayModes = ShowJumping.Timing.Communication.DaldemexDisplay.DisplayModes;
using System;
using System.ComponentModel;
using System.IO;
using System.Xml.Serialization;
using dbc = evdaro.Communication;
using dbcommunication = evdaro.Communication;
using dbcommunicationwpf = evdaro.Communication.Wpf;
using dbe = evdaro.Application.Entity;
using dbtiming = evdaro.Communication.Timing;
using dbusb = evdaro.Communication.Timing.Usb;
using dbDisplay = evdaro.Display;

namespace ShowJumping.Timing
{
    [Serializable]
    public class Settings : evdaro.Settings.XMLSettings
    {
        /// <summary>
        /// Category keys passed to LocalizedCategory, so all sound-warning properties share one
        /// group and all videowall layout properties share another.
        /// </summary>
        private const string soundWarningCategory = "SoundWarnings";
        private const string videowallCategory = "Videowall";

        /// <summary>
        /// Defaults to true whenever a Settings object is constructed.
        /// </summary>
        public bool IsDaldemexVersion { get; set; } = true;

		/// <summary>
		/// Has no initializer and the constructor does not set it, so it stays null until assigned.
		/// </summary>
		public string Language { get; set; }

        [LocalizedDisplayName("WarnBeforeExit")]
        public bool WarnBeforeExit { get; set; }

		[LocalizedDisplayName("Timing")]
        public dbtiming.TimingSettings Timing { get; set; }

		[LocalizedDisplayName("TimyUsb")]
        public dbusb.DaldemexTimyUsbSettings TimyUsb { get; set; }

		[LocalizedDisplayName("DaldemexDisplay")]
        public dbDisplay.GazDLineSettings DaldemexDisplay { get; set; }

		[LocalizedDisplayName("DaldemexOldDisplay")]
        public dbcommunication.CommunicationSettings DaldemexOldDisplay { get; set; }

		[LocalizedDisplayName("ActDisplay")]
        public dbcommunication.CommunicationSettings ActDisplay { get; set; }

		[LocalizedDisplayName("RideExchange")]
        public dbcommunication.CommunicationSettings RideExchange { get; set; }

		[LocalizedDisplayName("TvExchange")]
        public dbcommunication.CommunicationSettings TvExchange { get; set; }

		[LocalizedDisplayName("Screens")]
        public Screens.Exchange.ScreensClientSettings Screens { get; set; }

		[LocalizedDisplayName("LastLoadedCompetition")]
        public string LastLoadedCompetition { get; set; }

		[LocalizedDisplayName("ChannelCountdownStart")]
        public string ChannelCountdownStart { get; set; }

		[LocalizedDisplayName("ChannelPause")]
		public string ChannelPause { get; set; }

		[LocalizedDisplayName("ChannelResume")]
		public string ChannelResume { get; set; }

		[LocalizedDisplayName("ChannelStart")]
        public string ChannelStart { get; set; }

		[LocalizedDisplayName("ChannelFinish")]
        public string ChannelFinish { get; set; }

		[LocalizedDisplayName("ChannelFinishSecondPhase")]
		public string ChannelFinishSecondPhase { get; set; }

		[LocalizedDisplayName("ChannelFinishAmericanJumpOff")]
		public string ChannelFinishAmericanJumpOff { get; set; }
		/// <summary>
		/// Shares its constructor default, "C0", with ChannelStart.
		/// </summary>
		[LocalizedDisplayName("ChannelStartAmericanJumpOff")]
		public string ChannelStartAmericanJumpOff { get; set; }

		[LocalizedDisplayName("PrintToTimingDevice")]
        public bool PrintToTimingDevice { get; set; }

		[LocalizedDisplayName("InfosystemExchange")]
        public dbcommunication.CommunicationSettings InfosystemExchange { get; set; }

		[LocalizedDisplayName("DisableStartOnValidImpulse")]
        public bool DisableStartOnValidImpulse { get; set; }

		[LocalizedDisplayName("DisableFinishOnValidImpulse")]
        public bool DisableFinishOnValidImpulse { get; set; }

		/// <summary>
		/// The constructor sets this to 99.
		/// </summary>
		[LocalizedDisplayName("DLineBrightness")]
        public int DLineBrightness { get; set; }

		[LocalizedDisplayName("Database")]
        public dbe.DatabaseSettings Database { get; set; }

		[LocalizedCategory(soundWarningCategory)]
		[LocalizedDisplayName("CountdownStartedSoundFile")]
        public string CountdownStartedSoundFile { get; set; }

		[LocalizedCategory(soundWarningCategory)]
		[LocalizedDisplayName("StartedSoundFile")]
        public string StartedSoundFile { get; set; }
		
		[LocalizedCategory(soundWarningCategory)]
		[LocalizedDisplayName("PauseSoundFile")]
		public string PauseSoundFile { get; set; }
		
		[LocalizedCategory(soundWarningCategory)]
		[LocalizedDisplayName("ResumeSoundFile")]
		public string ResumeSoundFile { get; set; }

		[LocalizedCategory(soundWarningCategory)]
		[LocalizedDisplayName("FinishSoundFile")]
        public string FinishSoundFile { get; set; }

		/// <summary>
		/// Defaults to 5, set in the constructor body rather than by an initializer.
		/// </summary>
		[LocalizedCategory(soundWarningCategory)]
		[LocalizedDisplayName("CountdownWarningSeconds")]
        public int CountdownWarningSeconds { get; set; }

		[LocalizedCategory(soundWarningCategory)]
		[LocalizedDisplayName("CountdownWarningSoundFile")]
        public string CountdownWarningSoundFile { get; set; }

		[LocalizedCategory(soundWarningCategory)]
		[LocalizedDisplayName("TimeAllowedWarningSoundFile")]
        public string TimeAllowedWarningSoundFile { get; set; }

		[LocalizedCategory(soundWarningCategory)]
		[LocalizedDisplayName("IdealTimeWarningSoundFile")]
        public string IdealTimeWarningSoundFile { get; set; }

		[LocalizedCategory(soundWarningCategory)]
		[LocalizedDisplayName("TimeLimitWarningSoundFile")]
        public string TimeLimitWarningSoundFile { get; set; }

        /// <summary>
        /// The three warning lead times below each default to 3 through initializers, which run
        /// before the constructor body.
        /// </summary>
        [LocalizedCategory(soundWarningCategory)]
        [LocalizedDisplayName("TimeAllowedWarningSeconds")]
        public int TimeAllowedWarningSeconds { get; set; } = 3;

        [LocalizedCategory(soundWarningCategory)]
        [LocalizedDisplayName("IdealTimeWarningSeconds")]
        public int IdealTimeWarningSeconds { get; set; } = 3;

        [LocalizedCategory(soundWarningCategory)]
        [LocalizedDisplayName("TimeLimitWarningSeconds")]
        public int TimeLimitWarningSeconds { get; set; } = 3;

        /// <summary>
        /// Defaults to 5, set in the constructor.
        /// </summary>
        [LocalizedDisplayName("ActListChangeIntervalSeconds")]
        public decimal ActListChangeIntervalSeconds { get; set; }

        [LocalizedDisplayName("DLineRunningTenths")]
        public bool DLineRunningTenths { get; set; }

        [LocalizedDisplayName("IgnoreTimingActivationAfterStartDuration")]
        public evdaro.Competition.Time IgnoreTimingActivationAfterStartDuration { get; set; }

        /// <summary>
        /// Each videowall layout default is a relative path built with Path.Combine, so the
        /// separator follows the running platform, for example "ShowJumping" joined with
        /// "SlideshowWindow.xaml".
        /// </summary>
        [LocalizedCategory(videowallCategory)]
        public string VideowallSlideshowLayout { get; set; } = Path.Combine("ShowJumping", "SlideshowWindow.xaml");

        [LocalizedCategory(videowallCategory)]
        public string VideowallClockLayout { get; set; } = Path.Combine("ShowJumping", "ClockWindow.xaml");

        [LocalizedCategory(videowallCategory)]
        public string VideowallFreetextLayout { get; set; } = Path.Combine("ShowJumping", "FreetextWindow.xaml");

        [LocalizedCategory(videowallCategory)]
        public string VideowallListLayout { get; set; } = Path.Combine("ShowJumping", "ListWindow.xaml");

        [LocalizedCategory(videowallCategory)]
        public string VideowallPodiumLayout { get; set; } = Path.Combine("ShowJumping", "PodiumWindow.xaml");

        [LocalizedCategory(videowallCategory)]
        public string VideowallTeamLayout { get; set; } = Path.Combine("ShowJumping", "TeamWindow.xaml");

        [LocalizedCategory(videowallCategory)]
        public string VideowallTimingLayout { get; set; } = Path.Combine("ShowJumping", "TimingWindow.xaml");

        /// <summary>
        /// Initialized inline, so a freshly constructed object never has a null WindowPosition.
        /// </summary>
        [Browsable(false)]
        public evdaro.Settings.WindowPositionSettings WindowPosition { get; set; } = new evdaro.Settings.WindowPositionSettings();

        public bool SendDLineDataToTiming { get; set; }

        public bool SendDLineDataToTimyUsb { get; set; }

        /// <summary>
        /// Not set anywhere here, so it starts at the enum's default (zero) value.
        /// </summary>
        public DisplayModes DisplayMode { get; set; }

        public double SyncIntervalMinutes { get; set; } = 1; //default: every minute

        public decimal SyncDifferenceMaximumSecondsDiff { get; set; }

        public bool SendFaultsToDLineWithRankAndBib { get; set; }

        public bool RequireCountdownBeforeStart { get; set; }

        public dbcommunication.CommunicationSettings ExternalExchange { get; set; }

        /// <summary>
        /// Defaults to 5.
        /// </summary>
        public int PauseTimeBeforeSecondPhaseSeconds { get; set; } = 5;

        /// <summary>
        /// Starts as an empty string rather than null and is hidden from property grids.
        /// </summary>
        [Browsable(false)]
        public string InfosystemMessage { get; set; } = "" ;

        /// <summary>
        /// The converter supplies localized display names for the enum values wherever a
        /// TypeConverter is consulted.
        /// </summary>
        [TypeConverter(typeof(dbcommunicationwpf.LocalizableEnumDisplayNameTypeConverter))]
        public SportsTypes SportsType { get; set; }

        public Settings()
        {
            // The factory's third argument is true, but Enabled is then forced to false, so ride
            // exchange starts switched off.
            RideExchange = dbcommunication.CommunicationSettings.CreateTcpClient("", 6687, true);
            RideExchange.Enabled = false;

            // The object initializer picks the SportTiming device, and the next line then sets the
            // baud rate on that device's serial settings to 9600.
            Timing = new dbtiming.TimingSettings {Device = dbtiming.Devices.SportTiming};
            Timing.SerialSettings.Baudrate = 9600;

            TimyUsb = new dbusb.DaldemexTimyUsbSettings();
            DaldemexDisplay = new dbDisplay.GazDLineSettings();

            // Serial link at 2400 baud; Enabled is left as the factory sets it.
            DaldemexOldDisplay = dbcommunication.CommunicationSettings.CreateSerial("COMx", 2400, false);

            ActDisplay = dbcommunication.CommunicationSettings.CreateTcpClient("", 4002, false);
            // Enabled must be set after creation because the factory call passes false as its
            // flag, not as the enabled state.
            ActDisplay.Enabled = false;
            // ISO-8859-15 is the Latin-9 single-byte character set, so text sent to this display
            // is encoded one byte per character.
            ActDisplay.Encoding = "ISO-8859-15";

            ExternalExchange = dbcommunication.CommunicationSettings.CreateUdpSender("255.255.255.255", 5543, true, false);
            ExternalExchange.Enabled = false;

            // Listens on TCP port 4007. Unlike RideExchange and ActDisplay, Enabled is not
            // overridden afterwards.
            TvExchange = dbcommunication.CommunicationSettings.CreateTcpServer(4007, true);

            Screens = new Screens.Exchange.ScreensClientSettings();

            // Default channels: pause and resume share "C3". All three finish variants use "C1",
            // and both start variants use "C0", so by default they follow the main start and
            // finish impulses.
            ChannelCountdownStart = "C2";
			ChannelPause = "C3";
			ChannelResume = "C3";
            ChannelStart = "C0";
            ChannelFinish = "C1";
			ChannelFinishSecondPhase = "C1";
			ChannelFinishAmericanJumpOff = "C1";
			ChannelStartAmericanJumpOff = "C0";
            PrintToTimingDevice = true;

            DisableStartOnValidImpulse = false;
            DisableFinishOnValidImpulse = false;

            // A TCP client to port 55987 on the local machine.
            InfosystemExchange = dbcommunication.CommunicationSettings.CreateTcpClient("localhost", 55987, true);

            DLineBrightness = 99;

            ActListChangeIntervalSeconds = 5;

            // Defaults the database to a local SQLite file.
            Database = new dbe.DatabaseSettings { ConnectionType = dbe.DatabaseContext.DatabaseConnectionTypes.SQLiteLocalFile };

            CountdownWarningSeconds = 5;
            // Builds the warning sound path under the Windows directory's Media folder, so the
            // default depends on the machine's Windows folder.
            CountdownWarningSoundFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "Media", "chord.wav");

            // A Time of 50000 at Seconds precision; its unit and meaning are defined by
            // evdaro.Competition.Time.
            IgnoreTimingActivationAfterStartDuration = new evdaro.Competition.Time(50000, evdaro.Competition.Precision.p1_1);
		}

        /// <summary>
        /// Copies ChannelFinish into a null ChannelFinishSecondPhase or
        /// ChannelFinishAmericanJumpOff, and ChannelStart into a null ChannelStartAmericanJumpOff,
        /// so those phases fall back to the main channels. Non-null values, including empty
        /// strings, are left alone. ChannelFinish and ChannelStart are not checked, so if either is
        /// null its dependents stay null. Repeated calls change nothing further once the values are
        /// non-null.
        /// </summary>
        internal void FixSerializationProblems()
		{
			if (ChannelFinishSecondPhase == null) {
				ChannelFinishSecondPhase = ChannelFinish;
			}
			if (ChannelFinishAmericanJumpOff == null) {
				ChannelFinishAmericanJumpOff = ChannelFinish;
			}
			if (ChannelStartAmericanJumpOff == null) {
				// The American jump-off start falls back to the start channel, not a finish
				// channel. With the defaults, a null value here becomes "C0".
				ChannelStartAmericanJumpOff = ChannelStart;
			}
		}
    }
}
