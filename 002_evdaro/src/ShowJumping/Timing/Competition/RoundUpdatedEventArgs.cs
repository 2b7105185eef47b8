/*
 * Event data that carries the Round which was updated, starting as null.
 */
using System;

namespace ShowJumping.Timing.Competition
{
    public class RoundUpdatedEventArgs : EventArgs
    {
        private Round round;

        public Round Round
        {
            get { return round; }
            set { round = value; }
        }

    }
}
