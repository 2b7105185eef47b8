namespace ShowJumping.Timing
{
    /// <summary>The sport the program times (the names are the keys SportsTypes_... of the strings).</summary>
    public enum SportsTypes
    {
        ShowJumping,
        Agility
    }
}
