/*
 * Builds a one-sheet Excel workbook for a class, addressing cells by letter-and-row names. Export
 * writes competition details in columns A and B of rows 8 to 11 and the names of the rounds that
 * have starters across row 11 from column J. It adds fixed column labels in row 12, then one row
 * per result-list entry from row 13 through ExportCompetitor. Finally it auto-sizes the columns
 * and saves. Round data takes two columns per round and is written by ExportRoundCompetitor.
 */
using C1.WPF.Excel;
using evdaro.Assorted;
using ShowJumping.Timing.Competition;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using System.Linq;

namespace ShowJumping.Timing.Export
{
    public partial class SpanishFederationExport : BaseExport
    {
        private bool IsDemo;

        public SpanishFederationExport(DatabaseContext database, bool isDemo)
            :base(database)
        {
            IsDemo = isDemo;
        }

        public void Export(Class klasse, string filename)
        {
            // Only rounds with a non-empty start list get a header, and the same list is passed on
            // for every competitor row so data stays under the right header.
            var rounds = klasse.Rounds.Where(o => o.Startlist.Any()).ToList();
            var book = new C1XLBook();
            var sheet = book.Sheets[0];
            char cname = 'A';

            // An address is the column letter followed by the row number, e.g. 'A' and 11 give
            // "A11"; (char)(cname + 1) is the next letter, B.
            new C1.WPF.Excel.XLCellRange(sheet, "" + cname + "11").Value = "Competition";
            new C1.WPF.Excel.XLCellRange(sheet, "" + (char)(cname + 1) + "11").Value = klasse.Name;
            new C1.WPF.Excel.XLCellRange(sheet, "" + cname + "10").Value = "Date from";
            // The tournament begin date is written as day-month-year text with dashes, not as a
            // date value.
            new C1.WPF.Excel.XLCellRange(sheet, "" + (char)(cname + 1) + "10").Value = database.SelectedTournament.Settings.Begin.ToString("dd-MM-yyyy");
            new C1.WPF.Excel.XLCellRange(sheet, "" + cname + "9").Value = "Competition rules";
            new C1.WPF.Excel.XLCellRange(sheet, "" + (char)(cname + 1) + "9").Value = klasse.CompetitionRule;
            new C1.WPF.Excel.XLCellRange(sheet, "" + cname + "8").Value = "Category";
            new C1.WPF.Excel.XLCellRange(sheet, "" + (char)(cname + 1) + "8").Value = klasse.Category;

            //rounds headers
            int row = 11;
            // Each round name sits above its pair of columns, so three rounds put their names in
            // J, L and N.
            cname = 'J';
            foreach (var round in rounds)
            {
                new C1.WPF.Excel.XLCellRange(sheet, "" + cname + row).Value = round.Name;
                cname++;   //style
                cname++;   //time
            }

            //constants header
            row = 12;
            cname = 'A';
            // The postfix increment uses the current letter and then advances it, so the 14 labels
            // fill A to N.
            new C1.WPF.Excel.XLCellRange(sheet, "" + cname++ + row).Value = "Horse Nr";
            new C1.WPF.Excel.XLCellRange(sheet, "" + cname++ + row).Value = "Horse";
            new C1.WPF.Excel.XLCellRange(sheet, "" + cname++ + row).Value = "Rider";
            new C1.WPF.Excel.XLCellRange(sheet, "" + cname++ + row).Value = "Rider Nr";
            new C1.WPF.Excel.XLCellRange(sheet, "" + cname++ + row).Value = "NIP";
            new C1.WPF.Excel.XLCellRange(sheet, "" + cname++ + row).Value = "Category";
            new C1.WPF.Excel.XLCellRange(sheet, "" + cname++ + row).Value = "Sex";
            new C1.WPF.Excel.XLCellRange(sheet, "" + cname++ + row).Value = "Owner";
            new C1.WPF.Excel.XLCellRange(sheet, "" + cname++ + row).Value = "Breeder";
            new C1.WPF.Excel.XLCellRange(sheet, "" + cname++ + row).Value = "Father";
            new C1.WPF.Excel.XLCellRange(sheet, "" + cname++ + row).Value = "Mother";
            new C1.WPF.Excel.XLCellRange(sheet, "" + cname++ + row).Value = "Father";
            new C1.WPF.Excel.XLCellRange(sheet, "" + cname++ + row).Value = "Mother";
            new C1.WPF.Excel.XLCellRange(sheet, "" + cname++ + row).Value = "Header 14";

            //rounds data
            row = 13;
            foreach (var round in klasse.Resultlist)
            {
                //fill all data
                ExportCompetitor(sheet, rounds, row++, round);
            }
            sheet.AutoSizeColumns();
            book.Save(filename);
        }

        /// <summary>
        /// Walks the rounds in header order from J, advancing two letters per round even when the
        /// competitor has no round competitor for it. This keeps each pair under its round name,
        /// and a missing round leaves both cells empty.
        /// </summary>
        private void ExportRoundCompetitors(XLSheet sheet, List<Round> rounds, int row, ClassCompetitor competitor)
        {
            char colname = 'J';
            foreach (var round in rounds)
            {
                var rc = competitor.GetRound(round);
                if (rc != null)
                {
                    ExportRoundCompetitor(sheet, row, colname, rc);
                }
                colname++;    //style
                colname++;    //time
            }
        }

        /// <summary>
        /// col is a copy, so the increments move only within this pair. A non-zero status leaves
        /// the first cell empty and puts the status text in the second. Table C gives 0 and the
        /// total score; other tables give points or faults and the runtime in seconds.
        /// </summary>
        private void ExportRoundCompetitor(XLSheet sheet, int row, char col, RoundCompetitor competitor)
        {
            if (competitor.Status != 0)
            {
                new C1.WPF.Excel.XLCellRange(sheet, "" + col++ + row).Value = "";
                new C1.WPF.Excel.XLCellRange(sheet, "" + col++ + row).Value = ExportRosonStatus(competitor.Status);
                return;
            }

            if (competitor.Round.Settings.Table == Competition.Tables.TableC)
            {
                new C1.WPF.Excel.XLCellRange(sheet, "" + col++ + row).Value = 0;
                new C1.WPF.Excel.XLCellRange(sheet, "" + col++ + row).Value = competitor?.TotalScore;
            }
            else
            {
                new C1.WPF.Excel.XLCellRange(sheet, "" + col++ + row).Value = competitor?.TotalPointsOrFaults;
                new C1.WPF.Excel.XLCellRange(sheet, "" + col++ + row).Value = competitor?.Runtime.TotalSeconds;
            }
        }

        private string FakeTekst(string tekst)
        {
            if (!IsDemo) return tekst;
            return tekst.Shuffle();
        }

        /// <summary>
        /// In demo mode the number's decimal string goes through Shuffle and is parsed back to an
        /// int.
        /// </summary>
        private int FakeNrs(int tekst)
        {
            if (!IsDemo) return tekst;
            return int.Parse(tekst.ToString().Shuffle());
        }
        
        /// <summary>
        /// Statuses not listed, including Classified, export as an empty string.
        /// </summary>
        private object ExportRosonStatus(RoundCompetitorStatus roundCompetitorStatus)
        {
            switch (roundCompetitorStatus)
            {
                case RoundCompetitorStatus.Withdrawn: return "ret";
                case RoundCompetitorStatus.Eliminated: return "eliminato";
                case RoundCompetitorStatus.Disqualified: return "RIFIUTATO";
                default:
                    return "";
            }
        }
    }
}
