/*
 * Builds a one-sheet Excel workbook of a class's results and saves it to the given path. Export
 * writes a row of 21 labels, then one row per horse: first the out-of-competition starters of the
 * first round, then the result list. Result-list rows get the same leading columns plus round
 * columns in one of three layouts, picked by the class type. Each round in those layouts goes
 * through ExportClassCompetitorRound, which writes a score pair and the status cells in columns 11
 * and 23. In demo mode, text and bib numbers pass through Shuffle before being written.
 */
using C1.WPF.Excel;
using evdaro.Assorted;
using ShowJumping.Timing.Competition;
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace ShowJumping.Timing.Export
{
    public class FenrizoExport : BaseExport
    {
        private bool IsDemo;

        public FenrizoExport(DatabaseContext database, bool isDemo)
            : base(database)
        {
            IsDemo = isDemo;
        }

        public void Export(Class klasse, string filename)
        {
            C1XLBook book = new C1XLBook();
            XLSheet sheet = book.Sheets[0];

            using (StreamWriter stream = new StreamWriter(filename, false, Encoding.GetEncoding(1252)))
            {
                // The labels fill row 0, columns 0 to 20; columns 22 and 23, which the data rows
                // also write, get no label.
                string[] fields = "HorseOut|NomeCavalierpiubravo|Cavaliere|Concorso|Reparto|Standard|stTmGrID|Softcode|IDCavallo|Discendenza|stTmGrIDTama|SecondoCavaliere|SecondoIDCavallo|TerzoCavaliere|TerzoIDCavallo|1categoria|2categoria|3categoria|NOfAngoli|maxMTPogerar|Codice di avviamento".Split(new string[] { "|" }, StringSplitOptions.None);
                for (int i = 0; i < fields.Length; i++)
                {
                    sheet[0, i].Value = fields[i];
                }

                int row = 1;

                // Holds the round competitor of each horse already written, so a horse gets at
                // most one row across both loops, and row advances only when a row is actually
                // written.
                var columns = new System.Collections.Generic.List<RoundCompetitor>();
                foreach (var c in klasse.Rounds.First().Startlist.Where(o => o.OutOfCompetition))
                {
                    if (columns.All(o => o.Horse != c.Horse))
                    {
                        ExportRoundCompetitor(sheet, row++, c);
                        columns.Add(c);
                    }
                }

                // A result-list entry whose horse already has a row, for example from the
                // out-of-competition loop above, is skipped.
                foreach (var c in klasse.Resultlist)
                {
                    if (columns.All(o => o.Horse != c.Horse))
                    {
                        ExportClassCompetitor(sheet, row++, c);
                        columns.Add(c.LatestRoundCompetitor);
                    }
                }
            }
            book.Save(filename);
        }

        /// <summary>
        /// Writes columns 0 to 8 for an out-of-competition starter and leaves column 5 empty; that
        /// column holds the rank in result-list rows. Column 22 is marked with ELIMINAZIONE, and a
        /// competition or department string equal to "--" becomes an empty cell.
        /// </summary>
        private void ExportRoundCompetitor(XLSheet sheet, int row, RoundCompetitor competitor)
        {
            int col = 0;
            sheet[row, col++].Value = FakeNrs(competitor.Bib);
            sheet[row, col++].Value = FakeTekst(competitor.Horse?.Name ?? "");
            sheet[row, col++].Value = FakeTekst(competitor.Rider != null ? $"{competitor.Rider.Firstname} {competitor.Rider.Lastname}" : "");
            sheet[row, col++].Value = FakeTekst(competitor.Round.Class.CompetitionNrString != "--" ? competitor.Round.Class.CompetitionNrString.ToString() : "");
            sheet[row, col++].Value = FakeTekst(competitor.Round.Class.DepartementNrString != "--" ? competitor.Round.Class.DepartementNrString.ToString() : "");
            sheet[row, col++].Value = "";
            sheet[row, col++].Value = competitor.Rider?.Code ?? "";
            sheet[row, col++].Value = FakeTekst(competitor.Horse?.HeadNr ?? "");
            sheet[row, col++].Value = FakeTekst(competitor.Horse?.Descendant ?? "");
            sheet[row, 22].Value = "ELIMINAZIONE";
        }

        /// <summary>
        /// Fills the same columns 0 to 8 with the class rank in column 5, then picks the round
        /// layout: TwoRounds, TwoPhase, or any other type.
        /// </summary>
        private void ExportClassCompetitor(XLSheet sheet, int row, ClassCompetitor competitor)
        {
            int col = 0;
            sheet[row, col++].Value = FakeNrs(competitor.FirstRound.Bib);
            sheet[row, col++].Value = FakeTekst(competitor.Horse?.Name ?? "");
            sheet[row, col++].Value = FakeTekst(competitor.Rider != null ? $"{competitor.Rider.Firstname} {competitor.Rider.Lastname}" : "");
            sheet[row, col++].Value = FakeTekst(competitor.Class.CompetitionNrString != "---" ? competitor.Class.CompetitionNrString.ToString() : "");
            sheet[row, col++].Value = FakeTekst(competitor.Class.DepartementNrString != "---" ? competitor.Class.DepartementNrString.ToString() : "");
            // A rank of int.MaxValue becomes a null cell, while any smaller rank, e.g. 3, is
            // written as that number.
            sheet[row, col++].Value = competitor.Rank.Value < int.MaxValue ? (int?)competitor.Rank.Value : null;
            sheet[row, col++].Value = competitor.Rider?.Code ?? "";
            sheet[row, col++].Value = FakeTekst(competitor.Horse?.HeadNr ?? "");
            sheet[row, col++].Value = FakeTekst(competitor.Horse?.Descendant ?? "");

            if (competitor.Class.Settings.Type == ClassTypes.TwoRounds)
            {
                ExportClassCompetitorBeroep(sheet, row, competitor);
            }
            else if (competitor.Class.Settings.Type == ClassTypes.TwoPhase)
            {
                ExportClassCompetitorFrance(sheet, row, competitor);
            }
            else
            {
                ExportClassCompetitorGeneral(sheet, row, competitor);
            }
        }

        /// <summary>
        /// Puts the first round in columns 9-10, then up to four jump-offs (plain or American
        /// style) in pairs from column 14, so the fourth lands in 20-21. The first jump-off with no
        /// round competitor ends the row and leaves later pairs empty. rd1 must not be null, since
        /// ExportClassCompetitorRound reads its Status directly.
        /// </summary>
        private void ExportClassCompetitorGeneral(XLSheet sheet, int row, ClassCompetitor competitor)
        {
            var col = 9;
            RoundCompetitor rd1 = competitor.GetRound(competitor.Class.Rounds.FirstOrDefault());
            ExportClassCompetitorRound(sheet, row, col, rd1);
            col = 14;

            foreach (var round in competitor.Class.Rounds.Where(o => o.Settings.IsJumpOff || o.Settings.IsAmericanStyleJumpOff).Take(4))
            {
                var rn = competitor.GetRound(round);
                if (rn == null) return;
                rd1 = rn;
                ExportClassCompetitorRound(sheet, row, col, rd1);
                col = col + 2;
            }
        }

        /// <summary>
        /// Writes a pair of cells at col and col+1, then the status cells 11 and 23. Every call
        /// rewrites those two cells, so they end up holding the status of the last round exported
        /// for the competitor.
        /// </summary>
        private void ExportClassCompetitorRound(XLSheet sheet, int row, int col, RoundCompetitor roundCompetitor)
        {
            if (roundCompetitor.Status != 0)
            {
                sheet[row, col++].Value = "";
                sheet[row, col++].Value = "";
            }
            else if (roundCompetitor.Round.Settings.Table == Competition.Tables.TableC)
            {
                sheet[row, col++].Value = 0;
                sheet[row, col++].Value = roundCompetitor?.TotalScore;
            }
            else
            {
                sheet[row, col++].Value = roundCompetitor?.TotalPointsOrFaults;
                sheet[row, col++].Value = roundCompetitor?.Runtime.TotalSeconds;
            }

            // Withdrawn is flagged as OUT in column 23 and clears column 11; any other status is written as
            // text into column 11.
            if (roundCompetitor.Status == RoundCompetitorStatus.Withdrawn)
            {
                sheet[row, 23].Value = "OUT";
                sheet[row, 11].Value = "";
            }
            else
            {
                sheet[row, 23].Value = "";
                sheet[row, 11].Value = ExportRosonStatus(roundCompetitor.Status);
            }
        }

        /// <summary>
        /// TwoPhase layout: first round in 9-10, the second class round in 12-13, then up to three
        /// jump-offs in 14-15, 16-17 and 18-19. Without a second-round entry, nothing after the
        /// first round is written.
        /// </summary>
        private void ExportClassCompetitorFrance(XLSheet sheet, int row, ClassCompetitor competitor)
        {
            var col = 9;
            RoundCompetitor rd = competitor.GetRound(competitor.Class.Rounds.FirstOrDefault());
            ExportClassCompetitorRound(sheet, row, col, rd);

            col = 12;
            RoundCompetitor rd2 = competitor.GetRound(competitor.Class.Rounds.Skip(1).FirstOrDefault());
            if (rd2 == null) return;
            ExportClassCompetitorRound(sheet, row, col, rd2);

            col = 14;
            foreach (var round in competitor.Class.Rounds.Where(o => o.Settings.IsJumpOff || o.Settings.IsAmericanStyleJumpOff).Take(3))
            {
                var rn = competitor.GetRound(round);
                if (rn == null) return;
                rd = rn;
                ExportClassCompetitorRound(sheet, row, col, rd);
                col = col + 2;
            }

        }


        /// <summary>
        /// TwoRounds layout: first round in 9-10, the second class round in 14-15, then up to three
        /// jump-offs from column 16, the third ending at 21. A missing entry ends the row there.
        /// </summary>
        private void ExportClassCompetitorBeroep(XLSheet sheet, int row, ClassCompetitor competitor)
        {
            var col = 9;
            RoundCompetitor rd = competitor.GetRound(competitor.Class.Rounds.FirstOrDefault());
            ExportClassCompetitorRound(sheet, row, col, rd);

            col = 14;
            RoundCompetitor rda = competitor.GetRound(competitor.Class.Rounds.Skip(1).FirstOrDefault());
            if (rda == null) return;
            ExportClassCompetitorRound(sheet, row, col, rda);

            col = 16;
            foreach (var round in competitor.Class.Rounds.Where(o => o.Settings.IsJumpOff || o.Settings.IsAmericanStyleJumpOff).Take(3))
            {
                var rn = competitor.GetRound(round);
                if (rn == null) return;
                rd = rn;
                ExportClassCompetitorRound(sheet, row, col, rd);
                col = col + 2;
            }
        }

        /// <summary>
        /// Gives the text for column 11. Withdrawn never arrives here because the caller marks it
        /// OUT, and Classified or any other unlisted status gives an empty string.
        /// </summary>
        private object ExportRosonStatus(RoundCompetitorStatus roundCompetitorStatus)
        {
            switch (roundCompetitorStatus)
            {
                case RoundCompetitorStatus.Retired: return "RIT";
                case RoundCompetitorStatus.Eliminated: return "ELIM";
                case RoundCompetitorStatus.Disqualified: return "RIFIUTO";
                default:
                    return "";
            }
        }

        /// <summary>
        /// In demo mode the text is replaced by tekst.Shuffle(); otherwise it is returned
        /// unchanged.
        /// </summary>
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
    }
}
