/*
 * Imports entry files of semicolon-separated records, read in Windows code page 1252, into the
 * selected tournament. The first field of each line picks the record: "1" updates the tournament
 * header, "L" starts a class and "S" adds a starter to that class's first round, while other
 * record types are skipped. Records must come in that order, because ReadClass needs the
 * tournament from a "1" line and ReadStartlist needs the class from an "L" line. The fields
 * posInStartlist and bibsInFile carry per-class state between ReadClass, ReadStartlist and
 * FilterStartlist, and are reset at each "L" line. Re-importing updates existing classes,
 * competitors, horses and riders found by their keys instead of adding duplicates.
 */
using evdaro.Competition;
using ShowJumping.Timing.Competition;
using ShowJumping.Timing.Exchange;
using ShowJumping.Timing.RuleTemplates.Oeps;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text;
using System.Windows;
using Horse = ShowJumping.Timing.Competition.Horse;
using Rider = ShowJumping.Timing.Competition.Rider;
using Round = ShowJumping.Timing.Competition.Round;

namespace ShowJumping.Timing.Import
{
    // Matching the bibs and startpositions gets weird! because there are two import options: one file,
    // or multiple (one per class)
    // 1. Each class has its own list with bibs starting on 1
    // 2. One tournament, with big variety of classes. Bibs start also to 1, but are different per class
    // (2a) All within one tournament choose original startlist for the import, (2b) multiple per tournament, one per class
    // So, if a deletion or resort is done, only the bibs for that class are shown in the import or in the startlist to start with
    public class TvsImport : BaseImport
    {
        /// <summary>
        /// Start position given to the next "S" line; ReadClass resets it to 1.
        /// </summary>
        private int posInStartlist;
        private string[] separator = new[] { ";" };
        /// <summary>
        /// Bibs read from the current class's "S" lines; FilterStartlist keeps only these.
        /// </summary>
        private List<int> bibsInFile = new List<int>();

        public TvsImport(DatabaseContext database) : base(database)
        {
        }

        /// <summary>
        /// Files are imported one after another; the per-class fields are not cleared between
        /// files, but each file's first "L" line resets them.
        /// </summary>
        public void Import(string[] filenames)
        {
            foreach (string filename in filenames)
            {
                ImportByFilename(filename);
            }
        }

        private void ImportByFilename(string filename)
        {
            // Both locals are per file, so an "L" line before any "1" line, or an "S" line before
            // any "L" line, meets null and throws.
            Tournament tournament = null;
            ShowJumping.Timing.Competition.Class klasse = null;

            using (StreamReader file = new StreamReader(filename, Encoding.GetEncoding(1252)))
            {
                string line;
                while ((line = file.ReadLine()) != null)
                {
                    // Fields are not trimmed here, so the record type in parts[0] must match
                    // exactly; a blank line gives a single empty field and matches no case.
                    string[] parts = line.Split(separator, StringSplitOptions.None);
                    if (parts.Length == 0) continue;

                    switch (parts[0])
                    {
                        case "1":
                            tournament = ReadTournament(line, parts);
                            break;

                        case "L":
                            // The previous class must be filtered before ReadClass clears
                            // bibsInFile for the new one.
                            if (klasse != null) FilterStartlist(klasse);
                            klasse = ReadClass(line, parts, tournament);
                            break;

                        case "S":
                            ReadStartlist(line, parts, klasse);
                            break;
                    }
                }

                // After the whole file is read, the last class is filtered too; earlier classes
                // are filtered when the next "L" line is read. This throws if the file had no "L"
                // line.
                FilterStartlist(klasse);
            }
        }

        /// <summary>
        /// Only competitors whose bib appeared in the class's "S" lines are kept in its first
        /// round, so entries dropped from the entry file disappear on re-import. bibsInFile is
        /// cleared per class, so each class is filtered against its own bibs.
        /// </summary>
        private void FilterStartlist(ShowJumping.Timing.Competition.Class klasse)
        {
            var round = klasse.Rounds.FirstOrDefault();
            // Example: if the first round held bibs 1 to 5 and the file listed 1, 2 and 4, the
            // entries for 3 and 5 are dropped. The lazy Where is enumerated into a new collection,
            // which replaces the old one.
            var filteredList = round.OriginalStartlist.Where(x => bibsInFile.Contains(x.Bib));
            round.OriginalStartlist = new ObservableCollection<RoundCompetitor>(filteredList);
        }

        private Tournament ReadTournament(string line, string[] parts)
        {
            // Header fields are written into the currently selected tournament rather than a new
            // one; parts[1] to parts[5] are tournament number, name, begin, end and category.
            Tournament tournament = database.SelectedTournament;
            
            tournament.Settings.TvsImportLine = line;
            tournament.Settings.TournamentNr = int.Parse(parts[1].Trim());
            tournament.Settings.Name = parts[2].Trim();
            // Dates are parsed untrimmed with the exact pattern yyyyMMdd, so any other shape or
            // any padding throws FormatException.
            tournament.Settings.Begin = DateTime.ParseExact(parts[3], "yyyyMMdd", CultureInfo.InvariantCulture);
            tournament.Settings.End = DateTime.ParseExact(parts[4], "yyyyMMdd", CultureInfo.InvariantCulture);
            tournament.Settings.Category = parts[5].Trim();

            return tournament;
        }

        private ShowJumping.Timing.Competition.Class ReadClass(string line, string[] parts, Tournament tournament)
        {
            // A class is matched by the whole raw "L" line stored on it, so an identical line on
            // re-import reuses the class, while any changed field creates a new one.
            var kClass = tournament.Classes.FirstOrDefault(x => x.Settings.TvsImportLine == line);
            // Resetting the per-class state here makes the "S" lines that follow number from 1 and
            // be filtered only against this class's bibs.
            bibsInFile.Clear();
            posInStartlist = 1;
            if (kClass == null)
            {
                kClass = new ShowJumping.Timing.Competition.Class();
                kClass.Tournament = tournament;
                tournament.Classes.Add(kClass);

                // A new class gets one round at once, because ReadStartlist and FilterStartlist
                // both use the first round.
                Round round = new Round();
                round.Class = kClass;
                kClass.Rounds.Add(round);
            }

            var name = parts[4].Trim();
            var paragraph = parts[6].Trim();

            // Called before the settings below are assigned; for a class whose Id is not 0 it
            // changes nothing.
            SetClassType(kClass, name, paragraph);

            kClass.Settings.TvsImportLine = line;
            kClass.CompetitionNrString = parts[1].Trim();
            kClass.DepartementNrString = parts[2].Trim();
            // The class date uses a day.month.year pattern with dots, unlike the tournament dates.
            kClass.Settings.Date = DateTime.ParseExact(parts[3], "dd.MM.yyyy", CultureInfo.InvariantCulture);
            kClass.Name = name;
            kClass.Settings.Class = parts[5].Trim();
            kClass.Settings.Paragraph = paragraph;

            return kClass;
        }

        private void ReadStartlist(string line, string[] parts, ShowJumping.Timing.Competition.Class klasse)
        {
            // Starters always go into the first round; a bib already there is updated in place,
            // otherwise a new entry is added.
            var round = klasse.Rounds.FirstOrDefault();

            var bib = int.Parse(parts[1].Trim());
            // A bib listed twice in one class updates the same entry, and the later line's start
            // position wins.
            bibsInFile.Add(bib);
            var roundCompetitor = round.OriginalStartlist.FirstOrDefault(x => x.Bib == bib);
            if( roundCompetitor == null)
            {
                roundCompetitor = new RoundCompetitor();
                roundCompetitor.Round = round;
                round.OriginalStartlist.Add(roundCompetitor);
            }

            roundCompetitor.Bib = bib;
            // Start order follows line order in the file: the third "S" line after an "L" line
            // gets position 3.
            roundCompetitor.StartPosition = posInStartlist++;

            var headNr = parts[2].Trim();
            // Horses are shared across the tournament and matched by head number, so a later line
            // with the same head number overwrites the name for every class that uses that horse.
            var horse = klasse.Tournament.Horses.FirstOrDefault(y => y.HeadNr == headNr);
            if (horse == null)
            {
                horse = new Horse();
                klasse.Tournament.Horses.Add(horse);
            }

            horse.HeadNr = headNr;
            horse.Name = parts[3].Trim();
            roundCompetitor.Horse = horse;

            var randomNo = parts[4].Trim();
            // Riders are likewise shared across classes and matched by the code in parts[4].
            var rider = klasse.Tournament.Riders.FirstOrDefault(y => y.Code == randomNo);
            if (rider == null)
            {
                rider = new Rider();
                klasse.Tournament.Riders.Add(rider);
            }

            rider.Code = randomNo;
            string name = parts[5].Trim();
            // The name is split at its first comma into last name before and first name after, so
            // "X,Y" gives X and Y. Text after the comma is not trimmed, and a name without a comma
            // makes Substring throw because IndexOf returns -1.
            rider.Lastname = name.Substring(0, name.IndexOf(","));
            rider.Firstname = name.Substring(name.IndexOf(",") + 1);
            // Fields up to parts[11] are read, so a shorter "S" line throws
            // IndexOutOfRangeException.
            rider.Club = parts[6].Trim();
            rider.State = parts[7].Trim();
            rider.Squad = parts[8].Trim();
            rider.AgeGroup1 = parts[9].Trim();
            rider.AgeGroup2 = parts[10].Trim();
            rider.License = parts[11].Trim();
            roundCompetitor.Rider = rider;
        }

        private void SetClassType(ShowJumping.Timing.Competition.Class klasse, string ruleName, string paragraph)
        {
            // The relay check is a case-sensitive substring match on the class name.
            bool isRelay = ruleName.Contains("Stafette");

            // if type is not set yet, set the competition and the defaultsettings based on the importfile
            if (klasse.Id == 0)
            {
                // competition stays null for "274.13" and for unknown paragraphs, so nothing is
                // imported for them; an unknown paragraph also shows a modal message box, which
                // halts the import until it is closed.
                ShowJumping.Timing.Exchange.Competition competition = null;
                switch (paragraph)
                {
                    case "273":
                    case "274":
                    case "275":
                    case "276":
                        // Paragraph 274 with "Stafette" in the name becomes a relay; the other
                        // listed paragraphs go to TableA, where Enum.Parse turns the numeric
                        // string into the TableAParagraphs value with that number.
                        if (paragraph == "274" && isRelay) competition = new Stafettenspringprüfung(false, 3).ToCompetition();
                        else competition = new TableA((TableAParagraphs)Enum.Parse(typeof(TableAParagraphs), paragraph)).ToCompetition();
                        break;

                    case "D":
                        // "D" is a relay when the name says so, otherwise TableC.
                        if (isRelay) competition = new Stafettenspringprüfung(true, 3).ToCompetition();
                        else competition = new TableC(1).ToCompetition();
                        break;

                    case "274.14":
                        competition = new Stilspringprüfung(Time.FromSeconds(60)).ToCompetition();
                        break;

                    case "273.18":
                        competition = new Einlaufspringprüfung().ToCompetition();
                        break;

                    case "273.19":
                        competition = new Punktespringprüfung(1, 10).ToCompetition();
                        break;

                    case "273.10":
                        competition = new ZweiPhasenspringprüfung().ToCompetition();
                        break;

                    case "274.11":
                        competition = new Risikospringprüfung().ToCompetition();
                        break;

                    case "274.13":
                        break;

                    case "273.14":
                        competition = new Mächtigkeitsspringprüfung().ToCompetition();
                        break;

                    case "273.11":
                    case "274.12":
                        competition = new BarrierenLinienspringprüfung().ToCompetition();
                        break;

                    case "274.16":
                        competition = new Kombinationsspringprüfung().ToCompetition();
                        break;

                    case "274.16.1":
                    case "273.18.2":
                        // The flag passed is true only for "274.16.1".
                        competition = new ZweiUmläufespringprüfung(paragraph == "274.16.1").ToCompetition();
                        break;

                    default:
                        MessageBox.Show("Unknown paragraph: " + paragraph);
                        break;
                }

                if (competition != null)
                {
                    // The competition built above is passed together with the class to
                    // RideImport.Import.
                    RideImport importing = new RideImport(database);
                    importing.Import(competition, klasse);
                }
            }
        }
    }
}
