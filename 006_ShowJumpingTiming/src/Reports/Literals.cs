namespace ShowJumping.Timing.Reports
{
    /// <summary>
    /// Names the reports use: localization keys of the report titles (also the names of their
    /// layouts), and the names under which the report data and variables are registered (the
    /// layouts refer to them).
    /// </summary>
    public static class Literals
    {
        public const string ResultlistReport = "ResultlistReport";

        public const string StartlistReport = "StartlistReport";

        /// <summary>Key of the start list's export file name; {0} is the class name and number.</summary>
        public const string StartlistPdfFilename = "StartlistPdfFilename";

        public static class ClassAttributes { public const string TagName = "Class"; }

        public static class CompetitionAttributes { public const string TagName = "Competition"; }

        public static class TournamentAttributes { public const string TagName = "Tournament"; }

        public static class TournamentSettingsAttributes { public const string TagName = "TournamentSettings"; }

        public static class RoundAttributes { public const string TagName = "Round"; }

        public static class Report
        {
            public static class VariableAttributes { public const string Type = "Type"; }

            public static class StartlistAttributes { public const string TagName = "Startlist"; }

            public static class ResultAttributes { public const string TagName = "Resultlist"; }
        }
    }
}
