using System;
using evdaro.Competition;

namespace evdaro.Assorted
{
    public static class TimeSpanExtensions
    {
        /// <summary>
        /// The span as a time of day (hours always shown) to the given precision.
        /// </summary>
        public static string ToString(this TimeSpan timespan, Precision precision)
        {
            return Time.FromTimeSpan(timespan).ToString(precision, true);
        }

        /// <summary>
        /// The span as a runtime (hours and minutes only when needed) to the given precision.
        /// </summary>
        public static string ToRuntimeString(this TimeSpan timespan, Precision precision)
        {
            return Time.FromTimeSpan(timespan).ToRuntime(precision);
        }
    }
}
