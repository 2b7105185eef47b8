namespace evdaro.Communication.Timing
{
    /// <summary>
    /// Where a timestamp came from: the timing device (Timing: the serial/TCP port, Timy: the USB
    /// device), a manual entry, or the program itself (System: a button or key at the PC clock).
    /// </summary>
    public enum TimestampSources
    {
        TimingDevice,
        Manual,
        System,
        Timing,
        Timy
    }
}
