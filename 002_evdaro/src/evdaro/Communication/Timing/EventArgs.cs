using System;
using evdaro.Competition;

namespace evdaro.Communication.Timing
{
    /// <summary>An impulse: its channel ("C0", "C1", ...), the device's time of day and kind.</summary>
    public class ChannelEventArgs : EventArgs
    {
        public string Channel { get; set; }
        public Time Time { get; set; }
        public ChannelTypes ChannelType { get; set; } = ChannelTypes.Impulse;
        public int Bib { get; set; }
    }

    /// <summary>The device's time of day, sent regularly so the PC clock can follow it.</summary>
    public class HeartbeatEventArgs : EventArgs
    {
        public Time Heartbeat { get; set; }
    }

    public enum StageTypes
    {
        Staged,
        Unstaged
    }

    /// <summary>The device puts a bib on (or takes it off) the course.</summary>
    public delegate void BibStagedEventHandler(object sender, int bib, StageTypes type);

    /// <summary>Points or seconds keyed in on the device: Value for points, Time for seconds.</summary>
    public class SecondsOrPointsEventArgs : EventArgs
    {
        public enum Types
        {
            Points,
            Seconds
        }

        public Types Type { get; set; }
        public decimal Value { get; set; }
        public Time Time { get; set; }
    }
}
