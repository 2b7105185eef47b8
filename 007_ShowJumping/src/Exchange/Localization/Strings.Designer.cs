namespace ShowJumping.Exchange.Localization {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Strings {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Strings() {
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ShowJumping.Exchange.Localization.Strings", typeof(Strings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string About {
            get {
                return ResourceManager.GetString("About", resourceCulture);
            }
        }

        public static string Accumulator_Competiton {
            get {
                return ResourceManager.GetString("Accumulator Competiton", resourceCulture);
            }
        }
        
        public static string AccumulatorObstacles {
            get {
                return ResourceManager.GetString("AccumulatorObstacles", resourceCulture);
            }
        }
        
        public static string ActDisplay {
            get {
                return ResourceManager.GetString("ActDisplay", resourceCulture);
            }
        }
        
        public static string ActListChangeIntervalSeconds {
            get {
                return ResourceManager.GetString("ActListChangeIntervalSeconds", resourceCulture);
            }
        }
        
        public static string Add {
            get {
                return ResourceManager.GetString("Add", resourceCulture);
            }
        }
        
        public static string AddClass {
            get {
                return ResourceManager.GetString("AddClass", resourceCulture);
            }
        }
        
        public static string AddCompetitor {
            get {
                return ResourceManager.GetString("AddCompetitor", resourceCulture);
            }
        }
        
        public static string AddDummyEntries {
            get {
                return ResourceManager.GetString("AddDummyEntries", resourceCulture);
            }
        }
        
        public static string AddRound {
            get {
                return ResourceManager.GetString("AddRound", resourceCulture);
            }
        }
        
        public static string AdvancementCount {
            get {
                return ResourceManager.GetString("AdvancementCount", resourceCulture);
            }
        }
        
        public static string AdvancementFromPreviousRound {
            get {
                return ResourceManager.GetString("AdvancementFromPreviousRound", resourceCulture);
            }
        }
        
        public static string AdvancementLuckyLosersCount {
            get {
                return ResourceManager.GetString("AdvancementLuckyLosersCount", resourceCulture);
            }
        }
        
        public static string AgainstTheClock {
            get {
                return ResourceManager.GetString("AgainstTheClock", resourceCulture);
            }
        }
        
        public static string AgeGroup1 {
            get {
                return ResourceManager.GetString("AgeGroup1", resourceCulture);
            }
        }
        
        public static string AgeGroup2 {
            get {
                return ResourceManager.GetString("AgeGroup2", resourceCulture);
            }
        }
        
        public static string AggregatePenalties {
            get {
                return ResourceManager.GetString("AggregatePenalties", resourceCulture);
            }
        }
        
        public static string AggregatePenalties_AggregateRuntime {
            get {
                return ResourceManager.GetString("AggregatePenalties_AggregateRuntime", resourceCulture);
            }
        }
        
        public static string AggregatePenalties_FirstRoundRuntime {
            get {
                return ResourceManager.GetString("AggregatePenalties_FirstRoundRuntime", resourceCulture);
            }
        }
        
        public static string AggregatePenalties_SecondPhaseRuntime {
            get {
                return ResourceManager.GetString("AggregatePenalties_SecondPhaseRuntime", resourceCulture);
            }
        }
        
        public static string AggregatePenalties_SecondRoundRuntime {
            get {
                return ResourceManager.GetString("AggregatePenalties_SecondRoundRuntime", resourceCulture);
            }
        }
        
        public static string AggregatePenaltiesFromPreviousRound {
            get {
                return ResourceManager.GetString("AggregatePenaltiesFromPreviousRound", resourceCulture);
            }
        }
        
        public static string AggregateTotaltimes {
            get {
                return ResourceManager.GetString("AggregateTotaltimes", resourceCulture);
            }
        }
        
        public static string Agility {
            get {
                return ResourceManager.GetString("Agility", resourceCulture);
            }
        }
        
        public static string ConnectedEvent {
            get {
                return ResourceManager.GetString("ConnectedEvent", resourceCulture);
            }
        }
        public static string DaldemexDisplay {
            get {
                return ResourceManager.GetString("DaldemexDisplay", resourceCulture);
            }
        }
        
        public static string DaldemexDisplayNew {
            get {
                return ResourceManager.GetString("DaldemexDisplayNew", resourceCulture);
            }
        }
        
        public static string DaldemexDisplayOld {
            get {
                return ResourceManager.GetString("DaldemexDisplayOld", resourceCulture);
            }
        }
        
        public static string DaldemexOldDisplay {
            get {
                return ResourceManager.GetString("DaldemexOldDisplay", resourceCulture);
            }
        }
        
        public static string DaldemexStatusAnswerForDline {
            get {
                return ResourceManager.GetString("DaldemexStatusAnswerForDline", resourceCulture);
            }
        }
        public static string DaldemexTitle {
            get {
                return ResourceManager.GetString("DaldemexTitle", resourceCulture);
            }
        }
        
        public static string All {
            get {
                return ResourceManager.GetString("All", resourceCulture);
            }
        }
        
        public static string AllowedTime {
            get {
                return ResourceManager.GetString("AllowedTime", resourceCulture);
            }
        }
        
        public static string AllValidFinishers {
            get {
                return ResourceManager.GetString("AllValidFinishers", resourceCulture);
            }
        }
        
        public static string AnswerForEnablingDlineForwarding {
            get {
                return ResourceManager.GetString("AnswerForEnablingDlineForwarding", resourceCulture);
            }
        }
        
        public static string AnswerForEnablingDlineForwardingOnUsb {
            get {
                return ResourceManager.GetString("AnswerForEnablingDlineForwardingOnUsb", resourceCulture);
            }
        }
        
        public static string ApplyPenaltiesForDifferenceToIdealtime {
            get {
                return ResourceManager.GetString("ApplyPenaltiesForDifferenceToIdealtime", resourceCulture);
            }
        }
        
        public static string Arena {
            get {
                return ResourceManager.GetString("Arena", resourceCulture);
            }
        }
        
        public static string AssignBibToStartPosition {
            get {
                return ResourceManager.GetString("AssignBibToStartPosition", resourceCulture);
            }
        }
        
        public static string Attention {
            get {
                return ResourceManager.GetString("Attention", resourceCulture);
            }
        }
        
        public static string AutoEliminateOnTimeLimitViolation {
            get {
                return ResourceManager.GetString("AutoEliminateOnTimeLimitViolation", resourceCulture);
            }
        }
        
        public static string AutomaticallyGoToAmericanJumpOff {
            get {
                return ResourceManager.GetString("AutomaticallyGoToAmericanJumpOff", resourceCulture);
            }
        }
        
        public static string AutomaticallyGoToSecondPhase {
            get {
                return ResourceManager.GetString("AutomaticallyGoToSecondPhase", resourceCulture);
            }
        }
        
        public static string AutomaticTimeAllowedBasedOnBestTime {
            get {
                return ResourceManager.GetString("AutomaticTimeAllowedBasedOnBestTime", resourceCulture);
            }
        }
        
        public static string AutomaticTimeAllowedPercentage {
            get {
                return ResourceManager.GetString("AutomaticTimeAllowedPercentage", resourceCulture);
            }
        }
        
        public static string AutomaticTimeAllowedPrecision {
            get {
                return ResourceManager.GetString("AutomaticTimeAllowedPrecision", resourceCulture);
            }
        }
        
        public static string AutomaticTimeAllowedRounding {
            get {
                return ResourceManager.GetString("AutomaticTimeAllowedRounding", resourceCulture);
            }
        }
        
        public static string BeforeCountdown {
            get {
                return ResourceManager.GetString("BeforeCountdown", resourceCulture);
            }
        }
        
        public static string Begin {
            get {
                return ResourceManager.GetString("Begin", resourceCulture);
            }
        }
        
        public static string Bib {
            get {
                return ResourceManager.GetString("Bib", resourceCulture);
            }
        }
        
        public static string Blank {
            get {
                return ResourceManager.GetString("Blank", resourceCulture);
            }
        }
        
        public static string Brightness {
            get {
                return ResourceManager.GetString("Brightness", resourceCulture);
            }
        }
        
        public static string ByNumberOfStartPositions {
            get {
                return ResourceManager.GetString("ByNumberOfStartPositions", resourceCulture);
            }
        }
        
        public static string Category {
            get {
                return ResourceManager.GetString("Category", resourceCulture);
            }
        }
        
        public static string ChannelCountdownStart {
            get {
                return ResourceManager.GetString("ChannelCountdownStart", resourceCulture);
            }
        }
        
        public static string ChannelFinish {
            get {
                return ResourceManager.GetString("ChannelFinish", resourceCulture);
            }
        }
        
        public static string ChannelFinishAmericanJumpOff {
            get {
                return ResourceManager.GetString("ChannelFinishAmericanJumpOff", resourceCulture);
            }
        }
        
        public static string ChannelFinishSecondPhase {
            get {
                return ResourceManager.GetString("ChannelFinishSecondPhase", resourceCulture);
            }
        }
        
        public static string ChannelPause {
            get {
                return ResourceManager.GetString("ChannelPause", resourceCulture);
            }
        }
        
        public static string ChannelResule {
            get {
                return ResourceManager.GetString("ChannelResule", resourceCulture);
            }
        }
        
        public static string ChannelResume {
            get {
                return ResourceManager.GetString("ChannelResume", resourceCulture);
            }
        }
        
        public static string Channels {
            get {
                return ResourceManager.GetString("Channels", resourceCulture);
            }
        }
        
        public static string ChannelStart {
            get {
                return ResourceManager.GetString("ChannelStart", resourceCulture);
            }
        }
        
        public static string ChannelStartAmericanJumpOff {
            get {
                return ResourceManager.GetString("ChannelStartAmericanJumpOff", resourceCulture);
            }
        }
        
        public static string CheckForUpdates {
            get {
                return ResourceManager.GetString("CheckForUpdates", resourceCulture);
            }
        }
        
        public static string Class {
            get {
                return ResourceManager.GetString("Class", resourceCulture);
            }
        }
        
        public static string Classes {
            get {
                return ResourceManager.GetString("Classes", resourceCulture);
            }
        }
        
        public static string Classified {
            get {
                return ResourceManager.GetString("Classified", resourceCulture);
            }
        }
        
        public static string ClassResultlist {
            get {
                return ResourceManager.GetString("ClassResultlist", resourceCulture);
            }
        }
        
        public static string ClassType {
            get {
                return ResourceManager.GetString("ClassType", resourceCulture);
            }
        }
        
        public static string ClearAll {
            get {
                return ResourceManager.GetString("ClearAll", resourceCulture);
            }
        }
        
        public static string ClearAllTiming {
            get {
                return ResourceManager.GetString("ClearAllTiming", resourceCulture);
            }
        }
        
        public static string ClearHistory {
            get {
                return ResourceManager.GetString("ClearHistory", resourceCulture);
            }
        }
        
        public static string ClearLog {
            get {
                return ResourceManager.GetString("ClearLog", resourceCulture);
            }
        }
        
        public static string ClickHereToSyncToNextImpulse {
            get {
                return ResourceManager.GetString("ClickHereToSyncToNextImpulse", resourceCulture);
            }
        }
        
        public static string Clock {
            get {
                return ResourceManager.GetString("Clock", resourceCulture);
            }
        }
        
        public static string Club {
            get {
                return ResourceManager.GetString("Club", resourceCulture);
            }
        }
        
        public static string Code {
            get {
                return ResourceManager.GetString("Code", resourceCulture);
            }
        }
        
        public static string Competition_in_Two_Phases {
            get {
                return ResourceManager.GetString("Competition in Two Phases", resourceCulture);
            }
        }
        
        public static string Competition_in_Two_Rounds {
            get {
                return ResourceManager.GetString("Competition in Two Rounds", resourceCulture);
            }
        }
        
        public static string CompetitionInGroups {
            get {
                return ResourceManager.GetString("CompetitionInGroups", resourceCulture);
            }
        }
        
        public static string CompetitionNrShort {
            get {
                return ResourceManager.GetString("CompetitionNrShort", resourceCulture);
            }
        }
        
        public static string CompetitionNrString {
            get {
                return ResourceManager.GetString("CompetitionNrString", resourceCulture);
            }
        }
        
        public static string CompetitionRule {
            get {
                return ResourceManager.GetString("CompetitionRule", resourceCulture);
            }
        }
        
        public static string CompetitionSettings {
            get {
                return ResourceManager.GetString("CompetitionSettings", resourceCulture);
            }
        }
        
        public static string Concours {
            get {
                return ResourceManager.GetString("Concours", resourceCulture);
            }
        }
        
        public static string Coompetition_in_Groups_with_Winning_Round {
            get {
                return ResourceManager.GetString("Coompetition in Groups with Winning Round", resourceCulture);
            }
        }
        
        public static string CopyVerbandToNation {
            get {
                return ResourceManager.GetString("CopyVerbandToNation", resourceCulture);
            }
        }
        
        public static string Countdown {
            get {
                return ResourceManager.GetString("Countdown", resourceCulture);
            }
        }
        
        public static string CountdownEndStart {
            get {
                return ResourceManager.GetString("CountdownEndStart", resourceCulture);
            }
        }
        
        public static string CountdownPaused {
            get {
                return ResourceManager.GetString("CountdownPaused", resourceCulture);
            }
        }
        
        public static string CountdownPauseReceived {
            get {
                return ResourceManager.GetString("CountdownPauseReceived", resourceCulture);
            }
        }
        
        public static string CountdownPauseResume {
            get {
                return ResourceManager.GetString("CountdownPauseResume", resourceCulture);
            }
        }
        
        public static string CountdownResumeReceived {
            get {
                return ResourceManager.GetString("CountdownResumeReceived", resourceCulture);
            }
        }
        
        public static string CountdownStart {
            get {
                return ResourceManager.GetString("CountdownStart", resourceCulture);
            }
        }
        
        public static string CountdownStartCleared {
            get {
                return ResourceManager.GetString("CountdownStartCleared", resourceCulture);
            }
        }
        
        public static string CountdownStarted {
            get {
                return ResourceManager.GetString("CountdownStarted", resourceCulture);
            }
        }
        
        public static string CountdownStartedSoundFile {
            get {
                return ResourceManager.GetString("CountdownStartedSoundFile", resourceCulture);
            }
        }
        
        public static string CountdownStartReceived {
            get {
                return ResourceManager.GetString("CountdownStartReceived", resourceCulture);
            }
        }
        
        public static string CountdownWarningSeconds {
            get {
                return ResourceManager.GetString("CountdownWarningSeconds", resourceCulture);
            }
        }
        
        public static string CountdownWarningSoundFile {
            get {
                return ResourceManager.GetString("CountdownWarningSoundFile", resourceCulture);
            }
        }
        
        public static string CountJumpOffs {
            get {
                return ResourceManager.GetString("CountJumpOffs", resourceCulture);
            }
        }
        
        public static string CountMembersJumpOff {
            get {
                return ResourceManager.GetString("CountMembersJumpOff", resourceCulture);
            }
        }
        
        public static string CountMembersRound {
            get {
                return ResourceManager.GetString("CountMembersRound", resourceCulture);
            }
        }
        
        public static string CountObstacles {
            get {
                return ResourceManager.GetString("CountObstacles", resourceCulture);
            }
        }
        
        public static string CountRounds {
            get {
                return ResourceManager.GetString("CountRounds", resourceCulture);
            }
        }
        
        public static string CreateMedalJumpOffQuestion {
            get {
                return ResourceManager.GetString("CreateMedalJumpOffQuestion", resourceCulture);
            }
        }
        
        public static string CreateMedalJumpOffs {
            get {
                return ResourceManager.GetString("CreateMedalJumpOffs", resourceCulture);
            }
        }
        
        public static string CreateSeperateDepartements {
            get {
                return ResourceManager.GetString("CreateSeperateDepartements", resourceCulture);
            }
        }
        
        public static string CreateStartlist {
            get {
                return ResourceManager.GetString("CreateStartlist", resourceCulture);
            }
        }
        
        public static string CreateStartlistQuestion {
            get {
                return ResourceManager.GetString("CreateStartlistQuestion", resourceCulture);
            }
        }
        
        public static string CurrentClass {
            get {
                return ResourceManager.GetString("CurrentClass", resourceCulture);
            }
        }
        
        public static string CurrentCompetitor {
            get {
                return ResourceManager.GetString("CurrentCompetitor", resourceCulture);
            }
        }
        
        public static string CurrentRound {
            get {
                return ResourceManager.GetString("CurrentRound", resourceCulture);
            }
        }
        
        public static string Custom {
            get {
                return ResourceManager.GetString("Custom", resourceCulture);
            }
        }
        
        public static string CustomRuleTemplates {
            get {
                return ResourceManager.GetString("CustomRuleTemplates", resourceCulture);
            }
        }
        
        public static string DaldemexUSBChanged {
            get {
                return ResourceManager.GetString("DaldemexUSBChanged", resourceCulture);
            }
        }
        public static string Database {
            get {
                return ResourceManager.GetString("Database", resourceCulture);
            }
        }
        
        public static string Date {
            get {
                return ResourceManager.GetString("Date", resourceCulture);
            }
        }
        
        public static string DefaultArenaId {
            get {
                return ResourceManager.GetString("DefaultArenaId", resourceCulture);
            }
        }
        
        public static string DefaultFaults {
            get {
                return ResourceManager.GetString("DefaultFaults", resourceCulture);
            }
        }
        
        public static string DefaultJokerPoints {
            get {
                return ResourceManager.GetString("DefaultJokerPoints", resourceCulture);
            }
        }
        
        public static string DefaultTimeCorrection {
            get {
                return ResourceManager.GetString("DefaultTimeCorrection", resourceCulture);
            }
        }
        
        public static string Delete {
            get {
                return ResourceManager.GetString("Delete", resourceCulture);
            }
        }
        
        public static string DemoModeScrambled {
            get {
                return ResourceManager.GetString("DemoModeScrambled", resourceCulture);
            }
        }
        
        public static string DemoModeUnavailable {
            get {
                return ResourceManager.GetString("DemoModeUnavailable", resourceCulture);
            }
        }
        
        public static string DepartementNrShort {
            get {
                return ResourceManager.GetString("DepartementNrShort", resourceCulture);
            }
        }
        
        public static string DepartementNrString {
            get {
                return ResourceManager.GetString("DepartementNrString", resourceCulture);
            }
        }
        
        public static string Descendant {
            get {
                return ResourceManager.GetString("Descendant", resourceCulture);
            }
        }
        
        public static string Description {
            get {
                return ResourceManager.GetString("Description", resourceCulture);
            }
        }
        
        public static string DifferenceToIdealtime {
            get {
                return ResourceManager.GetString("DifferenceToIdealtime", resourceCulture);
            }
        }
        
        public static string DisableFinishAfterImpulse {
            get {
                return ResourceManager.GetString("DisableFinishAfterImpulse", resourceCulture);
            }
        }
        
        public static string DisableFinishOnValidImpulse {
            get {
                return ResourceManager.GetString("DisableFinishOnValidImpulse", resourceCulture);
            }
        }
        
        public static string DisableStartAfterImpulse {
            get {
                return ResourceManager.GetString("DisableStartAfterImpulse", resourceCulture);
            }
        }
        
        public static string DisableStartOnValidImpulse {
            get {
                return ResourceManager.GetString("DisableStartOnValidImpulse", resourceCulture);
            }
        }
        
        public static string DisconnectedEvent {
            get {
                return ResourceManager.GetString("DisconnectedEvent", resourceCulture);
            }
        }
        public static string Display {
            get {
                return ResourceManager.GetString("Display", resourceCulture);
            }
        }
        
        public static string DisplayShowMinutesAndSeconds {
            get {
                return ResourceManager.GetString("DisplayShowMinutesAndSeconds", resourceCulture);
            }
        }
        
        public static string Disqualified {
            get {
                return ResourceManager.GetString("Disqualified", resourceCulture);
            }
        }
        
        public static string DLineBrightness {
            get {
                return ResourceManager.GetString("DLineBrightness", resourceCulture);
            }
        }
        
        public static string DLineRunningTenths {
            get {
                return ResourceManager.GetString("DLineRunningTenths", resourceCulture);
            }
        }
        
        public static string Dog {
            get {
                return ResourceManager.GetString("Dog", resourceCulture);
            }
        }
        
        public static string DogGuide {
            get {
                return ResourceManager.GetString("DogGuide", resourceCulture);
            }
        }
        
        public static string Dogs {
            get {
                return ResourceManager.GetString("Dogs", resourceCulture);
            }
        }
        
        public static string DongleAttached {
            get {
                return ResourceManager.GetString("DongleAttached", resourceCulture);
            }
        }
        
        public static string DongleDetached {
            get {
                return ResourceManager.GetString("DongleDetached", resourceCulture);
            }
        }
        
        public static string DownloadingLicenses {
            get {
                return ResourceManager.GetString("DownloadingLicenses", resourceCulture);
            }
        }
        
        public static string DownloadNewestLicenses {
            get {
                return ResourceManager.GetString("DownloadNewestLicenses", resourceCulture);
            }
        }
        
        public static string DuatronStatusAnswerForDline {
            get {
                return ResourceManager.GetString("DuatronStatusAnswerForDline", resourceCulture);
            }
        }
        public static string Edit {
            get {
                return ResourceManager.GetString("Edit", resourceCulture);
            }
        }
        
        public static string Eliminated {
            get {
                return ResourceManager.GetString("Eliminated", resourceCulture);
            }
        }
        
        public static string End {
            get {
                return ResourceManager.GetString("End", resourceCulture);
            }
        }
        
        public static string EnterANumberFor {
            get {
                return ResourceManager.GetString("EnterANumberFor", resourceCulture);
            }
        }
        
        public static string EnterATimeFor {
            get {
                return ResourceManager.GetString("EnterATimeFor", resourceCulture);
            }
        }
        
        public static string ErrorDownloadingLicenses {
            get {
                return ResourceManager.GetString("ErrorDownloadingLicenses", resourceCulture);
            }
        }
        
        public static string EventSettings {
            get {
                return ResourceManager.GetString("EventSettings", resourceCulture);
            }
        }
        
        public static string Excel {
            get {
                return ResourceManager.GetString("Excel", resourceCulture);
            }
        }
        
        public static string ExcelExportFilter {
            get {
                return ResourceManager.GetString("ExcelExportFilter", resourceCulture);
            }
        }
        
        public static string ExportOES {
            get {
                return ResourceManager.GetString("ExportOES", resourceCulture);
            }
        }
        
        public static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }
        
        public static string InvalidFile {
            get {
                return ResourceManager.GetString("InvalidFile", resourceCulture);
            }
        }
        
        public static string Exchange {
            get {
                return ResourceManager.GetString("Exchange", resourceCulture);
            }
        }
        
        public static string Export {
            get {
                return ResourceManager.GetString("Export", resourceCulture);
            }
        }
        
        public static string ExportFinished {
            get {
                return ResourceManager.GetString("ExportFinished", resourceCulture);
            }
        }
        
        public static string FalseImpulseTiming {
            get {
                return ResourceManager.GetString("FalseImpulseTiming", resourceCulture);
            }
        }
        
        public static string Fault_and_Out_Competition {
            get {
                return ResourceManager.GetString("Fault-and-Out Competition", resourceCulture);
            }
        }
        
        public static string Faults {
            get {
                return ResourceManager.GetString("Faults", resourceCulture);
            }
        }
        
        public static string FaultsPoints {
            get {
                return ResourceManager.GetString("FaultsPoints", resourceCulture);
            }
        }
        
        public static string FaultsStyle {
            get {
                return ResourceManager.GetString("FaultsStyle", resourceCulture);
            }
        }
        
        public static string FaultsTableA {
            get {
                return ResourceManager.GetString("FaultsTableA", resourceCulture);
            }
        }
        
        public static string FaultsTableC {
            get {
                return ResourceManager.GetString("FaultsTableC", resourceCulture);
            }
        }
        
        public static string Fei {
            get {
                return ResourceManager.GetString("Fei", resourceCulture);
            }
        }
        
        public static string File {
            get {
                return ResourceManager.GetString("File", resourceCulture);
            }
        }
        
        public static string Finish {
            get {
                return ResourceManager.GetString("Finish", resourceCulture);
            }
        }
        
        public static string FinishAmericanJumpOff {
            get {
                return ResourceManager.GetString("FinishAmericanJumpOff", resourceCulture);
            }
        }
        
        public static string FinishCleared {
            get {
                return ResourceManager.GetString("FinishCleared", resourceCulture);
            }
        }
        
        public static string Finished {
            get {
                return ResourceManager.GetString("Finished", resourceCulture);
            }
        }
        
        public static string FinishedButDisabled {
            get {
                return ResourceManager.GetString("FinishedButDisabled", resourceCulture);
            }
        }
        
        public static string FinishReceived {
            get {
                return ResourceManager.GetString("FinishReceived", resourceCulture);
            }
        }
        
        public static string FinishSecondPhase {
            get {
                return ResourceManager.GetString("FinishSecondPhase", resourceCulture);
            }
        }
        
        public static string FinishSoundFile {
            get {
                return ResourceManager.GetString("FinishSoundFile", resourceCulture);
            }
        }
        
        public static string FirstDrop {
            get {
                return ResourceManager.GetString("FirstDrop", resourceCulture);
            }
        }
        
        public static string FirstDropOrRefuse {
            get {
                return ResourceManager.GetString("FirstDropOrRefuse", resourceCulture);
            }
        }
        
        public static string FirstDropPenalties {
            get {
                return ResourceManager.GetString("FirstDropPenalties", resourceCulture);
            }
        }
        
        public static string Firstname {
            get {
                return ResourceManager.GetString("Firstname", resourceCulture);
            }
        }
        
        public static string FirstPhase {
            get {
                return ResourceManager.GetString("FirstPhase", resourceCulture);
            }
        }
        
        public static string FirstRound {
            get {
                return ResourceManager.GetString("FirstRound", resourceCulture);
            }
        }
        
        public static string FollowingDonglesAttached {
            get {
                return ResourceManager.GetString("FollowingDonglesAttached", resourceCulture);
            }
        }
        
        public static string Format {
            get {
                return ResourceManager.GetString("Format", resourceCulture);
            }
        }
        
        public static string Freetext {
            get {
                return ResourceManager.GetString("Freetext", resourceCulture);
            }
        }
        
        public static string General {
            get {
                return ResourceManager.GetString("General", resourceCulture);
            }
        }
        
        public static string GotoNextCompetitor {
            get {
                return ResourceManager.GetString("GotoNextCompetitor", resourceCulture);
            }
        }
        
        public static string GotoNextCompetitorInBaseRound {
            get {
                return ResourceManager.GetString("GotoNextCompetitorInBaseRound", resourceCulture);
            }
        }
        
        public static string GotoPreviousCompetitor {
            get {
                return ResourceManager.GetString("GotoPreviousCompetitor", resourceCulture);
            }
        }
        
        public static string Group {
            get {
                return ResourceManager.GetString("Group", resourceCulture);
            }
        }
        
        public static string GroupOrHeat {
            get {
                return ResourceManager.GetString("GroupOrHeat", resourceCulture);
            }
        }
        
        public static string HeadNr {
            get {
                return ResourceManager.GetString("HeadNr", resourceCulture);
            }
        }
        
        public static string HideRank {
            get {
                return ResourceManager.GetString("HideRank", resourceCulture);
            }
        }
        
        public static string HideRunningTime {
            get {
                return ResourceManager.GetString("HideRunningTime", resourceCulture);
            }
        }
        
        public static string HideRunningTimeWhileNotFinished {
            get {
                return ResourceManager.GetString("HideRunningTimeWhileNotFinished", resourceCulture);
            }
        }
        
        public static string Hit_and_Hurry_Competition {
            get {
                return ResourceManager.GetString("Hit-and-Hurry Competition", resourceCulture);
            }
        }
        
        public static string Horse {
            get {
                return ResourceManager.GetString("Horse", resourceCulture);
            }
        }
        
        public static string HorseDescendant {
            get {
                return ResourceManager.GetString("HorseDescendant", resourceCulture);
            }
        }
        
        public static string HorseHeadNr {
            get {
                return ResourceManager.GetString("HorseHeadNr", resourceCulture);
            }
        }
        
        public static string HorseName {
            get {
                return ResourceManager.GetString("HorseName", resourceCulture);
            }
        }
        
        public static string HorseOwner {
            get {
                return ResourceManager.GetString("HorseOwner", resourceCulture);
            }
        }
        
        public static string Horses {
            get {
                return ResourceManager.GetString("Horses", resourceCulture);
            }
        }
        
        public static string HorswOwner {
            get {
                return ResourceManager.GetString("HorswOwner", resourceCulture);
            }
        }
        
        public static string HowManyDepartements {
            get {
                return ResourceManager.GetString("HowManyDepartements", resourceCulture);
            }
        }
        
        public static string HowManyDummies {
            get {
                return ResourceManager.GetString("HowManyDummies", resourceCulture);
            }
        }
        
        public static string HowManyObstacles {
            get {
                return ResourceManager.GetString("HowManyObstacles", resourceCulture);
            }
        }
        
        public static string Id {
            get {
                return ResourceManager.GetString("Id", resourceCulture);
            }
        }
        
        public static string IdealTime {
            get {
                return ResourceManager.GetString("IdealTime", resourceCulture);
            }
        }
        
        public static string IdealTimeWarningSeconds {
            get {
                return ResourceManager.GetString("IdealTimeWarningSeconds", resourceCulture);
            }
        }
        
        public static string IdealTimeWarningSoundFile {
            get {
                return ResourceManager.GetString("IdealTimeWarningSoundFile", resourceCulture);
            }
        }
        
        public static string IgnoreTimingActivationAfterStartDuration {
            get {
                return ResourceManager.GetString("IgnoreTimingActivationAfterStartDuration", resourceCulture);
            }
        }
        
        public static string Import {
            get {
                return ResourceManager.GetString("Import", resourceCulture);
            }
        }
        
        public static string ImpulseHistory {
            get {
                return ResourceManager.GetString("ImpulseHistory", resourceCulture);
            }
        }
        
        public static string ImpulsesHistory {
            get {
                return ResourceManager.GetString("ImpulsesHistory", resourceCulture);
            }
        }
        
        public static string IncludingTimeViolation {
            get {
                return ResourceManager.GetString("IncludingTimeViolation", resourceCulture);
            }
        }
        
        public static string Infosystem {
            get {
                return ResourceManager.GetString("Infosystem", resourceCulture);
            }
        }
        
        public static string InfosystemExchange {
            get {
                return ResourceManager.GetString("InfosystemExchange", resourceCulture);
            }
        }
        
        public static string InSyncClockAdjustment010 {
            get {
                return ResourceManager.GetString("InSyncClockAdjustment010", resourceCulture);
            }
        }
        public static string InSyncNoClockAdjustment01 {
            get {
                return ResourceManager.GetString("InSyncNoClockAdjustment01", resourceCulture);
            }
        }
        public static string InverseResult {
            get {
                return ResourceManager.GetString("InverseResult", resourceCulture);
            }
        }
        
        public static string IsAmericanStyleJumpOff {
            get {
                return ResourceManager.GetString("IsAmericanStyleJumpOff", resourceCulture);
            }
        }
        
        public static string IsInternationalClass {
            get {
                return ResourceManager.GetString("IsInternationalClass", resourceCulture);
            }
        }
        
        public static string IsJumpOff {
            get {
                return ResourceManager.GetString("IsJumpOff", resourceCulture);
            }
        }
        
        public static string Joker {
            get {
                return ResourceManager.GetString("Joker", resourceCulture);
            }
        }
        
        public static string JudgeScore {
            get {
                return ResourceManager.GetString("JudgeScore", resourceCulture);
            }
        }
        
        public static string JudgeStyle {
            get {
                return ResourceManager.GetString("JudgeStyle", resourceCulture);
            }
        }
        
        public static string JumpOffOverride {
            get {
                return ResourceManager.GetString("JumpOffOverride", resourceCulture);
            }
        }
        
        public static string KeyboardBindings {
            get {
                return ResourceManager.GetString("KeyboardBindings", resourceCulture);
            }
        }
        
        public static string Knockout {
            get {
                return ResourceManager.GetString("Knockout", resourceCulture);
            }
        }
        
        public static string Knockout_Competition {
            get {
                return ResourceManager.GetString("Knockout Competition", resourceCulture);
            }
        }
        
        public static string LastLoadedCompetition {
            get {
                return ResourceManager.GetString("LastLoadedCompetition", resourceCulture);
            }
        }
        
        public static string Lastname {
            get {
                return ResourceManager.GetString("Lastname", resourceCulture);
            }
        }
        
        public static string License {
            get {
                return ResourceManager.GetString("License", resourceCulture);
            }
        }
        
        public static string LicensesDownloaded {
            get {
                return ResourceManager.GetString("LicensesDownloaded", resourceCulture);
            }
        }
        
        public static string Live {
            get {
                return ResourceManager.GetString("Live", resourceCulture);
            }
        }
        
        public static string Loading {
            get {
                return ResourceManager.GetString("Loading", resourceCulture);
            }
        }
        
        public static string LoadTournament {
            get {
                return ResourceManager.GetString("LoadTournament", resourceCulture);
            }
        }
        
        public static string Log {
            get {
                return ResourceManager.GetString("Log", resourceCulture);
            }
        }
        
        public static string MainMenu {
            get {
                return ResourceManager.GetString("MainMenu", resourceCulture);
            }
        }
        
        public static string ManualRuntime {
            get {
                return ResourceManager.GetString("ManualRuntime", resourceCulture);
            }
        }
        
        public static string ManualScore {
            get {
                return ResourceManager.GetString("ManualScore", resourceCulture);
            }
        }
        
        public static string ManualTimeLimit {
            get {
                return ResourceManager.GetString("ManualTimeLimit", resourceCulture);
            }
        }
        
        public static string Message {
            get {
                return ResourceManager.GetString("Message", resourceCulture);
            }
        }
        
        public static string MoreSettings {
            get {
                return ResourceManager.GetString("MoreSettings", resourceCulture);
            }
        }
        
        public static string MoveStartlistItem {
            get {
                return ResourceManager.GetString("MoveStartlistItem", resourceCulture);
            }
        }
        
        public static string MoveStartlistItemByPositions {
            get {
                return ResourceManager.GetString("MoveStartlistItemByPositions", resourceCulture);
            }
        }
        
        public static string MoveStartlistItemToPosition {
            get {
                return ResourceManager.GetString("MoveStartlistItemToPosition", resourceCulture);
            }
        }
        
        public static string MoveToNextRound {
            get {
                return ResourceManager.GetString("MoveToNextRound", resourceCulture);
            }
        }
        
        public static string Name {
            get {
                return ResourceManager.GetString("Name", resourceCulture);
            }
        }
        
        public static string NameFormats {
            get {
                return ResourceManager.GetString("NameFormats", resourceCulture);
            }
        }
        
        public static string Nation {
            get {
                return ResourceManager.GetString("Nation", resourceCulture);
            }
        }
        
        public static string Nations_Cup {
            get {
                return ResourceManager.GetString("Nations Cup", resourceCulture);
            }
        }
        
        public static string NewClass {
            get {
                return ResourceManager.GetString("NewClass", resourceCulture);
            }
        }
        
        public static string NewGenericRider {
            get {
                return ResourceManager.GetString("NewGenericRider", resourceCulture);
            }
        }
        
        public static string NewRound {
            get {
                return ResourceManager.GetString("NewRound", resourceCulture);
            }
        }
        
        public static string NewTournament {
            get {
                return ResourceManager.GetString("NewTournament", resourceCulture);
            }
        }
        
        public static string NoAnswerForEnablingDlineForwarding {
            get {
                return ResourceManager.GetString("NoAnswerForEnablingDlineForwarding", resourceCulture);
            }
        }
        
        public static string NoAnswerForEnablingDlineForwardingOnUsb {
            get {
                return ResourceManager.GetString("NoAnswerForEnablingDlineForwardingOnUsb", resourceCulture);
            }
        }
        
        public static string NoDongleAttached {
            get {
                return ResourceManager.GetString("NoDongleAttached", resourceCulture);
            }
        }
        
        public static string NoDongleAttachedAtAll {
            get {
                return ResourceManager.GetString("NoDongleAttachedAtAll", resourceCulture);
            }
        }
        
        public static string NoInfosystemLicensePresent {
            get {
                return ResourceManager.GetString("NoInfosystemLicensePresent", resourceCulture);
            }
        }
        
        public static string None {
            get {
                return ResourceManager.GetString("None", resourceCulture);
            }
        }
        
        public static string NotStarted {
            get {
                return ResourceManager.GetString("NotStarted", resourceCulture);
            }
        }
        
        public static string NoValidLicense {
            get {
                return ResourceManager.GetString("NoValidLicense", resourceCulture);
            }
        }
        
        public static string Obstacles {
            get {
                return ResourceManager.GetString("Obstacles", resourceCulture);
            }
        }
        
        public static string Oeps {
            get {
                return ResourceManager.GetString("Oeps", resourceCulture);
            }
        }
        
        public static string OutOfCompetition {
            get {
                return ResourceManager.GetString("OutOfCompetition", resourceCulture);
            }
        }
        
        public static string OutOfCompetitionShort {
            get {
                return ResourceManager.GetString("OutOfCompetitionShort", resourceCulture);
            }
        }
        
        public static string OverwriteSettingsFromRideWarning {
            get {
                return ResourceManager.GetString("OverwriteSettingsFromRideWarning", resourceCulture);
            }
        }
        
        public static string Owner {
            get {
                return ResourceManager.GetString("Owner", resourceCulture);
            }
        }
        
        public static string Paragraph {
            get {
                return ResourceManager.GetString("Paragraph", resourceCulture);
            }
        }
        
        public static string Pause {
            get {
                return ResourceManager.GetString("Pause", resourceCulture);
            }
        }
        
        public static string Paused {
            get {
                return ResourceManager.GetString("Paused", resourceCulture);
            }
        }
        
        public static string PauseReceived {
            get {
                return ResourceManager.GetString("PauseReceived", resourceCulture);
            }
        }
        
        public static string PauseResume {
            get {
                return ResourceManager.GetString("PauseResume", resourceCulture);
            }
        }
        
        public static string PauseSoundFile {
            get {
                return ResourceManager.GetString("PauseSoundFile", resourceCulture);
            }
        }
        
        public static string Podium {
            get {
                return ResourceManager.GetString("Podium", resourceCulture);
            }
        }
        
        public static string Points {
            get {
                return ResourceManager.GetString("Points", resourceCulture);
            }
        }
        
        public static string PointsFaults {
            get {
                return ResourceManager.GetString("PointsFaults", resourceCulture);
            }
        }
        
        public static string PointsPrecision {
            get {
                return ResourceManager.GetString("PointsPrecision", resourceCulture);
            }
        }
        
        public static string Position {
            get {
                return ResourceManager.GetString("Position", resourceCulture);
            }
        }
        
        public static string PreviousRoundCounts {
            get {
                return ResourceManager.GetString("PreviousRoundCounts", resourceCulture);
            }
        }
        
        public static string PrintToTimingDevice {
            get {
                return ResourceManager.GetString("PrintToTimingDevice", resourceCulture);
            }
        }
        
        public static string Question {
            get {
                return ResourceManager.GetString("Question", resourceCulture);
            }
        }
        
        public static string QuickObstacles {
            get {
                return ResourceManager.GetString("QuickObstacles", resourceCulture);
            }
        }
        
        public static string Randomize {
            get {
                return ResourceManager.GetString("Randomize", resourceCulture);
            }
        }
        
        public static string RandomizeStartPosition {
            get {
                return ResourceManager.GetString("RandomizeStartPosition", resourceCulture);
            }
        }
        
        public static string Rank {
            get {
                return ResourceManager.GetString("Rank", resourceCulture);
            }
        }
        
        public static string ReallyClose {
            get {
                return ResourceManager.GetString("ReallyClose", resourceCulture);
            }
        }
        
        public static string ReallyDeleteAllImpulses {
            get {
                return ResourceManager.GetString("ReallyDeleteAllImpulses", resourceCulture);
            }
        }
        
        public static string ReallyDeleteFalseImpulse {
            get {
                return ResourceManager.GetString("ReallyDeleteFalseImpulse", resourceCulture);
            }
        }
        
        public static string Relay_Competition {
            get {
                return ResourceManager.GetString("Relay Competition", resourceCulture);
            }
        }
        
        public static string ReleaseTotaltime {
            get {
                return ResourceManager.GetString("ReleaseTotaltime", resourceCulture);
            }
        }
        
        public static string RemotePathVideowallFlags {
            get {
                return ResourceManager.GetString("RemotePathVideowallFlags", resourceCulture);
            }
        }
        
        public static string RemotePathVideowallSlideshow {
            get {
                return ResourceManager.GetString("RemotePathVideowallSlideshow", resourceCulture);
            }
        }
        
        public static string ResetWindowLayout {
            get {
                return ResourceManager.GetString("ResetWindowLayout", resourceCulture);
            }
        }
        
        public static string Result {
            get {
                return ResourceManager.GetString("Result", resourceCulture);
            }
        }
        
        public static string Resultlist {
            get {
                return ResourceManager.GetString("Resultlist", resourceCulture);
            }
        }
        
        public static string ResultlistReport {
            get {
                return ResourceManager.GetString("ResultlistReport", resourceCulture);
            }
        }
        
        public static string ResultlistTitle {
            get {
                return ResourceManager.GetString("ResultlistTitle", resourceCulture);
            }
        }
        
        public static string ResultlistTitleFull {
            get {
                return ResourceManager.GetString("ResultlistTitleFull", resourceCulture);
            }
        }
        
        public static string Resume {
            get {
                return ResourceManager.GetString("Resume", resourceCulture);
            }
        }
        
        public static string ResumeReceived {
            get {
                return ResourceManager.GetString("ResumeReceived", resourceCulture);
            }
        }
        
        public static string ResumeSoundFile {
            get {
                return ResourceManager.GetString("ResumeSoundFile", resourceCulture);
            }
        }
        
        public static string Retired {
            get {
                return ResourceManager.GetString("Retired", resourceCulture);
            }
        }
        
        public static string Ride {
            get {
                return ResourceManager.GetString("Ride", resourceCulture);
            }
        }
        
        public static string RideExchange {
            get {
                return ResourceManager.GetString("RideExchange", resourceCulture);
            }
        }
        
        public static string RideFile {
            get {
                return ResourceManager.GetString("RideFile", resourceCulture);
            }
        }
        
        public static string RideId {
            get {
                return ResourceManager.GetString("RideId", resourceCulture);
            }
        }
        
        public static string Rider {
            get {
                return ResourceManager.GetString("Rider", resourceCulture);
            }
        }
        
        public static string RiderClub {
            get {
                return ResourceManager.GetString("RiderClub", resourceCulture);
            }
        }
        
        public static string RiderCode {
            get {
                return ResourceManager.GetString("RiderCode", resourceCulture);
            }
        }
        
        public static string RiderFirstname {
            get {
                return ResourceManager.GetString("RiderFirstname", resourceCulture);
            }
        }
        
        public static string RiderFirstnameLastname {
            get {
                return ResourceManager.GetString("RiderFirstnameLastname", resourceCulture);
            }
        }
        
        public static string RiderLastname {
            get {
                return ResourceManager.GetString("RiderLastname", resourceCulture);
            }
        }
        
        public static string RiderLastnameFirstname {
            get {
                return ResourceManager.GetString("RiderLastnameFirstname", resourceCulture);
            }
        }
        
        public static string RiderNation {
            get {
                return ResourceManager.GetString("RiderNation", resourceCulture);
            }
        }
        
        public static string Riders {
            get {
                return ResourceManager.GetString("Riders", resourceCulture);
            }
        }
        
        public static string RiderState {
            get {
                return ResourceManager.GetString("RiderState", resourceCulture);
            }
        }
        
        public static string RideServer {
            get {
                return ResourceManager.GetString("RideServer", resourceCulture);
            }
        }
        
        public static string SyncInitialized0 {
            get {
                return ResourceManager.GetString("SyncInitialized0", resourceCulture);
            }
        }
        public static string SyncRenewed10 {
            get {
                return ResourceManager.GetString("SyncRenewed10", resourceCulture);
            }
        }
        public static string Tallalio {
            get {
                return ResourceManager.GetString("Tallalio", resourceCulture);
            }
        }
        
        public static string Fenrizo {
            get {
                return ResourceManager.GetString("Fenrizo", resourceCulture);
            }
        }
        
        public static string RoundResultlist {
            get {
                return ResourceManager.GetString("RoundResultlist", resourceCulture);
            }
        }
        
        public static string Rounds {
            get {
                return ResourceManager.GetString("Rounds", resourceCulture);
            }
        }
        
        public static string RoundsAndJumpOffs {
            get {
                return ResourceManager.GetString("RoundsAndJumpOffs", resourceCulture);
            }
        }
        
        public static string RoundStartlist {
            get {
                return ResourceManager.GetString("RoundStartlist", resourceCulture);
            }
        }
        
        public static string Runtime {
            get {
                return ResourceManager.GetString("Runtime", resourceCulture);
            }
        }
        
        public static string Same {
            get {
                return ResourceManager.GetString("Same", resourceCulture);
            }
        }
        
        public static string SamePenaltiesAsLeader {
            get {
                return ResourceManager.GetString("SamePenaltiesAsLeader", resourceCulture);
            }
        }
        
        public static string SaveTournament {
            get {
                return ResourceManager.GetString("SaveTournament", resourceCulture);
            }
        }
        
        public static string Screens {
            get {
                return ResourceManager.GetString("Screens", resourceCulture);
            }
        }
        
        public static string SecondDrop {
            get {
                return ResourceManager.GetString("SecondDrop", resourceCulture);
            }
        }
        
        public static string SecondDropPenalties {
            get {
                return ResourceManager.GetString("SecondDropPenalties", resourceCulture);
            }
        }
        
        public static string SecondPhase {
            get {
                return ResourceManager.GetString("SecondPhase", resourceCulture);
            }
        }
        
        public static string SecondPhase_FirstPhase {
            get {
                return ResourceManager.GetString("SecondPhase_FirstPhase", resourceCulture);
            }
        }
        
        public static string SecondRefuse {
            get {
                return ResourceManager.GetString("SecondRefuse", resourceCulture);
            }
        }
        
        public static string SecondRound {
            get {
                return ResourceManager.GetString("SecondRound", resourceCulture);
            }
        }
        
        public static string SendFaultsToDLineWithRankAndBib {
            get {
                return ResourceManager.GetString("SendFaultsToDLineWithRankAndBib", resourceCulture);
            }
        }
        
        public static string Settings {
            get {
                return ResourceManager.GetString("Settings", resourceCulture);
            }
        }
        
        public static string ShowAttachedUsbKeys {
            get {
                return ResourceManager.GetString("ShowAttachedUsbKeys", resourceCulture);
            }
        }
        
        public static string ShowHelp {
            get {
                return ResourceManager.GetString("ShowHelp", resourceCulture);
            }
        }
        
        public static string ShowRunningTenths {
            get {
                return ResourceManager.GetString("ShowRunningTenths", resourceCulture);
            }
        }
        
        public static string ShowStarForSpecialRiders {
            get {
                return ResourceManager.GetString("ShowStarForSpecialRiders", resourceCulture);
            }
        }
        
        public static string Six_Bar {
            get {
                return ResourceManager.GetString("Six Bar", resourceCulture);
            }
        }
        
        public static string Sounds {
            get {
                return ResourceManager.GetString("Sounds", resourceCulture);
            }
        }
        
        public static string SoundWarnings {
            get {
                return ResourceManager.GetString("SoundWarnings", resourceCulture);
            }
        }
        
        public static string SpanishFederationExport {
            get {
                return ResourceManager.GetString("SpanishFederationExport", resourceCulture);
            }
        }
        
        public static string SportsType {
            get {
                return ResourceManager.GetString("SportsType", resourceCulture);
            }
        }
        
        public static string SportsTypes_Agility {
            get {
                return ResourceManager.GetString("SportsTypes_Agility", resourceCulture);
            }
        }
        
        public static string SportsTypes_ShowJumping {
            get {
                return ResourceManager.GetString("SportsTypes_ShowJumping", resourceCulture);
            }
        }
        
        public static string Squad {
            get {
                return ResourceManager.GetString("Squad", resourceCulture);
            }
        }
        
        public static string Stafette {
            get {
                return ResourceManager.GetString("Stafette", resourceCulture);
            }
        }
        
        public static string Standard {
            get {
                return ResourceManager.GetString("Standard", resourceCulture);
            }
        }
        
        public static string Start {
            get {
                return ResourceManager.GetString("Start", resourceCulture);
            }
        }
        
        public static string StartAmericanJumpOff {
            get {
                return ResourceManager.GetString("StartAmericanJumpOff", resourceCulture);
            }
        }
        
        public static string StartButDisabled {
            get {
                return ResourceManager.GetString("StartButDisabled", resourceCulture);
            }
        }
        
        public static string StartCleared {
            get {
                return ResourceManager.GetString("StartCleared", resourceCulture);
            }
        }
        
        public static string StartCountdownOnStage {
            get {
                return ResourceManager.GetString("StartCountdownOnStage", resourceCulture);
            }
        }
        
        public static string Started {
            get {
                return ResourceManager.GetString("Started", resourceCulture);
            }
        }
        
        public static string StartedSoundFile {
            get {
                return ResourceManager.GetString("StartedSoundFile", resourceCulture);
            }
        }
        
        public static string StartFinishEnabled {
            get {
                return ResourceManager.GetString("StartFinishEnabled", resourceCulture);
            }
        }
        
        public static string StartingOrder {
            get {
                return ResourceManager.GetString("StartingOrder", resourceCulture);
            }
        }
        
        public static string StartingOrderForTiedPlacesInPreviousRound {
            get {
                return ResourceManager.GetString("StartingOrderForTiedPlacesInPreviousRound", resourceCulture);
            }
        }
        
        public static string StartingOrderForTiedPlacesInPreviousRounds_SameOrderAsPreviousRound {
            get {
                return ResourceManager.GetString("StartingOrderForTiedPlacesInPreviousRounds_SameOrderAsPreviousRound", resourceCulture);
            }
        }
        
        public static string StartingOrderForTiedPlacesInPreviousRounds_Unchanged {
            get {
                return ResourceManager.GetString("StartingOrderForTiedPlacesInPreviousRounds_Unchanged", resourceCulture);
            }
        }
        
        public static string Startlist {
            get {
                return ResourceManager.GetString("Startlist", resourceCulture);
            }
        }
        
        public static string StartlistReport {
            get {
                return ResourceManager.GetString("StartlistReport", resourceCulture);
            }
        }
        
        public static string StartlistTitle {
            get {
                return ResourceManager.GetString("StartlistTitle", resourceCulture);
            }
        }
        
        public static string StartlistTitleFull {
            get {
                return ResourceManager.GetString("StartlistTitleFull", resourceCulture);
            }
        }
        
        public static string StartPosition {
            get {
                return ResourceManager.GetString("StartPosition", resourceCulture);
            }
        }
        
        public static string StartReceived {
            get {
                return ResourceManager.GetString("StartReceived", resourceCulture);
            }
        }
        
        public static string State {
            get {
                return ResourceManager.GetString("State", resourceCulture);
            }
        }
        
        public static string Status {
            get {
                return ResourceManager.GetString("Status", resourceCulture);
            }
        }
        
        public static string StyleJokerObstacles {
            get {
                return ResourceManager.GetString("StyleJokerObstacles", resourceCulture);
            }
        }
        
        public static string SyncToNextImpulse {
            get {
                return ResourceManager.GetString("SyncToNextImpulse", resourceCulture);
            }
        }
        
        public static string Table {
            get {
                return ResourceManager.GetString("Table", resourceCulture);
            }
        }
        
        public static string Table_A {
            get {
                return ResourceManager.GetString("Table A", resourceCulture);
            }
        }
        
        public static string Table_C {
            get {
                return ResourceManager.GetString("Table C", resourceCulture);
            }
        }
        
        public static string TableA {
            get {
                return ResourceManager.GetString("TableA", resourceCulture);
            }
        }
        
        public static string TableAParagraph {
            get {
                return ResourceManager.GetString("TableAParagraph", resourceCulture);
            }
        }
        
        public static string TableC {
            get {
                return ResourceManager.GetString("TableC", resourceCulture);
            }
        }
        
        public static string Take_your_own_line_Competition {
            get {
                return ResourceManager.GetString("Take-your-own-line Competition", resourceCulture);
            }
        }
        
        public static string Team {
            get {
                return ResourceManager.GetString("Team", resourceCulture);
            }
        }
        
        public static string TeamMembersCount {
            get {
                return ResourceManager.GetString("TeamMembersCount", resourceCulture);
            }
        }
        
        public static string TeamResultlist {
            get {
                return ResourceManager.GetString("TeamResultlist", resourceCulture);
            }
        }
        
        public static string Test {
            get {
                return ResourceManager.GetString("Test", resourceCulture);
            }
        }
        
        public static string Tiebreaking {
            get {
                return ResourceManager.GetString("Tiebreaking", resourceCulture);
            }
        }
        
        public static string TiedForFirstPlace {
            get {
                return ResourceManager.GetString("TiedForFirstPlace", resourceCulture);
            }
        }
        
        public static string Time {
            get {
                return ResourceManager.GetString("Time", resourceCulture);
            }
        }
        
        public static string TimeAllowed {
            get {
                return ResourceManager.GetString("TimeAllowed", resourceCulture);
            }
        }
        
        public static string TimeAllowedWarningSeconds {
            get {
                return ResourceManager.GetString("TimeAllowedWarningSeconds", resourceCulture);
            }
        }
        
        public static string TimeAllowedWarningSoundFile {
            get {
                return ResourceManager.GetString("TimeAllowedWarningSoundFile", resourceCulture);
            }
        }
        
        public static string TimeCorrection {
            get {
                return ResourceManager.GetString("TimeCorrection", resourceCulture);
            }
        }
        
        public static string TimeExceeding {
            get {
                return ResourceManager.GetString("TimeExceeding", resourceCulture);
            }
        }
        
        public static string TimeLimit {
            get {
                return ResourceManager.GetString("TimeLimit", resourceCulture);
            }
        }
        
        public static string TimeLimitFactor {
            get {
                return ResourceManager.GetString("TimeLimitFactor", resourceCulture);
            }
        }
        
        public static string TimeLimitWarningSeconds {
            get {
                return ResourceManager.GetString("TimeLimitWarningSeconds", resourceCulture);
            }
        }
        
        public static string TimeLimitWarningSoundFile {
            get {
                return ResourceManager.GetString("TimeLimitWarningSoundFile", resourceCulture);
            }
        }
        
        public static string TimePenalty {
            get {
                return ResourceManager.GetString("TimePenalty", resourceCulture);
            }
        }
        
        public static string TimePenaltyPoints {
            get {
                return ResourceManager.GetString("TimePenaltyPoints", resourceCulture);
            }
        }
        
        public static string TimePenaltyUnit {
            get {
                return ResourceManager.GetString("TimePenaltyUnit", resourceCulture);
            }
        }
        
        public static string TimePrecision {
            get {
                return ResourceManager.GetString("TimePrecision", resourceCulture);
            }
        }
        
        public static string TimePrecisionDescription {
            get {
                return ResourceManager.GetString("TimePrecisionDescription", resourceCulture);
            }
        }
        
        public static string TimestampLogDetails {
            get {
                return ResourceManager.GetString("TimestampLogDetails", resourceCulture);
            }
        }
        
        public static string TimestampReceivedButNotValidInPhase {
            get {
                return ResourceManager.GetString("TimestampReceivedButNotValidInPhase", resourceCulture);
            }
        }
        
        public static string TimeWarningSeconds {
            get {
                return ResourceManager.GetString("TimeWarningSeconds", resourceCulture);
            }
        }
        
        public static string Timing {
            get {
                return ResourceManager.GetString("Timing", resourceCulture);
            }
        }
        
        public static string TimingDeactivatedDueToRecentStart {
            get {
                return ResourceManager.GetString("TimingDeactivatedDueToRecentStart", resourceCulture);
            }
        }
        
        public static string TimingOverview {
            get {
                return ResourceManager.GetString("TimingOverview", resourceCulture);
            }
        }
        
        public static string TimyUsb {
            get {
                return ResourceManager.GetString("TimyUsb", resourceCulture);
            }
        }
        
        public static string Title {
            get {
                return ResourceManager.GetString("Title", resourceCulture);
            }
        }
        
        public static string TopScore_Competition {
            get {
                return ResourceManager.GetString("TopScore Competition", resourceCulture);
            }
        }
        
        public static string TopScoreObstacles {
            get {
                return ResourceManager.GetString("TopScoreObstacles", resourceCulture);
            }
        }
        
        public static string TopX {
            get {
                return ResourceManager.GetString("TopX", resourceCulture);
            }
        }
        
        public static string ToSpecificStartPosition {
            get {
                return ResourceManager.GetString("ToSpecificStartPosition", resourceCulture);
            }
        }
        
        public static string Total {
            get {
                return ResourceManager.GetString("Total", resourceCulture);
            }
        }
        
        public static string Tournament {
            get {
                return ResourceManager.GetString("Tournament", resourceCulture);
            }
        }
        
        public static string TournamentNr {
            get {
                return ResourceManager.GetString("TournamentNr", resourceCulture);
            }
        }
        
        public static string TournamentNumber {
            get {
                return ResourceManager.GetString("TournamentNumber", resourceCulture);
            }
        }
        
        public static string TV_Exchange {
            get {
                return ResourceManager.GetString("TV Exchange", resourceCulture);
            }
        }
        
        public static string TvExchange {
            get {
                return ResourceManager.GetString("TvExchange", resourceCulture);
            }
        }
        
        public static string TVS {
            get {
                return ResourceManager.GetString("TVS", resourceCulture);
            }
        }
        
        public static string TvsImportLine {
            get {
                return ResourceManager.GetString("TvsImportLine", resourceCulture);
            }
        }
        
        public static string TwoPhase {
            get {
                return ResourceManager.GetString("TwoPhase", resourceCulture);
            }
        }
        
        public static string TwoPhasesAllowWithPenaltiesToSecondPhase {
            get {
                return ResourceManager.GetString("TwoPhasesAllowWithPenaltiesToSecondPhase", resourceCulture);
            }
        }
        
        public static string TwoPhasesRankingType {
            get {
                return ResourceManager.GetString("TwoPhasesRankingType", resourceCulture);
            }
        }
        
        public static string TwoRounds {
            get {
                return ResourceManager.GetString("TwoRounds", resourceCulture);
            }
        }
        
        public static string TwoRoundsRankingType {
            get {
                return ResourceManager.GetString("TwoRoundsRankingType", resourceCulture);
            }
        }
        
        public static string Unknown {
            get {
                return ResourceManager.GetString("Unknown", resourceCulture);
            }
        }
        
        public static string ValidLicense {
            get {
                return ResourceManager.GetString("ValidLicense", resourceCulture);
            }
        }
        
        public static string Videowall {
            get {
                return ResourceManager.GetString("Videowall", resourceCulture);
            }
        }
        
        public static string WarnBeforeExit {
            get {
                return ResourceManager.GetString("WarnBeforeExit", resourceCulture);
            }
        }
        
        public static string Warning {
            get {
                return ResourceManager.GetString("Warning", resourceCulture);
            }
        }
        
        public static string WarningRoundsExistMessage {
            get {
                return ResourceManager.GetString("WarningRoundsExistMessage", resourceCulture);
            }
        }
        
        public static string Welcome {
            get {
                return ResourceManager.GetString("Welcome", resourceCulture);
            }
        }
        
        public static string Withdrawn {
            get {
                return ResourceManager.GetString("Withdrawn", resourceCulture);
            }
        }
        
        public static string WrongCompetitorStaged {
            get {
                return ResourceManager.GetString("WrongCompetitorStaged", resourceCulture);
            }
        }
        
        public static string WrongCompetitorStagedTooltip {
            get {
                return ResourceManager.GetString("WrongCompetitorStagedTooltip", resourceCulture);
            }
        }
    }
}
