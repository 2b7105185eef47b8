namespace evdaro.Communication.Timing
{
    /// <summary>
    /// Where a timestamp came from: the timing device or a manual entry.
    /// </summary>
    public enum TimestampSources
    {
        TimingDevice,
        Manual
    }
}
