namespace evdaro.Communication.Timing
{
    /// <summary>
    /// What a timestamp stands for in a ride. The names are the localization keys of
    /// Timestamp.TimestampTypeString.
    /// </summary>
    public enum TimestampTypes
    {
        Unknown,
        None,
        CountdownStart,
        Start,
        Pause,
        Resume,
        Finish
    }
}
