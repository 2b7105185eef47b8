/*
 * Event argument types, one carrying a DatabaseContext, one a Timestamp and one a Round.
 * DatabaseContext raises its TimestampReceived and ResultlistChanged events with the latter two.
 */
using System;

namespace ShowJumping.Timing.Competition
{
    public class DatabaseEventHandler : EventArgs
    {
        private DatabaseContext database;

        public DatabaseContext Database { get => database; set => database = value; }
    }

    public class TimestampReceivedEventArgs : EventArgs
    {
        private Timestamp timestamp;

        public Timestamp Timestamp { get => timestamp; set => timestamp = value; }
    }

    public class ResultlistChangedEventArgs : EventArgs
    {
        private Round round;

        public Round Round { get => round; set => round = value; }
    }
}
