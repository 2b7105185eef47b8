namespace evdaro.Reports
{
    /// <summary>
    /// What a report run produces (ListLabel.Process).
    /// </summary>
    public enum OutputTypes
    {
        Preview,
        Designer,
        Print,
        ExportPdf
    }
}
