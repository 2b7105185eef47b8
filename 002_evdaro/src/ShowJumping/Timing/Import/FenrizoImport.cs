/*
 * Loads the first worksheet of an Excel file into a given round, creating or updating the round's
 * start list entries and the tournament's horses and riders. Import loads the book and passes each
 * row except row 0 to ImportRow. ImportRow finds the competitor by bib, the horse by head number
 * and the rider by code. When nothing matches, it adds a new record, then overwrites the record's
 * fields from fixed column positions.
 */
namespace ShowJumping.Timing.Import
{
    using System;
    using System.Linq;
    using C1.WPF.Excel;
    using evdaro.Assorted;
    using Competition;
    using ShowJumping.Exchange.Localization;

    public class FenrizoImport : BaseImport
    {
        public FenrizoImport(DatabaseContext database)
            : base(database)
        {
        }

        public void Import(string fileName, Round selectedRound)
        {
            C1XLBook book = new C1XLBook();
            try
            {
                book.Load(fileName);
            }
            catch (Exception) //e.g. xls files with xlsx extension
            {
                // Only a failure of the default load reaches this retry; if the Xls load also
                // throws, the exception leaves Import.
                book.Load(fileName, FileFormat.Xls);
            }
            XLSheet sheet = book.Sheets[0];
            for (int i = 1; i < sheet.Rows.Count; i++)
            {
                ImportRow(sheet, i, selectedRound);
            }
        }

        private void ImportRow(XLSheet sheet, int row, Round round)
        {
            // These class-wide numbers are rewritten on every row, so the values from the last row
            // remain.
            round.Class.CompetitionNrString = ExcelHelper.GetString(sheet[row, 3]);
            round.Class.DepartementNrString = ExcelHelper.GetString(sheet[row, 4]);
            int bib = ExcelHelper.GetInt(sheet[row, 0]);
            RoundCompetitor rc = round.OriginalStartlist.FirstOrDefault(a => a.Bib == bib);
            if (rc == null)
            {
                rc = new RoundCompetitor();
                rc.Round = round;
                // Team and Stafette classes name a new competitor's team from the last two digits
                // of the bib, e.g. bib 1203 gives "Team 3".
                if (round.Class.Settings.Type == ClassTypes.Team || round.Class.Settings.Type == ClassTypes.Stafette)
                {
                    rc.Team = string.Format("Team {0}", (bib % 100));
                }
                round.OriginalStartlist.Add(rc);
            }
            rc.Bib = bib;
            int startPosition = ExcelHelper.GetInt(sheet[row, 24]);
            rc.StartPosition = startPosition;
            string horsename = ExcelHelper.GetString(sheet[row, 1]);
            string headnr = ExcelHelper.GetString(sheet[row, 7]);
            // A head number of "----" switches the lookup to the first horse named
            // Strings.HorseName; any other value matches by head number. The matched horse then
            // takes this row's head number and name.
            Horse horse = round.Class.Tournament.Horses.FirstOrDefault(a => (headnr == "----") ? a.Name == Strings.HorseName : a.HeadNr == headnr);
            if (horse == null)
            {
                horse = new Horse();
                round.Class.Tournament.Horses.Add(horse);
            }
            horse.HeadNr = headnr;
            horse.Name = horsename;
            horse.Descendant = ExcelHelper.GetString(sheet[row, 8]);
            rc.Horse = horse;
            string rider = ExcelHelper.GetString(sheet[row, 2]);
            string firstname = "";
            string surname = "";
            // Text before the first ", " (or else the first space) becomes firstname, e.g. "A, B"
            // gives firstname "A" and surname "B"; a single word becomes the surname with an empty
            // firstname.
            int pos = rider.IndexOf(", ");
            if (pos >= 0)
            {
                firstname = rider.Substring(0, pos);
                surname = rider.Substring(pos + 2);
            }
            else
            {
                pos = rider.IndexOf(" ");
                if (pos >= 0)
                {
                    firstname = rider.Substring(0, pos);
                    surname = rider.Substring(pos + 1);
                }
                else
                {
                    firstname = "";
                    surname = rider;
                }
            }
            string code = ExcelHelper.GetString(sheet[row, 6]);
            // A code of "-" matches the rider by full name, ignoring case; any other code matches
            // by code.
            Rider r = round.Class.Tournament.Riders.FirstOrDefault(a => (code == "-") ? String.Equals(firstname + " " + surname, a.Firstname + " " + a.Lastname, StringComparison.CurrentCultureIgnoreCase) : a.Code == code);
            if (r == null)
            {
                r = new Rider();
                round.Class.Tournament.Riders.Add(r);
            }
            r.Code = code;
            // Names are replaced only when they differ beyond case, so an existing rider keeps its
            // stored capitalisation.
            if (!String.Equals(firstname + " " + surname, r.Firstname + " " + r.Lastname, StringComparison.CurrentCultureIgnoreCase))
            {
                r.Lastname = surname;
                r.Firstname = firstname;
            }
            r.License = r.Code;
            rc.Rider = r;
            string outOfCompetition = ExcelHelper.GetString(sheet[row, 22]);
            // Only the exact text "KH" in column 22 sets the flag; any other value clears it.
            rc.OutOfCompetition = (outOfCompetition == "KH");
        }
    }
}
