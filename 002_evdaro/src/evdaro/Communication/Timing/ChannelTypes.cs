namespace evdaro.Communication.Timing
{
    /// <summary>
    /// The kind of channel an impulse arrived on.
    /// </summary>
    public enum ChannelTypes
    {
        Impulse
    }
}
