namespace evdaro.Communication.Timing
{
    /// <summary>
    /// The kind of channel an impulse arrived on: a plain impulse, the start of competition 1 or
    /// 2 (these carry the device's time and also set the clock), or a clear that takes back the
    /// last impulse of the channel.
    /// </summary>
    public enum ChannelTypes
    {
        Impulse,
        Competition1Start,
        Competition2Start,
        Clear
    }
}
