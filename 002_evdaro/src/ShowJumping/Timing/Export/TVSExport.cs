/*
 * Writes a class's results as a Windows-1252 text file for TVS import. The tournament's import
 * line and the class's import line come first, followed by one DATA line per result-list entry.
 * GetFilename builds the expected file name from the tournament, competition and departement
 * numbers. In demo mode the identifying fields go through Shuffle before they are written.
 */
using System.IO;
using evdaro.Assorted;
using ShowJumping.Timing.Competition;
using System.Text;

namespace ShowJumping.Timing.Export
{
    public class TvsExport : BaseExport
    {
        private readonly bool isDemo;

        public TvsExport(DatabaseContext database, bool isDemo) : base(database)
        {
            this.isDemo = isDemo;
        }

        public static string GetFilename(Competition.Class klasse)
        {
            // The numbers are joined without separators, so tournament 12, competition 3 and
            // departement 1 give TVS1231.TXT.
            return "TVS" + klasse.Tournament.Settings.TournamentNr.ToString() + klasse.CompetitionNr.ToString() + klasse.DepartementNr.ToString() + ".TXT";
        }

        public void Export(Competition.Class klasse, string filename)
        {
            // The false argument overwrites an existing file instead of appending to it.
            using (StreamWriter sw = new StreamWriter(filename, false, Encoding.GetEncoding(1252)))
            {
                sw.WriteLine(klasse.Tournament.Settings.TvsImportLine);
                sw.WriteLine(klasse.Settings.TvsImportLine);

                foreach (ClassCompetitor start in klasse.Resultlist)
                    Export(sw, start);
            }
        }

        private void Export(StreamWriter sw, ClassCompetitor start)
        {
            // Fields are joined with semicolons. The five identity fields go through the Trim
            // extension with a width and an alignment, such as width 3 for the bib and 30 for the
            // horse name.
            string line = "DATA:";
            line += Rand(start.Bib.ToString()).Trim(3, StringExtensions.enumAlignment.Right, " ", false) + ";";
            line += Rand(start.Horse.HeadNr).Trim(4, StringExtensions.enumAlignment.Right, "", false) + ";";
            line += Rand(start.Horse.Name).Trim(30, StringExtensions.enumAlignment.Left, "", false) + ";";
            line += Rand(start.Rider.Code).Trim(6, StringExtensions.enumAlignment.Left, "", false) + ";";
            line += Rand(start.Rider.Lastname + "" + start.Rider.Firstname).Trim(75, StringExtensions.enumAlignment.Left, "", false) + ";";

            line += "";

            line += start.JumpOffNr.ToString() + ";";
            line += start.JudgeStyleScore.ToString("0.00") + ";";
            line += start.TotalPointsOrFaults.ToString("0.00") + ";";
            // Colons in the runtime text become dots before the text is trimmed to width 6.
            line += start.RuntimeString.Replace(":", ".").Trim(6, StringExtensions.enumAlignment.Right, " ", false) + ";";

            // A status other than Normal appends 6000 after the last semicolon, while a normal
            // ride ends the line at the semicolon.
            line += start.Status != RoundCompetitorStatus.Normal ? "6000" : "";

            sw.WriteLine(line);
        }

        #region Helper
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

        private int Rand(int s)
        {
            if (!isDemo)
                return s;

            return int.Parse(s.ToString().Shuffle());
        }
        #endregion
    }
}
