/*
 * Builds an Excel workbook for one class with one row per horse, under a title row of 24 columns.
 * Export first writes a row for each distinct horse in the first round's start list, leaving out
 * competitors marked out of competition, using the RoundCompetitor overload. It then walks the
 * result list and writes each result into that horse's row, or into a new row if the horse had
 * none. The result overload picks a column layout by class type and passes each ridden round to
 * the four-argument Export, which fills a score pair and the status columns 11 and 23. In demo
 * mode most identifying fields go through Shuffle before they are written.
 */
using C1.WPF.Excel;
using evdaro.Assorted;
using ShowJumping.Timing.Competition;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ShowJumping.Timing.Export
{
    public class FenrizoExport : BaseExport
    {
        /// <summary>
        /// Set once in the constructor. When true, the Rand helpers return Shuffle's result instead
        /// of the value unchanged.
        /// </summary>
        private readonly bool isDemo;

        public FenrizoExport(DatabaseContext database, bool isDemo) : base(database)
        {
            this.isDemo = isDemo;
        }

        public void Export(Competition.Class klasse, string filename)
        {
            C1XLBook workbook = new C1XLBook();
            XLSheet sheet = workbook.Sheets[0];

            // Row 0 holds these 24 titles, and the writers below address cells by the same
            // indices: 11 is Desc, 22 is ReKontrolle and 23 is Withdrawn.
            string[] Heads = "BibNR;Horse;Rider;CompetitionNr;DepartementNr;Season;StartTime;RankNr;Country;Duration;Time;Desc;Breeder;Owner;Trainer;Age;Mass mature Horse;Make;Stocktaking;Rank Langth;Ranking Criterion;Export Data;ReKontrolle;Withdrawn".Split(new string[] { ";" }, StringSplitOptions.None);
            for (int i = 0; i < Heads.Length; i++)
                sheet[0, i].Value = Heads[i];

            // Row 0 is the header, so data starts at row 1 and the horse at list index i sits on
            // row i + 1.
            int Row = 1;
            // Horses mirrors the sheet rows in order, and the result pass depends on that to find
            // a horse's row from its list index.
            List<RoundCompetitor> Horses = new List<RoundCompetitor>();
            foreach (RoundCompetitor competitor in klasse.Rounds.First().Startlist.Where(p => !p.OutOfCompetition))
            {
                // Only the first start-list entry of each horse gets a row, so a horse that
                // appears twice, for example with two riders, is written once.
                if (Horses.All(p => p.Horse != competitor.Horse))
                {
                    Export(sheet, Row++, competitor);
                    Horses.Add(competitor);
                }
            }

            // Result-list entries whose horse already has a row fill that row, so each horse appears
            // once, with its result data written over the start-list fields.
            foreach (var result in klasse.Resultlist)
            {
                // FindIndex returns -1 when the horse has no row yet, for example because it was
                // out of competition or absent in the first round.
                int index = Horses.FindIndex(p => p.Horse == result.Horse);
                if (index >= 0)
                    Export(sheet, index + 1, result);
                else
                {
                    Export(sheet, Row++, result);
                    // Adding LatestRoundCompetitor keeps Horses aligned with the new row, so a
                    // later result for the same horse overwrites this row instead of adding
                    // another.
                    Horses.Add(result.LatestRoundCompetitor);
                }
            }

            workbook.Save(filename);
        }

        /// <summary>
        /// Writes the start-list fields in columns 0–8 and an X in column 22. A result written
        /// later to the same row replaces columns 0–8 but leaves the X in place. The rider is
        /// joined as first-last, and a class number of "0" is left blank.
        /// </summary>
        private void Export(XLSheet worksheet, int Row, RoundCompetitor competitor)
        {
            int Column = 0;

            //Nummer
            worksheet[Row, Column++].Value = Rand(competitor.Bib);

            //Pferdname
            worksheet[Row, Column++].Value = Rand(competitor.Horse?.Name ?? "");

            //Reitername
            worksheet[Row, Column++].Value = Rand(competitor.Rider != null ? competitor.Rider.Firstname + "-" + competitor.Rider.Lastname : "");

            //Wettbewerb Nr.
            worksheet[Row, Column++].Value = Rand(competitor.Round.Class.CompetitionNrString != "0" ? competitor.Round.Class.CompetitionNrString.ToString() : "");

            //Abzählung Nr.
            worksheet[Row, Column++].Value = Rand(competitor.Round.Class.DepartementNrString != "0" ? competitor.Round.Class.DepartementNrString.ToString() : "");

            //Season
            worksheet[Row, Column++].Value = "";

            //StartTime
            worksheet[Row, Column++].Value = (competitor.Rider?.Code ?? "");

            //RankNr
            worksheet[Row, Column++].Value = Rand(competitor.Horse?.HeadNr ?? "");

            //Country
            worksheet[Row, Column++].Value = Rand(competitor.Horse?.Descendant ?? "");

            //ReKontrolle
            worksheet[Row, 22].Value = "X";
        }

        /// <summary>
        /// Writes one result row in columns 0–8 as the start-list overload does, but joins the name
        /// with a comma, blanks class numbers equal to "-1" and puts the rank in column 5. A rank
        /// of int.MaxValue becomes an empty cell. The class type then decides how round scores fill
        /// columns 9 onward.
        /// </summary>
        private void Export(XLSheet worksheet, int Row, ClassCompetitor competitor)
        {
            int Column = 0;

            //Nummer
            worksheet[Row, Column++].Value = Rand(competitor.FirstRound.Bib);

            //Pferdname
            worksheet[Row, Column++].Value = Rand(competitor.Horse?.Name ?? "");

            //Reitername
            worksheet[Row, Column++].Value = Rand(competitor.Rider != null ? competitor.Rider.Firstname + ", " + competitor.Rider.Lastname : "");

            //Wettbewerb Nr.
            worksheet[Row, Column++].Value = Rand(competitor.Class.CompetitionNrString != "-1" ? competitor.Class.CompetitionNrString.ToString() : "");

            //Abzählung Nr.
            worksheet[Row, Column++].Value = Rand(competitor.Class.DepartementNrString != "-1" ? competitor.Class.DepartementNrString.ToString() : "");

            //Rank
            worksheet[Row, Column++].Value = competitor.Rank.Value < int.MaxValue ? (int?)competitor.Rank : null;

            //StartTime
            worksheet[Row, Column++].Value = (competitor.Rider?.Code ?? "");

            //RankNr
            worksheet[Row, Column++].Value = Rand(competitor.Horse?.HeadNr ?? "");

            //Country
            worksheet[Row, Column++].Value = Rand(competitor.Horse?.Descendant ?? "");

            // AegonCup and SmartCup give the first two rounds fixed places, and every other class
            // type goes through Rating.
            if (competitor.Class.Settings.Type == ClassTypes.Competition_AegonCup)
                AegonCup(worksheet, Row, competitor);
            else if (competitor.Class.Settings.Type == ClassTypes.Competition_SmartCup)
                SmartCup(worksheet, Row, competitor);
            else
                Rating(worksheet, Row, competitor);
        }

        /// <summary>
        /// Puts the first round in columns 9–10 and up to four jump-off rounds in pairs from column
        /// 14, so the third jump-off lands in 18–19. Columns 12–13 are not written in this layout.
        /// </summary>
        private void Rating(XLSheet worksheet, int Row, ClassCompetitor competitor)
        {
            int Column = 9;

            //Jump1
            Export(worksheet, Row, Column, competitor.GetRound(competitor.Class.Rounds.FirstOrDefault()));
            Column = 14;

            //Runde2-5
            foreach (Round round in competitor.Class.Rounds.Where(p => p.Settings.IsJumpOff || p.Settings.IsAmericanStyleJumpOff).Take(4))
            {
                RoundCompetitor start = competitor.GetRound(round);
                // Stops at the first jump-off the competitor did not ride, so later jump-offs are
                // not looked at and their cells stay empty.
                if (start == null)
                    break;

                Export(worksheet, Row, Column, start);
                // Each round takes two cells, a score and a time.
                Column += 2;
            }
        }

        /// <summary>
        /// Puts round one in 9–10, round two in 12–13 and up to three jump-offs in pairs starting
        /// at 14, 16 and 18.
        /// </summary>
        private void SmartCup(XLSheet worksheet, int Row, ClassCompetitor competitor)
        {
            int Column = 9;

            //Jump1
            RoundCompetitor start = competitor.GetRound(competitor.Class.Rounds.FirstOrDefault());
            Export(worksheet, Row, Column, start);
            Column = 12;

            //Jump2
            start = competitor.GetRound(competitor.Class.Rounds.Skip(1).FirstOrDefault());
            // A competitor with no entry in the second round gets no jump-off cells either.
            if (start == null)
                return;

            Export(worksheet, Row, Column, start);
            Column = 14;

            //TurboJump
            foreach (Round round in competitor.Class.Rounds.Where(p => p.Settings.IsJumpOff || p.Settings.IsAmericanStyleJumpOff).Take(3))
            {
                start = competitor.GetRound(round);
                if (start == null)
                    break;

                Export(worksheet, Row, Column, start);
                Column += 2;
            }
        }

        /// <summary>
        /// Follows the same flow as SmartCup, but round two goes to 14–15 and jump-offs start at
        /// 16, 18 and 20.
        /// </summary>
        private void AegonCup(XLSheet worksheet, int Row, ClassCompetitor competitor)
        {
            int Column = 9;

            //Jump1
            RoundCompetitor start = competitor.GetRound(competitor.Class.Rounds.FirstOrDefault());
            Export(worksheet, Row, Column, start);
            Column = 14;

            //Jump2
            start = competitor.GetRound(competitor.Class.Rounds.Skip(1).FirstOrDefault());
            if (start == null)
                return;

            Export(worksheet, Row, Column, start);
            Column = 16;

            //TurboJump
            foreach (Round round in competitor.Class.Rounds.Where(p => p.Settings.IsJumpOff || p.Settings.IsAmericanStyleJumpOff).Take(3))
            {
                start = competitor.GetRound(round);
                if (start == null)
                    break;

                Export(worksheet, Row, Column, start);
                Column += 2;
            }
        }

        /// <summary>
        /// Writes one round's pair at Column and Column + 1, then sets the shared cells 11 and 23.
        /// Because every call rewrites those two cells, the status of the last round exported for a
        /// row is the one that remains.
        /// </summary>
        private void Export(XLSheet worksheet, int Row, int Column, RoundCompetitor start)
        {
            // Any status other than Normal leaves the pair blank instead of showing partial
            // scores.
            if (start.Status != RoundCompetitorStatus.Normal)
            {
                worksheet[Row, Column++].Value = "";
                worksheet[Row, Column++].Value = "";
            }
            else
            {
                // Table B shows 0 and then TotalScore. Other tables show points or faults and then
                // the runtime in seconds, so 1:05.3 becomes 65.3.
                if (start.Round.Settings.Table == Tables.B)
                {
                    worksheet[Row, Column++].Value = 0;
                    worksheet[Row, Column++].Value = start?.TotalScore;
                }
                else
                {
                    worksheet[Row, Column++].Value = start?.TotalPointsOrFaults;
                    worksheet[Row, Column++].Value = start?.Runtime.TotalSeconds;
                }
            }

            // A withdrawn ride gets WD in the Withdrawn column and an empty Desc. Every other
            // status writes its Convert text into Desc and clears column 23.
            if (start.Status == RoundCompetitorStatus.Withdrawn)
            {
                worksheet[Row, 23].Value = "WD";
                worksheet[Row, 11].Value = "";
            }
            else
            {
                worksheet[Row, 23].Value = "";
                worksheet[Row, 11].Value = Convert(start.Status);
            }
        }

        #region Helper
        /// <summary>
        /// Maps a round status to the Desc text: OK for Normal, Elim for three run-bys, and Disq
        /// for three refusals or either kind of fall. Any other status, Withdrawn included, yields
        /// an empty string.
        /// </summary>
        private object Convert(RoundCompetitorStatus roundCompetitorStatus)
        {
            switch (roundCompetitorStatus)
            {
                case RoundCompetitorStatus.Normal:
                    return "OK";
                case RoundCompetitorStatus._3Refusal:
                    return "Disq";
                case RoundCompetitorStatus._3Runby:
                    return "Elim";
                case RoundCompetitorStatus.HorsefalOrFall:
                    return "Disq";
                case RoundCompetitorStatus.RiderfalOrFall:
                    return "Disq";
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
        /// The numeric variant sends the decimal text through Shuffle and parses the result back
        /// with int.Parse.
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
