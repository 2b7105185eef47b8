/*
 * Writes a class's result list to an Excel workbook: a fixed header row, then one row per
 * competitor in Resultlist order, built by WriteRow. Each row holds identity columns, then points
 * and time for up to two main rounds and two jump-off rounds, with a status code after the first
 * round and the ride id at the end. When the exporter is created in demo mode, names, numbers and
 * other identifying text go through Pseudonymize or PseudonymizeInt before they are written.
 */
using C1.WPF.Excel;
using evdaro.Assorted;
using ShowJumping.Timing.Competition;
using ShowJumping.Timing.RuleTemplates.Oeps;
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace ShowJumping.Timing.Export
{
    public class TallalioExport : BaseExport
    {
        /// <summary>
        /// Set once in the constructor; when true, Pseudonymize and PseudonymizeInt alter the
        /// values they return instead of passing them through.
        /// </summary>
        private bool isDemo;

        public TallalioExport(DatabaseContext database, bool isDemo) : base(database)
        {
            this.isDemo = isDemo;
        }

        public void Export(ShowJumping.Timing.Competition.Class klasse, string filename)
        {
            C1XLBook book = new C1XLBook();
            XLSheet sheet = book.Sheets[0];

            using (StreamWriter writer = new StreamWriter(filename, false, Encoding.GetEncoding(1252)))
            {
                // The header row comes from this one semicolon-separated string, with one cell per
                // token in column order starting at column 0.
                var tokens = "Nr;Paard;Ruiter;Prijsnr;Brigade;Rang;Code;Hoofdnr;Penning;Staf1;Pun1;Tijd1;Stat1;Gest1;Pun1A;Tijd1A;Staf2;Pun2;Tijd2;Stat2;Gest2;Pun2A;Tijd2A;Pun3;Tijd3;Pun4;Tijd4;Pun5;Tijd5;Pun6;Tijd6;Pun7;Tijd7;Pun8;Tijd8;Pun9;Tijd9;Pun10;Tijd10;Pun11;Tijd11;Pun12;Tijd12;ProefOfFinale;Tijd 1 Proef;Tijd 2 Proef;Totale tijd;Eindrang;Geest;RonNr;Status;Foutpunten;BarragePunten".Split(new[] { ";" }, StringSplitOptions.None);
                for (int i = 0; i < tokens.Length; i++)
                {
                    sheet[0, i].Value = tokens[i];
                }

                // Row 0 holds the header, so competitor rows start at 1 and follow the order of
                // Resultlist.
                int row = 1;
                foreach (var classCompetitor in klasse.Resultlist)
                {
                    WriteRow(sheet, row++, classCompetitor);
                }
            }

            // The sheet is built in memory and reaches the file only when the workbook is saved
            // here.
            book.Save(filename);
        }

        /// <summary>
        /// Fills one row: columns 0 to 8 identify the competitor, horse and class, then the loop
        /// appends round data, so each value's column depends on the order of the col++ writes
        /// below.
        /// </summary>
        private void WriteRow(XLSheet sheet, int row, ClassCompetitor classCompetitor)
        {
            ClassCompetitor cc = classCompetitor;

            int col = 0;
            sheet[row, col++].Value = PseudonymizeInt(cc.Bib);
            sheet[row, col++].Value = Pseudonymize(cc.Horse?.Name ?? "");
            sheet[row, col++].Value = Pseudonymize(cc.Rider != null ? cc.Rider.Firstname + " " + cc.Rider.Lastname : "");
            sheet[row, col++].Value = PseudonymizeInt(cc.Class.CompetitionNr);
            sheet[row, col++].Value = Pseudonymize(cc.Class.DepartementNr > 0 ? cc.Class.DepartementNr.ToString() : "");
            // A rank equal to int.MaxValue is written as an empty cell instead of a number.
            sheet[row, col++].Value = cc.Rank.Value >= int.MaxValue ? (int?)null : cc.Rank.Value;
            sheet[row, col++].Value = cc.Rider?.Code ?? "";
            sheet[row, col++].Value = Pseudonymize(cc.Horse?.HeadNr ?? "");
            sheet[row, col++].Value = Pseudonymize(cc.Horse?.Descendant ?? "");

            // Slots 1 and 2 are main rounds, and slots 3 and 4 are jump-offs. For i = 3,
            // jumpOffRoundCount is 1, so Skip(0) takes the first jump-off round; for i = 4 it
            // takes the second. A slot with no such round yields null.
            for (int i = 1; i <= 4; i++)
            {
                bool isMainRound = i <= 2;

                Round round = null;
                if (isMainRound)
                {
                    round = cc.Class.Rounds.Where(x => !x.Settings.IsJumpOff && !x.Settings.IsAmericanStyleJumpOff).Skip(i - 1).FirstOrDefault();
                }
                else
                {
                    var jumpOffRoundCount = i - 2;
                    round = cc.Class.Rounds.Where(x => x.Settings.IsJumpOff || x.Settings.IsAmericanStyleJumpOff).Skip(jumpOffRoundCount - 1).FirstOrDefault();
                }

                // The competitor's entry is found by reference in that round's OriginalStartlist;
                // if the round or the entry is missing, the points and time cells below get null.
                var round1 = round != null ? round.OriginalStartlist.FirstOrDefault(x => x.ClassCompetitor == cc) : null;

                sheet[row, col++].Value = round1?.PointsOrFaults;
                sheet[row, col++].Value = round1?.Runtime.TotalSeconds;

                // Only the first slot adds a status column, so slot 1 fills three columns and
                // slots 2 and 3 fill two each.
                if (i == 1)
                {
                    if (round1 != null)
                    {
                        // Retired and Withdrawn share one code; any other status, or a missing
                        // entry, leaves the cell empty.
                        switch (round1.Status)
                        {
                            case RoundCompetitorStatus.Eliminated:
                                sheet[row, col++].Value = "UI";
                                break;

                            case RoundCompetitorStatus.NotStarted:
                                sheet[row, col++].Value = "CO";
                                break;

                            case RoundCompetitorStatus.Retired:
                                sheet[row, col++].Value = "MU";
                                break;

                            case RoundCompetitorStatus.Withdrawn:
                                sheet[row, col++].Value = "MU";
                                break;

                            case RoundCompetitorStatus.Disqualified:
                                sheet[row, col++].Value = "AU";
                                break;

                            default:
                                sheet[row, col++].Value = "";
                                break;
                        }
                    }
                    else sheet[row, col++].Value = "";
                }
                else if (i == 4)
                {
                    // After the last slot's points and time, four empty cells come before the ride
                    // id of the competitor's latest round entry, which ends the row.
                    sheet[row, col++].Value = "";
                    sheet[row, col++].Value = "";
                    sheet[row, col++].Value = "";
                    sheet[row, col++].Value = "";
                    sheet[row, col++].Value = cc.LatestRoundCompetitor.RideId;
                }
            }
        }

        /// <summary>
        /// In demo mode the text is passed through Shuffle from evdaro.Assorted; otherwise it is
        /// returned unchanged.
        /// </summary>
        private string Pseudonymize(string valueTobeAnonymized)
        {
            return isDemo ? valueTobeAnonymized.Shuffle() : valueTobeAnonymized;
        }

        /// <summary>
        /// In demo mode the number's decimal text goes through the same Shuffle and is parsed back,
        /// so the result must still be a valid int string or int.Parse throws.
        /// </summary>
        private int PseudonymizeInt(int valueTobeAnonymized)
        {
            return isDemo ? int.Parse(valueTobeAnonymized.ToString().Shuffle()) : valueTobeAnonymized;
        }
    }
}
