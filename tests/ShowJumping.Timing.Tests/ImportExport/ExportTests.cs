/*
 * Exports one ranked class to four federation formats and reads each file back. RankedClass builds
 * the class on a fresh database from Files, with three ranked rides and three non-finishers. Each
 * test passes it to an exporter with isDemo false and checks the rows in rank order, the times and
 * faults, and how each format marks eliminated, retired and withdrawn entries. The last test sets
 * isDemo and checks that the names are scrambled.
 */
using System.IO;
using System.Linq;
using System.Text;
using C1.WPF.Excel;
using ShowJumping.Timing.Competition;
using ShowJumping.Timing.Export;
using Xunit;
using static ShowJumping.Timing.Tests.Model;

namespace ShowJumping.Timing.Tests.ImportExport
{
    /// <summary>
    /// A ranked class out to the federation formats the way TimingTotalResultlistWindow calls the
    /// exporters. isDemo is false where the program has passed its licence check (demo mode, with
    /// the names scrambled, is what it does without one).
    /// </summary>
    public class ExportTests
    {
        // bib 3 first (59 s), bib 1 second (62.5 s), bib 2 third (4 faults); 4 eliminated, 5 retired, 6 withdrawn
        static Class RankedClass(DatabaseContext db)
        {
            // The tournament and class TVS import lines are written verbatim as the first two
            // lines of the TVS file.
            var tournament = db.SelectedTournament;
            tournament.Settings.TournamentNr = 42;
            tournament.Settings.TvsImportLine = "1;42;Spring Show;20260501;20260503;B";
            var klasse = NewClass(tournament, ClassTypes.Standard, Tables.TableA);
            klasse.Name = "Grand Prix";
            klasse.CompetitionNr = 3;
            klasse.DepartementNr = 1;
            klasse.Settings.TvsImportLine = "L;3;1;02.05.2026;Grand Prix;S;D";
            klasse.Rounds[0].Settings.Tiebreaking = Tiebreakings.AgainstTheClock;
            var c = Enumerable.Range(1, 6).Select(bib => Enter(klasse.Rounds[0], bib)).ToArray();
            // Every rider is named Anna with code R plus the bib, and bib 3 gets the accented last
            // name and the long horse name that the tests look for.
            foreach (var e in c) { e.Rider.Firstname = "Anna"; e.Rider.Code = "R" + e.Bib; }
            c[2].Rider.Lastname = "Müller";
            c[2].Horse.Name = "Quintessential Bay Star";
            klasse.Initialize();
            // Bib 3 is clear in 59 s and bib 1 clear in 62.5 s. Bib 2 rides 60 s with 4 faults,
            // which places it third despite being faster than bib 1.
            Ride(c[0], 62.5); Ride(c[1], 60, 4); Ride(c[2], 59);
            c[3].Status = RoundCompetitorStatus.Eliminated;
            c[4].Status = RoundCompetitorStatus.Retired;
            c[5].Status = RoundCompetitorStatus.Withdrawn;
            return klasse;
        }

        /// <summary>
        /// Row and column indexes are zero-based, and the cell values come back as stored, with
        /// numbers read as doubles.
        /// </summary>
        static object[] Row(XLSheet sheet, int row, params int[] columns) => columns.Select(c => sheet[row, c].Value).ToArray();

        [Fact]
        public void TvsTextHoldsTheResultsInRankOrderInWindows1252()
        {
            var db = Files.OpenDatabase();
            var klasse = RankedClass(db);
            var file = Files.Temp(".txt");
            // This checks the exporter's own filename for the class, which the program uses when
            // it saves the file.
            Assert.Equal("U4231.txt", TvsExport.GetFilename(klasse));
            new TvsExport(db, false).Export(klasse, file);

            // The file is read with the Windows-1252 code page, since the exporter writes in that
            // encoding.
            var lines = File.ReadAllLines(file, Encoding.GetEncoding(1252));
            Assert.Equal(new[] { "1;42;Spring Show;20260501;20260503;B", "L;3;1;02.05.2026;Grand Prix;S;D" }, lines.Take(2));
            // Each result line is split on semicolons. Field 0 is U followed by the padded bib,
            // and field 10 is the status code.
            var rows = lines.Skip(2).Select(l => l.Split(';')).ToList();
            // bib, horse, rider (last name first), faults, time, status code (none for a classified ride)
            Assert.Equal("U  3|Quintessential Bay Star|Müller Anna|0.00|59:00|", string.Join("|", rows[0][0], rows[0][2].Trim(), rows[0][4].Trim(), rows[0][8], rows[0][9].Trim(), rows[0][10]));
            // Ranked rides come first in rank order (3, 1, 2) with an empty status, and the three
            // non-finishers all carry code 4.
            Assert.Equal(new[] { "3:", "1:", "2:", "4:4", "5:4", "6:4" }, rows.Select(r => r[0].Substring(1).Trim() + ":" + r[10]));
            Assert.Equal(new[] { "0.00", "0.00", "4.00" }, rows.Take(3).Select(r => r[8]));
            Assert.Contains((byte)0xFC, File.ReadAllBytes(file));   // ü in one byte
            db.Dispose();
        }

        [Fact]
        public void FenrizoSheetHoldsRanksTimesFaultsAndStatuses()
        {
            var db = Files.OpenDatabase();
            var klasse = RankedClass(db);
            var file = Files.Temp(".xlsx");
            new FenrizoExport(db, false).Export(klasse, file);

            var sheet = Files.Read(file);
            // Cell 0,0 holds the header text, so the results start in row 1.
            Assert.Equal("HorseOut", sheet[0, 0].Value);
            // bib, horse, rank, faults, time, status text; withdrawn is flagged in column 23
            Assert.Equal(new object[] { 3.0, "Quintessential Bay Star", 1.0, 0.0, 59.0, "", "" }, Row(sheet, 1, 0, 1, 5, 9, 10, 11, 23));
            Assert.Equal(new object[] { 1.0, 2.0, 0.0, 62.5 }, Row(sheet, 2, 0, 5, 9, 10));
            Assert.Equal(new object[] { 2.0, 3.0, 4.0, 60.0 }, Row(sheet, 3, 0, 5, 9, 10));
            // Eliminated reads ELIM and retired RIT in column 11, while withdrawn leaves column 11
            // empty and is flagged OUT in column 23.
            Assert.Equal(new[] { "4:ELIM:", "5:RIT:", "6::OUT" }, new[] { 4, 5, 6 }.Select(r => $"{sheet[r, 0].Value}:{sheet[r, 11].Value}:{sheet[r, 23].Value}"));
            Assert.Null(sheet[4, 5].Value);   // no rank
            db.Dispose();
        }

        [Fact]
        public void SpanishFederationSheetHoldsRidersAndRoundResults()
        {
            var db = Files.OpenDatabase();
            var klasse = RankedClass(db);
            var file = Files.Temp(".xls");
            new SpanishFederationExport(db, false).Export(klasse, file);

            var sheet = Files.Read(file);
            // Zero-based row 10 is the competition heading with the class name in column 1 and the
            // round name in column 9. The column headings follow in row 11.
            Assert.Equal(new object[] { "Competition", "Grand Prix" }, Row(sheet, 10, 0, 1));
            // Row 12 is the first result row; its bib is text and the J and K values are doubles.
            Assert.Equal(new object[] { klasse.Rounds[0].Name, "Horse Nr" }, Row(sheet, 10, 9).Concat(Row(sheet, 11, 0)));
            // from row 13: head number, horse, rider, rider number; faults and time of the round in J and K
            Assert.Equal(new object[] { "3", "Quintessential Bay Star", "Anna Müller", "R3", 0.0, 59.0 }, Row(sheet, 12, 0, 1, 2, 3, 9, 10));
            Assert.Equal(new object[] { "2", 4.0, 60.0 }, Row(sheet, 14, 0, 9, 10));
            // An eliminated ride has no faults, read as null and shown here as "", and column K
            // holds the status word.
            Assert.Equal(new object[] { "4", "", "eliminato" }, Row(sheet, 15, 0, 9, 10).Select(v => v ?? "").ToArray());
            db.Dispose();
        }

        [Fact]
        public void TallalioSheetHoldsRanksTimesFaultsAndStatusCodes()
        {
            var db = Files.OpenDatabase();
            var klasse = RankedClass(db);
            var file = Files.Temp(".xlsx");
            new TallalioExport(db, false).Export(klasse, file);

            var sheet = Files.Read(file);
            // Column 5 holds the rank, matching the header Rang.
            Assert.Equal(new object[] { "Nr", "Rang" }, Row(sheet, 0, 0, 5));
            // bib, horse, rank, then the first round's faults, time and status from column 9
            Assert.Equal(new object[] { 3.0, "Quintessential Bay Star", 1.0, 0.0, 59.0 }, Row(sheet, 1, 0, 1, 5, 9, 10));
            Assert.Equal(new object[] { 2.0, 3.0, 4.0, 60.0 }, Row(sheet, 3, 0, 5, 9, 10));
            // Eliminated is coded UI, and both retired and withdrawn are coded MU.
            Assert.Equal(new[] { "4:UI", "5:MU", "6:MU" }, new[] { 4, 5, 6 }.Select(r => $"{sheet[r, 0].Value}:{sheet[r, 11].Value}"));
            db.Dispose();
        }

        [Fact]
        public void DemoModeScramblesTheNames()
        {
            var db = Files.OpenDatabase();
            var klasse = RankedClass(db);
            var file = Files.Temp(".xlsx");
            new FenrizoExport(db, true).Export(klasse, file);

            var horse = (string)Files.Read(file)[1, 1].Value;
            // The name must differ from the real one.
            Assert.NotEqual("Quintessential Bay Star", horse);
            // The sorted characters must match, so the name is rearranged and not replaced.
            Assert.Equal("Quintessential Bay Star".OrderBy(ch => ch), horse.OrderBy(ch => ch));
            db.Dispose();
        }
    }
}
