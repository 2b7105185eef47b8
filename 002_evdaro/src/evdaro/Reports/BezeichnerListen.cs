namespace evdaro.Reports
{
    /// <summary>
    /// Captions of the report messages.
    /// </summary>
    public static class BezeichnerListen
    {
        public static string Template = "Reportvorlage";
    }
}
