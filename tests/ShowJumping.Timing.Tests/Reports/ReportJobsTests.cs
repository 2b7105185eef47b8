using System.Drawing;
using System.IO;
using System.Linq;
using combit.Reporting.DataProviders;
using evdaro.Reports;
using ListLabel = evdaro.Reports.ListLabel;
using evdaro.Tests.Entity;
using evdaro.Tests.Printouts;
using PdfSharp.Drawing;
using ShowJumping.Timing.Competition;
using ShowJumping.Timing.Reports;
using Xunit;
using static ShowJumping.Timing.Tests.Model;

namespace ShowJumping.Timing.Tests.Reports
{
    /// <summary>
    /// Start, result and team result lists as the list windows run them: the report is made with
    /// the window's button (none here), its Refresh hands it the selected class or round, then
    /// Process. The program's App gives the folders and the tournament (a temporary SQLite file).
    /// </summary>
    [Collection("Database file")]
    public class ReportJobsTests
    {
        readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public ReportJobsTests()
        {
            // The program's assembly and those it builds on (evdaro, stand-ins).
            WpfNamesOnMono.Register(typeof(Class).Assembly);
            Directory.CreateDirectory(folder);
        }

        /// <summary>A ranked team class of one round: bibs 1-6 ridden, teams A (1-3) and B (4-6); bib 7 (team C) to come.</summary>
        Class RankedClass()
        {
            var db = DatabaseJobsTests.Open(Path.Combine(folder, "t.sqlite"));
            // al = false: as after a passed licence check (the program starts without a licence).
            new App { ExportsPath = folder, ReportsPath = folder, Database = db, al = false, MainWindow = new System.Windows.Window() };
            var settings = db.SelectedTournament.Settings;
            settings.ListLabel.LeftLogo = Path.Combine(folder, "left.png");
            using (var logo = new Bitmap(20, 10)) logo.Save(settings.ListLabel.LeftLogo);
            settings.Reports.Headline1 = "Spring Tour Headline";
            var klasse = NewClass(db.SelectedTournament, ClassTypes.Team, Tables.TableA);
            klasse.Name = "Grand Prix";
            var round = klasse.Rounds[0];
            round.Settings.TeamMembersCount = 2;
            round.Settings.Tiebreaking = Tiebreakings.AgainstTheClock;
            var c = Enumerable.Range(1, 7).Select(bib => Enter(round, bib, bib <= 3 ? "A" : bib <= 6 ? "B" : "C")).ToArray();
            klasse.Initialize();
            klasse.SelectedRound = round;
            double[] times = { 61.23, 60.5, 70, 59.87, 64, 66 };
            decimal[] faults = { 0, 4, 0, 8, 0, 4 };
            for (int i = 0; i < 6; i++) Ride(c[i], times[i], faults[i]);
            return klasse;
        }

        /// <summary>The PDF's text, a data row wrapped over several lines (all but its last end with "|") joined again.</summary>
        static string Exported(ListLabel report, string name)
        {
            report.Process(OutputTypes.ExportPdf);
            Assert.Equal(name + ".pdf", Path.GetFileName(report.LL.ExportedFile));
            return string.Concat(PdfText.Pages(report.LL.ExportedFile)).Replace("|\n", "| ");
        }

        /// <summary>The data rows of the PDF (values joined by " | "), each of a horse's line.</summary>
        static string[] Rows(string text) => text.Split('\n').Where(l => l.Contains("| Horse")).ToArray();

        [Fact]
        public void ResultlistOfARankedClassExportedToPdf()
        {
            var klasse = RankedClass();
            var report = new ResultlistReport(null, null);
            report.Refresh += (s, e) => ((ResultlistReport)s).Class = klasse;
            string text = Exported(report, "0.1 Grand Prix");

            // Rank | status | faults | time ... | bib | team | head nr | horse | ... | rider, in result order.
            var rows = Rows(text);
            Assert.Equal(new[] { 1, 5, 3, 2, 6, 4 }, rows.Select(r => int.Parse(r.Split('|')[48])));   // bib 7 is to come
            Assert.StartsWith("1 | Classified | 0 | 61.23 |", rows[0]);
            Assert.StartsWith("4 | Classified | 4 | 60.5 |", rows[3]);
            Assert.Contains("| 4.00 | 0.00 | 4.00 | 60.50 | Classified |", rows[3]);   // round 1 in the class's precision
            Assert.Contains("| 2 | A | 2 | Horse2 |  |  | Rider2  | Rider2 |", rows[3]);
            Assert.Contains("Headline1: Spring Tour Headline", text);
            Assert.Contains("WebPageCode.LeftLogo: " + Path.Combine(folder, "left.png"), text);
            Assert.Contains("Roundname1: New round\nRoundname2: \n", text);

            // Each line of the rows lies within the page width.
            var measure = XGraphics.CreateMeasureContext(new XSize(1000, 1000), XGraphicsUnit.Point, XPageDirection.Downwards);
            var lines = PdfText.Runs(report.LL.ExportedFile).SkipWhile(r => r.Text != "Resultlist").Skip(1).ToList();
            Assert.True(lines.Count > rows.Length);
            Assert.All(lines, l => Assert.InRange(l.X + measure.MeasureString(l.Text.TrimEnd(), new XFont("Arial", l.Size)).Width, 0, l.PageWidth));
        }

        [Fact]
        public void StartlistAndTeamResultlistExportedToPdf()
        {
            var klasse = RankedClass();
            var start = new StartlistReport(null, null);
            start.Refresh += (s, e) => ((StartlistReport)s).Round = klasse.Rounds[0];
            var rows = Rows(Exported(start, "Startlist 0.1 Grand Prix"));
            Assert.Equal(Enumerable.Range(1, 7).Select(i => $"{i} | {i} | {(i <= 3 ? "A" : i <= 6 ? "B" : "C")} | {i} | Horse{i} |  |  | Rider{i}  |"),
                rows.Select(r => r.Substring(0, r.IndexOf("Rider") + 9)));

            var team = new TeamResultlistReport(null, null);
            team.Refresh += (s, e) => ((TeamResultlistReport)s).Class = klasse;
            var text = Exported(team, Path.GetInvalidFileNameChars().Contains(':') ? "Team resultlist_ 0.1 Grand Prix" : "Team resultlist: 0.1 Grand Prix");
            var lines = text.Split('\n').SkipWhile(l => l != "Items").Skip(1).ToArray();
            // Team A (0 + 0 faults, 131.23 s) before B (0 + 4), each followed by its members.
            Assert.StartsWith(" | 1 | Classified | 0 | 131.23 |", lines[0]);
            Assert.Contains("| 0.00 | 131.23 | Classified | Classified |", lines[0]);
            Assert.Equal(new[] { "  1 |", "  4 |", "  3 |" }, lines.Skip(1).Take(3).Select(l => l.Substring(0, 5)));   // members' ranks
            Assert.Contains("| 1 | A | 1 | Horse1 |", lines[1]);
            Assert.StartsWith(" | 2 | Classified | 4 | 130 |", lines[4]);
        }

        [Fact]
        public void PreviewPrintAndDesignerReachTheEngineWithTheRegisteredVariablesAndData()
        {
            var klasse = RankedClass();
            var app = (App)System.Windows.Application.Current;
            var report = new ResultlistReport(null, null);
            report.Refresh += (s, e) => ((ResultlistReport)s).Class = klasse;
            // The preview offers exports (runs as an export), unless the program runs with demo data.
            foreach (var type in new[] { OutputTypes.Preview, OutputTypes.Print, OutputTypes.Designer })
            {
                report.Process(type);
                var ll = report.LL;
                Assert.Equal(type == OutputTypes.Designer ? 1 : 0, ll.DesignRuns);
                Assert.Equal(type == OutputTypes.Designer ? new string[0] : new[] { "Export" }, ll.PrintRuns.Select(m => m.ToString()));
                Assert.Null(ll.ExportedFile);
                Assert.Equal("New round", ll.Variables["Roundname1"]);
                Assert.Equal(1, ll.Variables["Roundcount"]);
                Assert.Equal("Spring Tour Headline", ll.Variables["TournamentSettings.Reports.Headline1"]);
                Assert.Equal(6, ll.Tables().Single(t => t.Key == "Resultlist").Value.Count);
                Assert.True(ll.IsDisposed);
            }
            app.al = true;   // no licence
            report.Process(OutputTypes.Preview);
            Assert.Equal("Preview", report.LL.PrintRuns.Single().ToString());
        }

        [Fact]
        public void ARoundToComeLeavesItsSlotEmptyAndSlotsPastTheLastRoundStayEmpty()
        {
            var klasse = NewClass(RankedClass().Tournament, ClassTypes.TwoRounds, Tables.TableA, Tables.TableA);
            var first = Enumerable.Range(1, 2).Select(bib => Enter(klasse.Rounds[0], bib)).ToArray();
            var second = first.Select(f => EnterAgain(klasse.Rounds[1], f)).ToArray();
            klasse.Initialize();
            Ride(first[0], 60, 4); Ride(first[1], 61); Ride(second[1], 55.5);
            var report = new ResultlistReport(null, null);
            report.Refresh += (s, e) => ((ResultlistReport)s).Class = klasse;
            report.Process(OutputTypes.Preview);

            var items = ((DataProviderCollection)report.LL.DataSource).Single().Items.Cast<object>();
            object Get(object item, string name) => item.GetType().GetProperty(name).GetValue(item);
            var rider1 = items.Single(i => (int)Get(i, "Bib") == 1);
            Assert.Equal(new object[] { true, "4.00", "60.00", "Classified" },
                new[] { "Round1Completed", "Round1PointsOrFaults", "Round1Runtime", "Round1State" }.Select(n => Get(rider1, n)));
            Assert.Equal(new object[] { false, "", "", "" },
                new[] { "Round2Completed", "Round2PointsOrFaults", "Round2Runtime", "Round2State" }.Select(n => Get(rider1, n)));
            Assert.Equal("55.50", Get(items.Single(i => (int)Get(i, "Bib") == 2), "Round2Runtime"));
            Assert.All(items, i => Assert.Equal(new object[] { false, "" }, new[] { Get(i, "Round3Completed"), Get(i, "Round5Runtime") }));
        }

        [Fact]
        public void NoClassSelectedCancelsTheRunBeforeTheEngine()
        {
            RankedClass();
            var report = new TeamResultlistReport(null, null);
            report.Refresh += (s, e) => e.Cancel = true;
            report.Process(OutputTypes.ExportPdf);
            Assert.Null(report.LL);
            Assert.Empty(Directory.GetFiles(folder, "*.pdf"));
        }

        [Fact]
        public void VisibleBasicColumnsAndWidthsFromTheReportSettings()
        {
            var settings = new ReportSettings();
            Assert.Equal(new[] { "Bib:2", "Name:4", "Nation:2", "Club:4", "YearOfBirth:1" },
                settings.VisibleBasicColumns.Select(c => c.Type + ":" + c.Width));
            // A hidden column shown takes its place in the settings' order; rank and time never count.
            settings.Columns.Single(c => c.Type == ColumnSettings.Types.Team).Visible = true;
            settings.Columns.Single(c => c.Type == ColumnSettings.Types.Name).Visible = false;
            Assert.Equal(new[] { "Bib", "Nation", "Club", "Team", "YearOfBirth" },
                settings.VisibleBasicColumns.Select(c => c.Type.ToString()));
            Assert.True(settings.Columns.Single(c => c.Type == ColumnSettings.Types.Rank).Visible);
        }
    }
}
