/*
 * A serializable request with no data; its ToString describes a request for all competitions.
 */
using System;


namespace ShowJumping.Timing.Exchange
{
    [Serializable()]
    public class EventRequest
    {
        public EventRequest()
        { }


        public override string ToString()
        {
            return "Request all competitions in event";
        }
    }
}
