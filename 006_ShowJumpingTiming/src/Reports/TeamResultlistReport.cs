/*
 * Builds the team result list report for one class. AddDataSource turns each entry of the class's
 * team result list into a row and hands the rows to the report engine as one table named Items.
 * Each row has columns for up to five team rounds plus a list of member rows. AddVariables
 * registers the print date, a localized title that also becomes the export file name, the round
 * count, and the class, tournament and settings objects. It then calls the base to add the shared
 * settings variables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ShowJumping.Timing.Communication;
using ShowJumping.Timing.Competition;
using ShowJumping.Exchange.Localization;
using evdaro.Competition;
using evdaro.Reports;
using combit.Reporting;
using combit.Reporting.DataProviders;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using Localization = ShowJumping.Exchange.Localization.Localization;

namespace ShowJumping.Timing.Reports
{
    public class TeamResultlistReport : ListLabel
    {

        /// <summary>
        /// A team row: the inherited result columns for the team competitor, with the five round
        /// slots filled from the team's own rounds and one ordinary result row per member.
        /// </summary>
        private class TeamResultlistItem :ResultlistReport.ResultlistItem
        {
            public List<ResultlistReport.ResultlistItem> Members { get; set; } = new List<ResultlistReport.ResultlistItem>();

            /// <summary>
            /// Fills round slots 1 to 5 in order from TeamRounds. Missing rounds get empty strings,
            /// and rounds beyond the fifth are ignored. For example, with two team rounds, r = 0
            /// and r = 1 take values, while r = 2 to 4 write blanks into Round3 to Round5.
            /// </summary>
            public TeamResultlistItem(ClassCompetitor competitor) : base(competitor)
            {
                for (int r = 0; r < 5; r++)
                {
                    TeamRound tr = competitor.TeamRounds.Skip(r).FirstOrDefault();
                    string pof = "";
                    string rtm = "";
                    string stt = "";
                    string stx = "";
                    if (tr != null)
                    {
                        // Points and runtime use the precision formats of the round's class
                        // settings, so a team round without Round, Class or Settings throws
                        // NullReferenceException here.
                        pof = tr.TotalPointsOrFaults.ToString(tr.Round.Class.Settings.PointsPrecisionFormat);
                        rtm = tr.Runtime.TotalSeconds.ToString(tr.Round.Class.Settings.TimePrecisionFormat);
                        // NotStarted (not a valid team) prints as blank instead of as a status name.
                        stt = tr.Status != RoundCompetitorStatus.NotStarted ? tr.Status.ToString() : "";
                        stx = tr.Status != RoundCompetitorStatus.NotStarted ? Localization.GetText(tr.Status.ToString()) : "";
                    }
                    // Maps the loop index to a numbered property set: r = 0 fills the Round1
                    // properties and r = 4 fills the Round5 properties.
                    switch (r)
                    {
                        case 0:
                            this.Round1PointsOrFaults = pof;
                            this.Round1Runtime = rtm;
                            this.Round1State = stt;
                            this.Round1StateText = stx;
                            break;
                        case 1:
                            this.Round2PointsOrFaults = pof;
                            this.Round2Runtime = rtm;
                            this.Round2State = stt;
                            this.Round2StateText = stx;
                            break;
                        case 2:
                            this.Round3PointsOrFaults = pof;
                            this.Round3Runtime = rtm;
                            this.Round3State = stt;
                            this.Round3StateText = stx;
                            break;
                        case 3:
                            this.Round4PointsOrFaults = pof;
                            this.Round4Runtime = rtm;
                            this.Round4State = stt;
                            this.Round4StateText = stx;
                            break;
                        case 4:
                            this.Round5PointsOrFaults = pof;
                            this.Round5Runtime = rtm;
                            this.Round5State = stt;
                            this.Round5StateText = stx;
                            break;
                    }
                }
                // Members without a class competitor are skipped. The rest become ordinary result
                // rows, kept in member order.
                this.Members = competitor.Members.Where(m => m.ClassCompetitor != null).Select(m => new ResultlistReport.ResultlistItem(m.ClassCompetitor)).ToList();
            }
        }

        #region Properties

        public Class Class;
        private readonly Precision precision;

        #endregion

        #region Constructors

        /// <summary>
        /// Only stores the class; nothing is read from it until AddDataSource and AddVariables run.
        /// </summary>
        public TeamResultlistReport(Class klasse, Button element) : base("Class/TeamResultlist.rdlc", element)
        {
            this.Class = klasse;
        }

        #endregion

        #region ListLabel

        protected override void AddDataSource()
        {

            // Datenbasis vorbereiten
            DataProviderCollection dataSource = new DataProviderCollection();

            // Mannschaftsergebnisliste vorbereiten
            List<TeamResultlistItem> items = new List<TeamResultlistItem>();
            // ToList takes a snapshot of the team result list before rows are built, and the rows
            // keep that list's order.
            foreach (ClassCompetitor item in this.Class.TeamResultlist.ToList())
            {

                // Ergebniszeile vorbereiten
                TeamResultlistItem ritem = new TeamResultlistItem(item);

                // Ergebniszeile hinzufügen
                items.Add(ritem);

            }
            // Daten vormerken
            dataSource.Add(new ObjectDataProvider(items) { RootTableName = "Items" });

            // Datenbasis speichern
            this.LL.DataSource = dataSource;

        }

        protected override Precision Precision
        {
            get
            {
                return this.precision;
            }
        }

        /// <summary>
        /// The localized title fills both the ApplicationName variable and the export file name, so
        /// both follow the class name and number. base.AddVariables runs last and adds the
        /// tournament settings variables.
        /// </summary>
        protected override void AddVariables()
        {

            // Vormerkung
            this.AddVariables("Printdate", Localization.GetText("Printdate"), null, 4);
            string title = Localization.GetText("TeamResultlist", this.Class.NameAndNumber);
            this.AddVariables("ApplicationName", title, null, 4);
            this.ExportFilename = title;
            // RoundCount is the number of rounds defined on the class, independent of the five
            // round slots filled per row.
            this.AddVariables("RoundCount", this.Class.Rounds.Count, null, 4);
            this.AddVariables("Class", this.Class, null, 4);
            this.AddVariables("Settings", this.Class.Settings, null, 4);
            this.AddVariables("Tournament", this.Class.Tournament, null, 4);
            this.AddVariables("TournamentSettings", this.Class.Tournament.Settings, null, 4);
            base.AddVariables();

        }

        #endregion

    }
}
