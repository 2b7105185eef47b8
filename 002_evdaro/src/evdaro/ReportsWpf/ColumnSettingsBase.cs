namespace evdaro.ReportsWpf
{
    /// <summary>
    /// One column of a printed list: caption, relative width (a number written as text, "2" is
    /// twice as wide as "1"), alignment, bold text and whether it is printed.
    /// </summary>
    public class ColumnSettingsBase
    {
        public string Caption { get; set; } = "";
        public string Width { get; set; } = "1";
        public bool Visible { get; set; } = true;
        public TextAlignments Alignment { get; set; } = TextAlignments.Left;
        public bool Bold { get; set; }
    }
}
