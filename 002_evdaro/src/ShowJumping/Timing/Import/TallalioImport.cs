/*
 * Loads each row after row 0 of an Excel sheet into a given round. For every row with a non-zero
 * bib, it creates or updates the round's competitor, the tournament horse matched by head number
 * and the rider matched by code. It then overwrites their fields from fixed columns.
 */
namespace ShowJumping.Timing.Import
{
    using System;
    using System.Linq;
    using C1.WPF.Excel;
    using evdaro.Assorted;
    using ShowJumping.Timing.Competition;

    /// <summary>
    /// Importiert Turnierdaten über eine Excel-Datei
    /// </summary>
    public class TallalioImport : BaseImport
    {
        /// <summary>
        /// Importiert Turnierdaten
        /// </summary>
        public TallalioImport(DatabaseContext database)
            : base(database)
        {
        }

            /// <summary>
        /// Importiert
        /// </summary>
        public void Import(string fileName, Round selectedRound)
        {
            C1XLBook book = new C1XLBook();
            // There is no retry in another format; a load failure propagates to the caller.
            book.Load(fileName);
            XLSheet sheet = book.Sheets[0];
            for (int i = 1; i < sheet.Rows.Count; i++)
            {
                ImportRow(sheet, i, selectedRound);
            }
        }

        private void ImportRow(XLSheet sheet, int row, Round round)
        {
            int bib = ExcelHelper.GetInt(sheet[row, 0]);
            // Rows whose bib reads as 0, such as blank rows, are skipped before any field is
            // written.
            if (bib == 0) return;
            // Competition and department numbers are written from every row with a bib, so the
            // last such row sets them.
            round.Class.CompetitionNrString = ExcelHelper.GetString(sheet[row, 3]);
            round.Class.DepartementNrString = ExcelHelper.GetString(sheet[row, 4]);
            RoundCompetitor rc = round.OriginalStartlist.FirstOrDefault(a => a.Bib == bib);
            if (rc == null)
            {
                rc = new RoundCompetitor();
                rc.Round = round;
                round.OriginalStartlist.Add(rc);
            }
            rc.Bib = bib;
            // The start order follows the bib, e.g. bib 12 gets start position 12.
            rc.StartPosition = bib;
            rc.RideId = ExcelHelper.GetInt(sheet[row, 22].Value);
            string headnr = ExcelHelper.GetString(sheet[row, 7]);
            Horse horse = round.Class.Tournament.Horses.FirstOrDefault(a => a.HeadNr == headnr);
            if (horse == null)
            {
                horse = new Horse();
                round.Class.Tournament.Horses.Add(horse);
            }
            horse.HeadNr = headnr;
            horse.Name = ExcelHelper.GetString(sheet[row, 1]);
            horse.Descendant = ExcelHelper.GetString(sheet[row, 8]);
            rc.Horse = horse;
            string code = ExcelHelper.GetString(sheet[row, 6]);
            Rider rider = round.Class.Tournament.Riders.FirstOrDefault(a => a.Code == code);
            if (rider == null)
            {
                rider = new Rider();
                round.Class.Tournament.Riders.Add(rider);
            }
            rider.Code = code;
            string s = ExcelHelper.GetString(sheet[row, 2]);
            // The name splits at the first space: "First Last" gives "First" and "Last". With no
            // space, IndexOf returns -1, so firstname is empty and lastname takes the whole text.
            rider.Firstname = s.Substring(0, Math.Max(0, s.IndexOf(" ")));
            rider.Lastname = s.Substring(s.IndexOf(" ") + 1);
            // The lastname is cut before its first "/", e.g. "Last/X" becomes "Last".
            if (rider.Lastname.Contains("/")) rider.Lastname = rider.Lastname.Substring(0, rider.Lastname.IndexOf("/"));
            rider.License = rider.Code;
            rc.Rider = rider;
        }
    }
}
