namespace evdaro.ReportsWpf
{
    /// <summary>
    /// Texts and sizes of a printed list: two headlines, two footer lines in three places, the
    /// logo heights (text, empty for none) and the row font size in points.
    /// </summary>
    public class ReportSettingsBase
    {
        public string Headline1 { get; set; } = "";
        public string Headline2 { get; set; } = "";
        public string BottomLeft1 { get; set; } = "";
        public string BottomLeft2 { get; set; } = "";
        public string BottomCenter1 { get; set; } = "";
        public string BottomCenter2 { get; set; } = "";
        public string BottomRight1 { get; set; } = "";
        public string BottomRight2 { get; set; } = "";
        public string LogoTopHeight { get; set; } = "";
        public string LogoBottomHeight { get; set; } = "";
        public float RowFontSize { get; set; } = 9F;
    }
}
