namespace evdaro.Competition.Properties
{
    /// <summary>Texts of the evdaro.Competition part: the title of the log view.</summary>
    public static class Resources
    {
        public static string Log
        {
            get { return "Log"; }
        }
    }
}
