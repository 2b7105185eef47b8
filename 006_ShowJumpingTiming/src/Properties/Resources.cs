/*
 * Every member is a read-only property that returns a fixed literal, so each read gives the same
 * text and nothing here can be changed at run time. The numbers are kept as strings and must be
 * parsed before any arithmetic. Captions are the texts printed over columns, and the matching
 * "...Property" values name the fields whose data those columns hold.
 */
namespace ShowJumping.Timing.Properties
{
    /// <summary>
    /// Default texts and sizes of the report settings: column widths are relative weights written
    /// as numbers ("2" is twice as wide as "1"), logo heights millimetres, "...Property" the names of
    /// the report fields a column shows.
    /// </summary>
    internal static class Resources
    {
        // Column widths and logo height
        internal static string RankColumnWidth => "1";
        internal static string BibColumnWidth => "2";
        /// <summary>
        /// If all eight width columns are shown, the weights add up to 1+2+4+2+1+1+1+2 = 14, so the
        /// name column takes 4/14 of the width, about 29 percent.
        /// </summary>
        internal static string NameColumnWidth => "4";
        internal static string CountryColumnWidth => "2";
        internal static string SexColumnWidth => "1";
        internal static string YearOfBirthColumnWidth => "1";
        internal static string InfoColumnWidth => "1";
        internal static string TimeColumnWidth => "2";
        /// <summary>
        /// This is a string like the widths, and it only becomes the 20 millimetre height once a
        /// caller parses it.
        /// </summary>
        internal static string ReportLogoHeight => "20";

        // Column captions
        internal static string RankCaption => "Rank";
        internal static string BibCaption => "Bib";
        internal static string NameCaption => "Name";
        internal static string NationCaption => "Nation";
        internal static string ClubCaption => "Club";
        internal static string TeamCaption => "Team";
        /// <summary>
        /// The caption and the GenderProperty field are both "S", but they are separate properties,
        /// so changing one leaves the other as it is.
        /// </summary>
        internal static string GenderCaption => "S";
        internal static string YearCaption => "Year";
        internal static string Info1Caption => "Info1";
        internal static string Info2Caption => "Info2";
        /// <summary>
        /// The caption is "Info3", which pairs it with Info3Property, while the width above is
        /// named InfoColumnWidth.
        /// </summary>
        internal static string InfoColumnCaption => "Info3";
        internal static string TimeCaption => "Time";
        internal static string IntermediateTimeColumnCaption => "Interm. Time";
        internal static string DiffCaption => "Diff";

        // Report fields of the columns
        internal static string RankProperty => "Pl";
        /// <summary>
        /// The rank field above is "Pl" while its caption is "Rank", so a caption cannot be taken
        /// as the name of its field.
        /// </summary>
        internal static string BibProperty => "Bib";
        internal static string NameProperty => "Name";
        internal static string NationProperty => "Nation";
        internal static string ClubProperty => "Club";
        internal static string TeamProperty => "Team";
        internal static string GenderProperty => "S";
        internal static string YearProperty => "Year";
        internal static string Info1Property => "Info1";
        internal static string Info2Property => "Info2";
        internal static string Info3Property => "Info3";
        internal static string IntermediateTimeProperty => "IntermediateTime";
        internal static string IntermediateRankProperty => "IntermediateRank";
        internal static string TimeProperty => "Time";
        internal static string DiffProperty => "Diff";

        // List & Label list texts
        internal static string RefereeCaption => "Judge";
        internal static string AssistantRefereeCaption => "Assistant judge";
        internal static string RefereesCaption => "Judges";
        internal static string PrintingDate => "Printed";
        internal static string RankFormat => "##0";
        internal static string PositionCaption => "Pos.";
        internal static string StartPositionCaption => "Start";
        internal static string TotalCaption => "Total";

        // Result list headlines and footer
        internal static string CompetitionNameLocationDate => "Competition, location, date";
        internal static string EventNameCaption => "Event";
        internal static string ChiefJudgeCaption => "Chief judge";
        /// <summary>
        /// "{PAGE}" and "{PAGES}" are named tokens, not numbered format items, so passing this text
        /// to string.Format throws a FormatException.
        /// </summary>
        internal static string PageNum => "Page {PAGE} / {PAGES}";
        internal static string ReportCreatedCaption => "Created";
        internal static string SchedulingVersion => "Version";
        internal static string ResultlistCaption => "Result list";
    }
}
