using System;

using System.Collections.Generic;

namespace ShowJumping.Timing.Exchange
{
    /// <summary>
    /// Event is a Container for competitions
    /// </summary>
    [Serializable()]
    public class Event
    {
        /// <summary>
        /// Container that gathers competitions for an event-wide save or transfer.
        /// </summary>
        public Event()
        {
            // The list is created here so that Count works on a new event.
            Competitions = new List<Competition>();
        }

        /// <summary>
        /// Competitions
        /// </summary>
        public List<Competition> Competitions { get; set; }

        public override string ToString()
        {
            return $"Event with {Competitions.Count} competitions";
        }
    }
}
