using System;

namespace evdaro.Competition
{
    /// <summary>
    /// The timing clock: the computer's clock plus the offset taken when it was last set to the
    /// time of the timing device.
    /// </summary>
    public static class Clock
    {
        private static TimeSpan offset = TimeSpan.Zero;

        public static DateTime CurrentDateTime => DateTime.Now + offset;

        /// <summary>
        /// The time of day of the timing clock.
        /// </summary>
        public static Time CurrentTime => Time.FromDateTime(CurrentDateTime);

        /// <summary>
        /// Sets the timing clock to this time of day.
        /// </summary>
        public static void Set(Time time)
        {
            DateTime now = DateTime.Now;
            offset = time.ToTimeSpan() - now.TimeOfDay;
        }

        /// <summary>
        /// How far the time lies ahead of the timing clock (negative: behind).
        /// </summary>
        public static Time GetTimeDifferenceToCurrentTime(Time time)
        {
            return time - CurrentTime;
        }
    }
}
