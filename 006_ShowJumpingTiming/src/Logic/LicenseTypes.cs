namespace ShowJumping.Timing
{
    /// <summary>What the program runs under: a demo, a computer on the fingerprint list, or a dongle.</summary>
    public enum LicenseTypes
    {
        Demo,
        RegisteredComputer,
        Dongle
    }

    /// <summary>The licence bits a dongle carries (one flag per feature).</summary>
    [System.Flags]
    public enum ShowjumpingKeys
    {
        None = 0,
        Algemeeting = 1,
        InfoSystem = 2
    }
}
