/*
 * Writes one class's results to an Excel sheet laid out for the Spanish federation, addressing
 * cells by A1-style references. Export keeps only the rounds that have a start list. It writes a
 * label/value block in A1:B4, the round names on row 11 and the column titles on row 12, then one
 * row per result-list entry from row 13. Each row is filled by the round-loop overload, which
 * gives every kept round a two-column slot starting at J and passes ridden rounds to the cell
 * writer. Finally the columns are auto-sized and the book is saved.
 */
using C1.WPF.Excel;
using evdaro.Assorted;
using ShowJumping.Timing.Competition;
using System.Linq;
using System;

namespace ShowJumping.Timing.Export
{
    public class SpanishFederationExport : BaseExport
    {
        /// <summary>
        /// Stored for the Rand helpers, which return shuffled values in demo mode.
        /// </summary>
        private readonly bool isDemo;

        public SpanishFederationExport(DatabaseContext database, bool isDemo) : base(database)
        {
            this.isDemo = isDemo;
        }

        public void Export(Competition.Class klasse, string filename)
        {
            // Rounds with an empty start list are dropped, and both the header and the row writer
            // use this same array, so their columns stay aligned.
            Competition.Round[] rounds = klasse.Rounds.Where(p => p.Startlist.Any()).ToList().ToArray();

            C1XLBook workbook = new C1XLBook();
            XLSheet sheet = workbook.Sheets[0];

            // Adding 1 to the char gives the value column, so each label/value pair sits in
            // columns A and B of its row.
            char Collumn = 'A';
            new XLCellRange(sheet, String.Format("{0}1", Collumn)).Value = "Prueba";
            new XLCellRange(sheet, String.Format("{0}1", (char)((int)Collumn + 1))).Value = klasse.Name;
            new XLCellRange(sheet, String.Format("{0}2", Collumn)).Value = "Fecha";
            // Uses the tournament's begin date, not a class date, written as day.month and a
            // four-digit year.
            new XLCellRange(sheet, String.Format("{0}2", (char)((int)Collumn + 1))).Value = database.SelectedTournament.Settings.Begin.ToString("dd.MM.yyyy");
            new XLCellRange(sheet, String.Format("{0}3", Collumn)).Value = "Tipo Prueba";
            new XLCellRange(sheet, String.Format("{0}3", (char)((int)Collumn + 1))).Value = klasse.CompetitionRule;
            new XLCellRange(sheet, String.Format("{0}4", Collumn)).Value = "Numero Orden de Prueba";
            new XLCellRange(sheet, String.Format("{0}4", (char)((int)Collumn + 1))).Value = klasse.Category;

            ///////////////////////////////////////////////////
            //Koppen
            int Row = 11;
            // Round names sit above their score/time pairs: J for the first round, L for the
            // second, and so on. As single chars, eight rounds reach X–Y and stay within the
            // letters.
            Collumn = 'J';
            foreach (Round round in rounds)
            {
                new XLCellRange(sheet, String.Format("{0}{1}", Collumn, Row)).Value = round.Name;
                Collumn = (char)(((int)Collumn) + 2);
            }
            Row = 12;
            Collumn = 'A';
            // The post-increment uses the current letter and then moves to the next, so these 14
            // titles fill A through N.
            new XLCellRange(sheet, String.Format("{0}{1}", Collumn++, Row)).Value = "Rango";
            new XLCellRange(sheet, String.Format("{0}{1}", Collumn++, Row)).Value = "Licencia";
            new XLCellRange(sheet, String.Format("{0}{1}", Collumn++, Row)).Value = "Dorsal";
            new XLCellRange(sheet, String.Format("{0}{1}", Collumn++, Row)).Value = "Jinete";
            new XLCellRange(sheet, String.Format("{0}{1}", Collumn++, Row)).Value = "NB";
            new XLCellRange(sheet, String.Format("{0}{1}", Collumn++, Row)).Value = "Fecha Naci";
            new XLCellRange(sheet, String.Format("{0}{1}", Collumn++, Row)).Value = "Sexo";
            new XLCellRange(sheet, String.Format("{0}{1}", Collumn++, Row)).Value = "Licencia";
            new XLCellRange(sheet, String.Format("{0}{1}", Collumn++, Row)).Value = "Propietario";
            new XLCellRange(sheet, String.Format("{0}{1}", Collumn++, Row)).Value = "Puntos/Faltas";
            new XLCellRange(sheet, String.Format("{0}{1}", Collumn++, Row)).Value = "Tiempo";
            new XLCellRange(sheet, String.Format("{0}{1}", Collumn++, Row)).Value = "Puntos/Faltas";
            new XLCellRange(sheet, String.Format("{0}{1}", Collumn++, Row)).Value = "Tiempo";
            new XLCellRange(sheet, String.Format("{0}{1}", Collumn++, Row)).Value = "Pais";
            ///////////////////////////////////////////////////

            Row = 13;
            foreach (var start in klasse.Resultlist)
            {
                // Rows follow the order of the result list.
                Export(sheet, rounds, Row++, start);
            }

            sheet.AutoSizeColumns();
            workbook.Save(filename);
        }

        /// <summary>
        /// Walks the same rounds array as the header, starting at J, so each pair lands under its
        /// round name.
        /// </summary>
        private void Export(XLSheet worksheet, Competition.Round[] rounds, int Row, ClassCompetitor start)
        {
            char Collumn = 'J';
            foreach (Round round in rounds)
            {
                Competition.RoundCompetitor competitor = start.GetRound(round);
                if (competitor != null)
                    Export(worksheet, Row, Collumn, competitor);

                // The column moves by two even when the competitor has no entry for the round,
                // leaving that slot empty so later rounds stay under their headers.
                Collumn++;
                Collumn++;
            }
        }

        /// <summary>
        /// Collumn is a value parameter, so the increments here do not move the caller's position.
        /// </summary>
        private void Export(XLSheet worksheet, int Row, char Collumn, Competition.RoundCompetitor competitor)
        {
            // For any status other than Normal, the score cell is cleared and the status code goes
            // in the time column, so a withdrawn ride shows NC there.
            if (competitor.Status != RoundCompetitorStatus.Normal)
            {
                new XLCellRange(worksheet, String.Format("{0}{1}", Collumn++, Row)).Value = "";
                new XLCellRange(worksheet, String.Format("{0}{1}", Collumn++, Row)).Value = ConvertStatus(competitor.Status);
                return;
            }

            // Table B writes 0 and then TotalScore. Other tables write points or faults and then
            // the runtime in seconds.
            if (competitor.Round.Settings.Table == Tables.B)
            {
                new XLCellRange(worksheet, String.Format("{0}{1}", Collumn++, Row)).Value = 0;
                new XLCellRange(worksheet, String.Format("{0}{1}", Collumn++, Row)).Value = competitor?.TotalScore;
            }
            else
            {
                new XLCellRange(worksheet, String.Format("{0}{1}", Collumn++, Row)).Value = competitor?.TotalPointsOrFaults;
                new XLCellRange(worksheet, String.Format("{0}{1}", Collumn++, Row)).Value = competitor?.Runtime.TotalSeconds;
            }
        }

        #region Helper
        /// <summary>
        /// Maps a status to the code shown: NC for three refusals or a withdrawal, EL for three
        /// run-bys and CAIDA for either fall. Anything else, Normal included, gives an empty
        /// string.
        /// </summary>
        private object ConvertStatus(RoundCompetitorStatus roundCompetitorStatus)
        {
            switch (roundCompetitorStatus)
            {
                case RoundCompetitorStatus._3Refusal:
                    return "NC";
                case RoundCompetitorStatus._3Runby:
                    return "EL";
                case RoundCompetitorStatus.HorsefalOrFall:
                    return "CAIDA";
                case RoundCompetitorStatus.RiderfalOrFall:
                    return "CAIDA";
                case RoundCompetitorStatus.Withdrawn:
                    return "NC";
            }

            return "";
        }

        /// <summary>
        /// Returns the text unchanged unless isDemo is set, in which case Shuffle's result is
        /// returned.
        /// </summary>
        private string Rand(string s)
        {
            if (!isDemo)
                return s;

            return s.Shuffle();
        }

        /// <summary>
        /// The numeric variant sends the decimal text through Shuffle and parses it back with
        /// int.Parse.
        /// </summary>
        private int Rand(int s)
        {
            if (!isDemo)
                return s;

            return int.Parse(s.ToString().Shuffle());
        }
        #endregion
    }
}
