using System;

namespace ShowJumping.Timing.Communication
{
    /// <summary>An event (show) was loaded; DaldemexOldDisplay keeps a handler for it.</summary>
    public class EventLoadedEventArgs : EventArgs
    {
    }
}
