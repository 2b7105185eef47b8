namespace ShowJumping.Timing.Competition
{
    /// <summary>
    /// How Rider.NameForOutput writes a rider's name (TournamentSettings.NameFormats).
    /// </summary>
    public enum NameFormats
    {
        LastnameSpaceFirstname,
        FirstnameSpaceLastname,
        FirstnameSpaceLastnameCapital,
        CapitalLastnameSpaceFirstname
    }
}
