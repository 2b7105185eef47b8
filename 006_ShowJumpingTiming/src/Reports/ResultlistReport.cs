/*
 * Supplies the data and variables for two reports built on the combit reporting engine: a result
 * list for a class and a start list for a round. Each report derives from ListLabel, keeps its
 * subject object and overrides AddDataSource and AddVariables. AddDataSource turns the subject's
 * competitors into flat item objects and hands them to an ObjectDataProvider as the report's root
 * table. AddVariables sets the export file name and registers the class, tournament, settings and
 * round objects as report variables. The result item flattens up to five rounds into numbered
 * properties so a layout can bind each round column by name; the start item adds only the start
 * position to what ReportItem carries.
 */
using System.Linq;
using ShowJumping.Exchange.Localization;

namespace ShowJumping.Timing.Reports
{
    #region ClassResultReport
    /// <summary>
    /// The resultlist report.
    /// </summary>
    public class ResultlistReport : ListLabel
    {
        /// <summary>
        /// Subject of the report. Precision, AddDataSource and AddVariables all read it, so it must
        /// be non-null by the time any of them runs.
        /// </summary>
        public Timing.Competition.Class Class;

        /// <summary>
        /// The class is stored in the constructor body, after the base constructor has run with the
        /// report name literal and the button.
        /// </summary>
        public ResultlistReport(Timing.Competition.Class klasse, System.Windows.Controls.Button element)
            : base(Literals.ResultlistReport, element)
        {
            Class = klasse;
        }

        /// <summary>
        /// Gives the base the time precision configured in this class's settings.
        /// </summary>
        protected override evdaro.Competition.Precision Precision => Class.Settings.TimePrecision;

        /// <summary>
        /// Builds one ResultlistItem per competitor in the order Class.Resultlist yields them, so
        /// that order becomes the row order the report receives. An empty result list still
        /// produces a data source, holding an empty table.
        /// </summary>
        protected override void AddDataSource()
        {
            var list = new System.Collections.Generic.List<ResultlistItem>();
            foreach (var cc in Class.Resultlist.ToList<Timing.Competition.ClassCompetitor>())
            {
                var item = new ResultlistItem(cc);

                list.Add(item);
            }

            var dataProviders = new combit.Reporting.DataProviders.DataProviderCollection();

            // The root table name is the name a report layout binds its rows to, so changing the
            // tag changes what existing layouts can find.
            dataProviders.Add(new combit.Reporting.DataProviders.ObjectDataProvider(list) { RootTableName = Literals.Report.ResultAttributes.TagName });

            // Replaces the data source LL held with this collection.
            LL.DataSource = dataProviders;
        }

        protected override void AddVariables()
        {
            var exportname = "";
            var type = ShowJumping.Exchange.Localization.Localization.GetText(Literals.ResultlistReport, System.Array.Empty<string>());

            var i = 0;

            // The export file name is the class name and number exactly as the class gives it.
            exportname = Class.NameAndNumber;

            // export
            ExportFilename = exportname;

            // variables
            AddVariables("ExportFilename", exportname);

            AddVariables(Literals.Report.VariableAttributes.Type, type);

            // Roundcount is the real number of rounds, while the loop below always registers eight
            // round-name variables.
            AddVariables("Roundcount", Class.Rounds.Count);

            // Registers Roundname1 to Roundname8 for every class. Example: a class with three
            // rounds fills Roundname1 to Roundname3 and sets Roundname4 to Roundname8 to empty
            // strings. The item rows carry round data only for the first five rounds.
            for (; i < 8; i++)
            {
                var name = string.Format("Roundname{0}", i + 1);

                // Skip(i).FirstOrDefault() is the round at index i, or null past the end; the
                // null-conditional and the ?? turn that null into an empty name instead of an
                // exception.
                AddVariables(name, Class.Rounds.Skip(i).FirstOrDefault()?.Name ?? "");
            }

            AddVariables(Literals.CompetitionAttributes.TagName, Class);

            // The base class registers its own variables at this point, between the competition
            // entry and the tournament entries.
            base.AddVariables();

            AddVariables(Literals.TournamentAttributes.TagName, Class.Tournament);

            AddVariables(Literals.TournamentSettingsAttributes.TagName, Class.Tournament.Settings);

            AddVariables(Literals.ClassAttributes.TagName, Class.Settings);
        }

        #region ResultlistItem

        /// <summary>
        /// One flat row of the result table, built entirely in the constructor from a
        /// ClassCompetitor. Round values are stored as preformatted strings so the layout prints
        /// them without further rounding.
        /// </summary>
        internal class ResultlistItem : ReportItem
        {
            #region Groups

            #region Rank

            /// <summary>
            /// Overall rank, 0 when the competitor's rank value is int.MaxValue.
            /// </summary>
            public int Rank { get; set; }

            #endregion

            #region Status

            public string StateText { get; private set; }

            #endregion

            #region Total

            public decimal TotalPointsOrFaults { get; set; }

            public decimal TotalRuntime { get; set; }

            public decimal NetRuntime { get; set; }

            public int JumpOffNr { get; set; }

            public string ResultsOverview { get; set; }

            #endregion

            #region Round 1

            public bool Round1Completed { get; set; }

            public string Round1ObstacleFaults { get; set; }

            public string Round1TimeFaults { get; set; }

            public string Round1PointsOrFaults { get; set; }

            public string Round1Runtime { get; set; }

            public string Round1State { get; set; }

            public string Round1StateText { get; set; }

            #endregion

            #region Round 2

            public bool Round2Completed { get; set; }

            public string Round2ObstacleFaults { get; set; }

            public string Round2TimeFaults { get; set; }

            public string Round2PointsOrFaults { get; set; }

            public string Round2Runtime { get; set; }

            public string Round2State { get; set; }

            public string Round2StateText { get; set; }

            #endregion

            #region Round 3

            public bool Round3Completed { get; set; }

            public string Round3ObstacleFaults { get; set; }

            public string Round3TimeFaults { get; set; }

            public string Round3PointsOrFaults { get; set; }

            public string Round3Runtime { get; set; }

            public string Round3State { get; set; }

            public string Round3StateText { get; set; }

            #endregion

            #region Round 4

            public bool Round4Completed { get; set; }

            public string Round4ObstacleFaults { get; set; }

            public string Round4TimeFaults { get; set; }

            public string Round4PointsOrFaults { get; set; }

            public string Round4Runtime { get; set; }

            public string Round4State { get; set; }

            public string Round4StateText { get; set; }

            #endregion

            #region Round 5

            public bool Round5Completed { get; set; }

            public string Round5ObstacleFaults { get; set; }

            public string Round5TimeFaults { get; set; }

            public string Round5PointsOrFaults { get; set; }

            public string Round5Runtime { get; set; }

            public string Round5State { get; set; }

            public string Round5StateText { get; set; }

            #endregion

            #region Status

            public string State { get; set; }

            #endregion

            #region Summarized

            /// <summary>
            /// Getter-only, so only the constructor can set these totals.
            /// </summary>
            public decimal TotalObstacleFaults { get; }

            public decimal TotalTimeFaults { get; }

            #endregion

            /// <summary>
            /// Taken from the competitor's latest round, not from any particular numbered round.
            /// </summary>
            public bool CountInTeam { get; set; }

            #endregion

            #region ResultlistItem

            public ResultlistItem(Timing.Competition.ClassCompetitor competitor)
                : base(competitor)
            {
                #region Rank

                // Example: a rank of 4 stays 4, while a rank equal to int.MaxValue is written as
                // 0, so the layout never sees that large number.
                Rank = competitor.Rank.Value < int.MaxValue ? competitor.Rank.Value : 0;

                #endregion

                #region Status

                // The overall status is left blank while the competitor is NotStarted. Otherwise
                // it is the localized text of the enum name.
                StateText = competitor.Status != Timing.Competition.RoundCompetitorStatus.NotStarted
                    ? Localization.GetText(competitor.Status.ToString())
                    : "";

                // Unlocalized enum name, blank for NotStarted like StateText, giving layouts a
                // fixed value next to the translated text.
                State = competitor.Status != Timing.Competition.RoundCompetitorStatus.NotStarted
                    ? competitor.Status.ToString()
                    : "";

                #endregion

                #region Total

                TotalObstacleFaults = competitor.TotalObstacleFaults;

                TotalTimeFaults = competitor.TotalTimeFaults;

                TotalPointsOrFaults = competitor.TotalPointsOrFaults;

                // TotalRuntime is read from RuntimeForExchange while NetRuntime is read from
                // Runtime; both take TotalSeconds.
                TotalRuntime = competitor.RuntimeForExchange.TotalSeconds;

                NetRuntime = competitor.Runtime.TotalSeconds;

                CountInTeam = competitor.LatestRoundCompetitor.CountInTeam;

                JumpOffNr = competitor.JumpOffNr;

                ResultsOverview = competitor.ResultsString;

                #endregion

                // Fills the five numbered round groups. For index x the round is the x-th round of
                // the class; when there is no such round, or the competitor has no entry for it,
                // the defaults stay: not completed and every text empty. Example: in a two-round
                // class, x = 2, 3 and 4 find no round, so Round3 to Round5 stay blank.
                for (var x = 0; x < 5; x++)
                {
                    var round = competitor.Class.Rounds.Skip(0 + x).FirstOrDefault();
                    var completed = false;
                    var obstacleFaults = "";
                    var timeFaults = "";
                    var pointsOrFaults = "";
                    var runtime = "";
                    var state = "";
                    var stateText = "";

                    if (round != null)
                    {
                        // GetRound looks up this competitor's entry for the round; a null result
                        // leaves the defaults in place.
                        var roundCompetitor = competitor.GetRound(round);

                        if (roundCompetitor != null)
                        {
                            // A round counts as completed either when it carries a status other
                            // than NotStarted or when it is finished. Fault, point and runtime
                            // texts are shown only for completed rounds.
                            completed = roundCompetitor.Status != Timing.Competition.RoundCompetitorStatus.NotStarted ||
                                roundCompetitor.IsFinished;

                            // Fault and point texts use the points precision format from the
                            // settings of the round's class, so the string already carries the
                            // configured number of decimals.
                            obstacleFaults = completed
                                ? roundCompetitor.PointsOrFaults.ToString(
                                     roundCompetitor.Round.Class.Settings.PointsPrecisionFormat)
                                : "";

                            timeFaults = completed
                                ? roundCompetitor.TimeExceedingFaults.ToString(
                                     roundCompetitor.Round.Class.Settings.PointsPrecisionFormat)
                                : "";

                            pointsOrFaults = completed
                                ? roundCompetitor.PointsOrFaults.ToString(
                                     roundCompetitor.Round.Class.Settings.PointsPrecisionFormat)
                                : "";

                            // Runtime text is the round's runtime in seconds, formatted with the
                            // class's time precision format.
                            runtime = completed
                                ? roundCompetitor.Runtime.TotalSeconds.ToString(
                                     roundCompetitor.Round.Class.Settings.TimePrecisionFormat)
                                : "";

                            // NotStarted is shown as blank rather than as the enum name. The
                            // same applies to the localized text below.
                            state = roundCompetitor.Status != Timing.Competition.RoundCompetitorStatus.NotStarted
                                ? roundCompetitor.Status.ToString()
                                : "";

                            stateText = roundCompetitor.Status != Timing.Competition.RoundCompetitorStatus.NotStarted
                                ? Localization.GetText(roundCompetitor.Status.ToString())
                                : "";
                        }
                    }

                    // Copies the values computed for index x into the matching numbered
                    // properties. There are exactly five cases, one for each value the loop bound
                    // allows.
                    switch (x)
                    {
                        case 0:
                            Round1Completed = completed;
                            Round1ObstacleFaults = obstacleFaults;
                            Round1TimeFaults = timeFaults;
                            Round1PointsOrFaults = pointsOrFaults;
                            Round1Runtime = runtime;
                            Round1State = state;
                            Round1StateText = stateText;
                            break;

                        case 1:
                            Round2Completed = completed;
                            Round2ObstacleFaults = obstacleFaults;
                            Round2TimeFaults = timeFaults;
                            Round2PointsOrFaults = pointsOrFaults;
                            Round2Runtime = runtime;
                            Round2State = state;
                            Round2StateText = stateText;
                            break;

                        case 2:
                            Round3Completed = completed;
                            Round3ObstacleFaults = obstacleFaults;
                            Round3TimeFaults = timeFaults;
                            Round3PointsOrFaults = pointsOrFaults;
                            Round3Runtime = runtime;
                            Round3State = state;
                            Round3StateText = stateText;
                            break;

                        case 3:
                            Round4Completed = completed;
                            Round4ObstacleFaults = obstacleFaults;
                            Round4TimeFaults = timeFaults;
                            Round4PointsOrFaults = pointsOrFaults;
                            Round4Runtime = runtime;
                            Round4State = state;
                            Round4StateText = stateText;
                            break;

                        case 4:
                            Round5Completed = completed;
                            Round5ObstacleFaults = obstacleFaults;
                            Round5TimeFaults = timeFaults;
                            Round5PointsOrFaults = pointsOrFaults;
                            Round5Runtime = runtime;
                            Round5State = state;
                            Round5StateText = stateText;
                            break;
                    }
                }
            }

            #endregion
        }

        #endregion
    }
    #endregion

    #region StartlistReport
    /// <summary>
    /// The startlist report.
    /// </summary>
    public class StartlistReport : ListLabel
    {
        /// <summary>
        /// The round whose start list is printed. Precision, AddDataSource and AddVariables all
        /// read it, so it is set in the constructor.
        /// </summary>
        public Timing.Competition.Round Round;

        public StartlistReport(Timing.Competition.Round round, System.Windows.Controls.Button element)
            : base(Literals.StartlistReport, element)
        {
            Round = round;
        }

        /// <summary>
        /// Time precision comes from the settings of the round's class.
        /// </summary>
        protected override evdaro.Competition.Precision Precision => Round.Class.Settings.TimePrecision;

        /// <summary>
        /// Builds one StartlistItem per competitor in Round.Startlist order and hands them over as
        /// the table named by the start list tag. An empty start list gives an empty table.
        /// </summary>
        protected override void AddDataSource()
        {
            var list = new System.Collections.Generic.List<StartlistItem>();

            foreach (var roundCompetitor in Round.Startlist.ToList<Timing.Competition.RoundCompetitor>())
            {
                var item = new StartlistItem(roundCompetitor);

                list.Add(item);
            }

            var dataProviders = new combit.Reporting.DataProviders.DataProviderCollection();

            dataProviders.Add(new combit.Reporting.DataProviders.ObjectDataProvider(list) { RootTableName = Literals.Report.StartlistAttributes.TagName });

            LL.DataSource = dataProviders;
        }

        protected override void AddVariables()
        {

            var type = Localization.GetText(Literals.StartlistReport);
            var exportname = "";

            // The export file name is a localized text that takes the class name and number as its
            // argument.
            exportname = Localization.GetText(Literals.StartlistPdfFilename, Round.Class.NameAndNumber);

            // export
            ExportFilename = exportname;

            // The same export name is also exposed to the layout as a variable.
            AddVariables("ExportFilename", exportname);

            AddVariables(Literals.ClassAttributes.TagName, Round.Class);

            AddVariables(Literals.ClassAttributes.TagName, Round.Class.Settings);

            AddVariables(Literals.CompetitionAttributes.TagName, Round.Class.Tournament);

            AddVariables(Literals.TournamentSettingsAttributes.TagName, Round.Settings);

            AddVariables(Literals.TournamentSettingsAttributes.TagName, Round.Class.Tournament.Settings);

            AddVariables("Type", type);

            AddVariables(Literals.RoundAttributes.TagName, Round);

            // Unlike the result report, the base variables are registered last here, after all
            // round, class and tournament entries.
            base.AddVariables();
        }
    }
    #endregion

    #region StartlistItem
    /// <summary>
    /// A start list row: whatever ReportItem takes from the round competitor, plus its start
    /// position.
    /// </summary>
    internal class StartlistItem : ReportItem
    {
        public StartlistItem(Timing.Competition.RoundCompetitor competitor)
            : base(competitor)
        {
            // The position is copied once at construction, so later changes to the competitor do
            // not reach an item that has already been built.
            StartPosition = competitor.StartPosition;
        }
        public int StartPosition { get; set; }
    }
    #endregion
}
