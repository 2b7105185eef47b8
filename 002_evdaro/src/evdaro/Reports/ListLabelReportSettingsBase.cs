using System.ComponentModel;

namespace evdaro.Reports
{
    /// <summary>
    /// Settings every List &amp; Label report of a program shares: margins and logos (millimetres),
    /// the report language and the engine's debug output.
    /// </summary>
    public class ListLabelReportSettingsBase
    {
        public const string catMargins = "Margins";
        public const string catLogos = "Logos";

        [Category(catMargins)] public int MarginTop { get; set; }
        [Category(catMargins)] public int MarginLeft { get; set; }
        [Category(catMargins)] public int MarginBottom { get; set; }
        [Category(catMargins)] public int MarginRight { get; set; }

        [Category(catLogos)]
        public string TopLogo { get; set; }
        [Category(catLogos)] public int TopLogoHeight { get; set; }
        [Category(catLogos)]
        public string BottomLogo { get; set; }
        [Category(catLogos)] public int BottomLogoHeight { get; set; }

        /// <summary>Culture name (e.g. "de-DE") for the report's number and date formats; empty keeps the default.</summary>
        public string Language { get; set; } = "";

        /// <summary>Lets List &amp; Label write its debug log.</summary>
        public bool DebugOutput { get; set; }
    }
}
