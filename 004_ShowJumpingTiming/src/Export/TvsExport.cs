/*
 * Writes a class's results as a text file in code page 1252. The file holds two import lines taken
 * from the tournament and class settings, then one semicolon-separated line per result-list entry,
 * each starting with U. GetFilename is a separate static helper for the file name.
 */
using System;
using System.IO;
using System.Text;
using evdaro.Assorted;
using ShowJumping.Timing.Competition;

namespace ShowJumping.Timing.Export
{
    public class TvsExport : BaseExport
    {
        private bool IsDemo;

        public TvsExport(DatabaseContext database, bool isDemo)
            : base(database)
        {
            IsDemo = isDemo;
        }

        public static string GetFilename(Class klasse)
        {
            // The numbers are joined with no separator, e.g. tournament 12, competition 3 and
            // department 1 give "U1231.txt".
            return "U" + klasse.Tournament.Settings.TournamentNr.ToString() + klasse.CompetitionNr.ToString() + klasse.DepartementNr.ToString() + ".txt";
        }

        public void Export(Class klasse, string filename)
        {
            using (StreamWriter stream = new StreamWriter(filename, false, Encoding.GetEncoding(1252)))
            {
                stream.WriteLine(klasse.Tournament.Settings.TvsImportLine);
                stream.WriteLine(klasse.Settings.TvsImportLine);

                foreach (var round in klasse.Resultlist)
                {
                    ExportCompetitor(stream, round);
                }
            }
        }

        private void ExportCompetitor(StreamWriter stream, ClassCompetitor competitor)
        {
            // Horse and Rider are read without null checks, so each entry needs both. Trim gets
            // width 3 for the bib, 4 for the head number, 30 for the horse name, 6 for the code,
            // 75 for the rider name and 6 for the runtime. Numbers are right-aligned and names
            // left-aligned, filled with spaces.
            var line = "U";

            line += FakeTekst(competitor.Bib.ToString()).Trim(3, evdaro.Assorted.StringExtensions.enumAlignment.RIGHT, " ");
            line += ";";

            line += FakeTekst(competitor.Horse.HeadNr).Trim(4, evdaro.Assorted.StringExtensions.enumAlignment.RIGHT, " ");
            line += ";";

            line += FakeTekst(competitor.Horse.Name).Trim(30, StringExtensions.enumAlignment.LEFT, " ");
            line += ";";

            line += FakeTekst(competitor.Rider.Code).Trim(6, StringExtensions.enumAlignment.LEFT, " ");
            line += ";";

            line += FakeTekst($"{competitor.Rider.Lastname} {competitor.Rider.Firstname}").Trim(75, StringExtensions.enumAlignment.LEFT, " ");
            line += ";";

            line += "0;";

            line += competitor.JumpOffNr;
            line += ";";

            // "#0.00" gives two decimals and at least one integer digit, e.g. 0.5 becomes "0.50",
            // using the current culture's decimal separator.
            line += competitor.JudgeStyleScore.ToString("#0.00");
            line += ";";

            line += competitor.TotalPointsOrFaults.ToString("#0.00");
            line += ";";

            // Each '.' in the runtime string becomes ':', e.g. "72.35" becomes "72:35".
            line += competitor.RuntimeString.Replace(".", ":").Trim(6, StringExtensions.enumAlignment.RIGHT, " ");
            line += ";";

            // Any status but Classified ends the line with code 4, and otherwise the line ends with an
            // empty last field.
            line += (competitor.Status != RoundCompetitorStatus.Classified) ? "4" : "";

            stream.WriteLine(line);
        }

        private string FakeTekst(string tekst)
        {
            if (!IsDemo) return tekst;
            return tekst.Shuffle();
        }

        private int FakeNrs(int tekst)
        {
            if (!IsDemo) return tekst;
            return int.Parse(tekst.ToString().Shuffle());
        }
    }
}
