namespace ShowJumping.Timing
{
    /// <summary>
    /// The settings a settings window or a rule-template menu is opened for: a class
    /// (competition) or a round. The main window passes the same "Competition" to its settings
    /// window.
    /// </summary>
    public static class SettingsPaths
    {
        public const string Competition = "Competition";
        public const string Round = "Round";
    }
}
