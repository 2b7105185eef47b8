/*
 * Runs each importer the way the classes window does and checks the classes, rounds, riders,
 * horses and entries it writes into a fresh database from Files.OpenDatabase. The TVS tests write
 * semicolon text files through Tvs. The Fenrizo and Tallalio tests build spreadsheets and hand
 * each importer a round from NewRound to fill. The Ride test writes a whole event to XML and reads
 * it back. Repeated imports check that a class is matched again rather than duplicated, and that
 * an entry missing from the new data is removed from the start list.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using evdaro.Serialization;
using ShowJumping.Timing.Competition;
using ShowJumping.Timing.Import;
using Xunit;
using Exchange = ShowJumping.Timing.Exchange;

namespace ShowJumping.Timing.Tests.ImportExport
{
    /// <summary>Start lists into classes the way ClassesWindow calls the importers.</summary>
    public class ImportTests
    {
        /// <summary>
        /// The first assertion ties the second field to TournamentNr 42, the third to the name and
        /// the fourth to Settings.Begin.
        /// </summary>
        const string Tournament = "1;42;Spring Show;20260501;20260503;B";
        /// <summary>
        /// The assertions read the second field as CompetitionNr 3, the third as DepartementNr 1,
        /// the fifth as the class name and the last as the paragraph "D". Importing this line again
        /// finds the same class instead of adding one.
        /// </summary>
        const string ClassLine = "L;3;1;02.05.2026;Springprüfung Kl. L;L;D";

        /// <summary>
        /// Each call writes a new temporary file in code page 1252, so names such as "Müller" are
        /// stored as bytes of that code page, and the assertions expect them back unchanged.
        /// </summary>
        static string Tvs(params string[] lines)
        {
            var file = Files.Temp(".txt");
            File.WriteAllLines(file, lines, Encoding.GetEncoding(1252));
            return file;
        }

        [Fact]
        public void TvsStartlistMakesTheClassRidersHorsesAndEntries()
        {
            var db = Files.OpenDatabase();
            // In the S lines the rider is "Lastname,Firstname", and the last field becomes the
            // licence ("L-11"). An empty club field yields "", not null.
            var file = Tvs(Tournament, ClassLine,
                "S;7;DE123;Quintus;R1;Müller,Anna;RFV Nord;NRW;;Y;;L-11",
                "S;9;DE456;Barolo;R2;Schmidt,Ben;;;;;;");
            new TvsImport(db).Import(new[] { file });

            var klasse = db.SelectedTournament.Classes.Single();
            Assert.Equal((42, "Spring Show", new DateTime(2026, 5, 1)), (db.SelectedTournament.Settings.TournamentNr, db.SelectedTournament.Settings.Name, db.SelectedTournament.Settings.Begin));
            Assert.Equal((3, 1, "Springprüfung Kl. L", "D"), (klasse.CompetitionNr, klasse.DepartementNr, klasse.Name, klasse.Settings.Paragraph));
            var entries = klasse.Rounds[0].OriginalStartlist;
            // StartPosition follows the order of the lines in the file: bib 7 gets 1 and bib 9
            // gets 2.
            Assert.Equal(new[] { "7:1:Quintus:DE123:Müller/Anna", "9:2:Barolo:DE456:Schmidt/Ben" },
                entries.Select(e => $"{e.Bib}:{e.StartPosition}:{e.Horse.Name}:{e.Horse.HeadNr}:{e.Rider.Lastname}/{e.Rider.Firstname}"));
            Assert.Equal(("RFV Nord", "L-11", ""), (entries[0].Rider.Club, entries[0].Rider.License, entries[1].Rider.Club));
            // Only two riders are created, because each S line carries a distinct rider.
            Assert.Equal(2, db.SelectedTournament.Riders.Count);

            // the same class line again: the class is found, a rider left out of the file leaves the start list
            new TvsImport(db).Import(new[] { Tvs(Tournament, ClassLine, "S;9;DE456;Barolo;R2;Schmidt,Ben;;;;;;") });
            // The file holds only bib 9, so bib 7 is removed from OriginalStartlist while the
            // class is found again.
            Assert.Equal(9, db.SelectedTournament.Classes.Single().Rounds[0].OriginalStartlist.Single().Bib);
            // NameAndNumber puts "CompetitionNr.DepartementNr" in front of the name, giving "3.1"
            // from 3 and 1.
            Assert.Equal("3.1 Springprüfung Kl. L", klasse.NameAndNumber);

            // saved and reopened: the class keeps its number and its entry
            db.SaveChanges();
            db.Dispose();
            // The database is reopened from its file, so the following asserts read stored values,
            // not the objects still in memory.
            var reopened = DatabaseJobsTests.Open(db.Filename);
            klasse = reopened.SelectedTournament.Classes.Single();
            Assert.Equal(("3.1 Springprüfung Kl. L", 3, 1), (klasse.NameAndNumber, klasse.CompetitionNr, klasse.DepartementNr));
            Assert.Equal(9, klasse.Rounds[0].OriginalStartlist.Single().Bib);

            // with a second class after it in the file, a rider left out still leaves the first class
            new TvsImport(reopened).Import(new[] { Tvs(Tournament, ClassLine, "S;9;DE456;Barolo;R2;Schmidt,Ben;;;;;;", "S;7;DE123;Quintus;R1;Müller,Anna;;;;;;", "L;4;1;02.05.2026;Zeitspringen;L;D") });
            // Here bib 7 is missing from the class 3 block while class 4 still follows in the
            // file. The removal must still apply to class 3, leaving only bib 9.
            new TvsImport(reopened).Import(new[] { Tvs(Tournament, ClassLine, "S;9;DE456;Barolo;R2;Schmidt,Ben;;;;;;", "L;4;1;02.05.2026;Zeitspringen;L;D") });
            Assert.Equal(9, klasse.Rounds[0].OriginalStartlist.Single().Bib);
            reopened.Dispose();
        }

        [Fact]
        public void TvsLineWithoutTheCommaInTheRiderNameStopsTheImport()
        {
            var db = Files.OpenDatabase();
            var file = Tvs(Tournament, ClassLine, "S;7;DE123;Quintus;R1;Anna Müller;;;;;;");
            // The rider name has no comma, so the whole import fails with
            // ArgumentOutOfRangeException rather than skipping the line.
            Assert.Throws<ArgumentOutOfRangeException>(() => new TvsImport(db).Import(new[] { file }));
            db.Dispose();
        }

        /// <summary>
        /// The sheet importers take a round instead of creating a class. This builds a class with
        /// one round at Position 1, linked in both directions, and leaves CompetitionNr unset so
        /// the tests can see what the sheet sets.
        /// </summary>
        static Round NewRound(DatabaseContext db)
        {
            var klasse = new Class { Tournament = db.SelectedTournament, Name = "Class" };
            db.SelectedTournament.Classes.Add(klasse);
            var round = new Round { Class = klasse, Position = 1 };
            klasse.Rounds.Add(round);
            return round;
        }

        [Fact]
        public void FenrizoSheetFillsTheRound()
        {
            var db = Files.OpenDatabase();
            var round = NewRound(db);
            // Column 0 is the bib, 1 the horse, 2 the rider, 3 the competition number, 6 the
            // licence, 7 the head number, 8 the descent and 24 the start position. Row 2 has "KH"
            // in column 22 and ends up OutOfCompetition.
            var row1 = new object[25]; var row2 = new object[25];
            (row1[0], row1[1], row1[2], row1[3], row1[4], row1[6], row1[7], row1[8], row1[24]) = (12.0, "Quintus", "Anna Müller", "3", "1", "R1", "DE123", "by Quidam", 2.0);
            (row2[0], row2[1], row2[2], row2[3], row2[6], row2[7], row2[22], row2[24]) = (15.0, "Barolo", "Ben", "3", "R2", "DE456", "KH", 1.0);
            // an .xls file under the .xlsx name: the import loads it again as .xls
            var xls = Files.Sheet(Files.Temp(".xls"), new object[] { "Nr" }, row1, row2);
            var file = Path.ChangeExtension(xls, ".xlsx");
            File.Move(xls, file);
            new FenrizoImport(db).Import(file, round);

            // The text "3" from column 3 is kept as CompetitionNrString and parsed into
            // CompetitionNr 3.
            Assert.Equal(("3", 3), (round.Class.CompetitionNrString, round.Class.CompetitionNr));
            var entries = round.OriginalStartlist;
            // Start positions come from column 24: bib 12 has 2.0 and becomes 2, bib 15 has 1.0
            // and becomes 1. "Anna Müller" is split at the space into Anna/Müller, while the
            // single word "Ben" leaves the first name empty.
            Assert.Equal(new[] { "12:2:Quintus:DE123:by Quidam:Anna/Müller:R1:False", "15:1:Barolo:DE456::/Ben:R2:True" },
                entries.Select(e => $"{e.Bib}:{e.StartPosition}:{e.Horse.Name}:{e.Horse.HeadNr}:{e.Horse.Descendant}:{e.Rider.Firstname}/{e.Rider.Lastname}:{e.Rider.License}:{e.OutOfCompetition}"));
            db.Dispose();
        }

        [Fact]
        public void TallalioSheetFillsTheRoundAndSkipsRowsWithoutBib()
        {
            var db = Files.OpenDatabase();
            var round = NewRound(db);
            // Column 22 becomes RideId (501). In "Anna Maria Müller/RFV Nord" the text after the
            // slash is not part of the name: the first word is the first name and the rest, "Maria
            // Müller", the last name. The expected StartPosition equals the bib, 5.
            var row = new object[23];
            (row[0], row[1], row[2], row[3], row[6], row[7], row[22]) = (5.0, "Quintus", "Anna Maria Müller/RFV Nord", "4", "R1", "DE123", 501.0);
            // The second row has a null bib and only a horse text, so it produces no entry.
            var file = Files.Sheet(Files.Temp(".xlsx"), new object[] { "Nr" }, row, new object[] { null, "no bib" });
            new TallalioImport(db).Import(file, round);

            var entry = round.OriginalStartlist.Single();
            Assert.Equal("5:5:501:Quintus:DE123:Anna/Maria Müller:R1",
                $"{entry.Bib}:{entry.StartPosition}:{entry.RideId}:{entry.Horse.Name}:{entry.Horse.HeadNr}:{entry.Rider.Firstname}/{entry.Rider.Lastname}:{entry.Rider.License}");
            // the row without a bib leaves the competition number of the rows before it
            Assert.Equal("4", round.Class.CompetitionNrString);

            // a rider name of one word is the last name
            var oneWord = NewRound(db);
            (row[2], row[6]) = ("Ben", "R2");
            // The same row array is reused with a one-word rider and a new round, so only the name
            // handling differs.
            new TallalioImport(db).Import(Files.Sheet(Files.Temp(".xlsx"), new object[] { "Nr" }, row), oneWord);
            Assert.Equal("/Ben", $"{oneWord.OriginalStartlist.Single().Rider.Firstname}/{oneWord.OriginalStartlist.Single().Rider.Lastname}");
            db.Dispose();
        }

        /// <summary>
        /// Riders and horses get Ride ids offset by 100 and 200 from the entry id, so each object
        /// in the event has its own id. The bib is also used as the start position.
        /// </summary>
        static Exchange.Entry Entry(int id, int bib, string lastname) => new Exchange.Entry
        {
            RideId = id, Bib = bib, StartPosition = bib,
            Rider = new Exchange.Rider { RideId = 100 + id, Lastname = lastname, Firstname = "F", Nation = "AUT" },
            Horse = new Exchange.Horse { RideId = 200 + id, Name = "Horse" + bib, HeadNr = "H" + bib },
        };

        [Fact]
        public void RideCompetitionBecomesAClassWithItsRoundsAndEntries()
        {
            var db = Files.OpenDatabase();
            var competition = new Exchange.Competition { RideId = 77, Name = "Grand Prix", CompetitionNr = 5 };
            competition.Rounds.Add(new Exchange.Round { RideId = 1, Name = "Round 1" });
            competition.Rounds.Add(new Exchange.Round { RideId = 2, Name = "Jump-off" });
            competition.Entries.AddRange(new[] { Entry(11, 4, "Adler"), Entry(12, 8, "Berger") });
            // an .ejg file holds a whole event, read as ClassesWindow reads it
            var file = Files.Temp(".ejg");
            XmlSerialization.ToXml(new Exchange.Event { Competitions = { competition } }, file);
            // The event goes through XML and back before the import, so the test covers what
            // survives serialization.
            new RideImport(db).Import(XmlSerialization.FromXml<Exchange.Event>(file));

            var klasse = db.SelectedTournament.Classes.Single();
            // The competition's Ride id 77 is stored on the class. The next import matches on it.
            Assert.Equal(("Grand Prix", 5, 77), (klasse.Name, klasse.CompetitionNr, klasse.RideId));
            Assert.Equal(new[] { "Round 1", "Jump-off" }, klasse.Rounds.Select(r => r.Name));
            // The order of the start list follows the entries' start positions, 4 then 8.
            Assert.Equal(new[] { "4:Adler:Horse4", "8:Berger:Horse8" }, klasse.Rounds[0].Startlist.Select(s => $"{s.Bib}:{s.Rider.Lastname}:{s.Horse.Name}"));

            // the same competition again: matched by its Ride id; an entry no longer sent leaves the start list
            competition.Entries.RemoveAt(0);
            competition.Entries[0].Rider.Lastname = "Berger-Lang";
            // This overload takes a single competition. Because its Ride id is still 77, the class
            // is updated: one class remains, bib 4 is removed and the changed last name is applied
            // to bib 8.
            new RideImport(db).Import(competition);
            Assert.Equal("8:Berger-Lang", db.SelectedTournament.Classes.Single().Rounds[0].Startlist.Select(s => $"{s.Bib}:{s.Rider.Lastname}").Single());
            db.Dispose();
        }
    }
}
