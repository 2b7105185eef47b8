using System;
using System.Globalization;
using Scriban.Runtime;
using evdaro.Assorted;

namespace evdaro.Scriban.Functions
{
    /// <remarks> OVERRIDES the original scriban timespan functions!
    /// </remarks>
    public class TimeSpanFunctions : global::Scriban.Functions.TimeSpanFunctions
    {
        /// <summary>
        /// Parses the time of day.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>
        /// The result object
        /// </returns>
        public static TimeSpan? ParseTimeOfDay(object obj)
        {
            // Only strings go through Competition.Time; every other value type falls through to
            // Parse, so a numeric input is read as seconds, not as a time of day.
            var text = obj as string;
            if(text != null) {
                // Dots become colons so a clock time such as "14.30.05" reads as "14:30:05" before
                // it is parsed as a time of day.
                text = text.Replace(".", ":");
                Competition.Time t = new Competition.Time(text, true);
                return t.ToTimeSpan();
            }

            // A null input, or any type Parse does not handle, makes Parse return null, so callers
            // must allow for a null result.
            return Parse(obj);
        }

        /// <summary>
        /// Parses the runtime.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>The result object</returns>
        public static TimeSpan? ParseRuntime(object obj)
        {
            var text = obj as string;
            if(text != null) {
                // Commas become dots so a runtime written with a decimal comma, such as "1:02,5",
                // keeps its fraction as "1:02.5".
                text = text.Replace(",", "."); // convert all-europian runtimes
                Competition.Time t = new Competition.Time(text, false);
                return t.ToTimeSpan();
            }

            return Parse(obj);
        }


        /// <summary>
        /// Parses the specified object.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>
        /// The result object
        /// </returns>
        public static TimeSpan? Parse(object obj)
        {
            // DateTime and DateTimeOffset lose their date part here; only the time of day comes
            // back.
            if(obj is DateTime) {
                var d = (DateTime)obj;
                return d.TimeOfDay;
            }

            if(obj is DateTimeOffset) {
                var d = (DateTimeOffset)obj;
                return d.TimeOfDay;
            }

            if(obj is TimeSpan) {
                var timeSpan = (TimeSpan)obj;
                return timeSpan;
            }

            var text = obj as string;
            if(text != null) {
                // Strings go through Competition.Time as a runtime (false flag), not as a time of
                // day, after the dot is replaced.
                text = text.Replace(".", mu.doz(13043));
                Competition.Time t = new Competition.Time(text, false);
                return t.ToTimeSpan();
            }

            // Numeric inputs are taken as seconds: the int 90 becomes 00:01:30, and the double 1.5
            // becomes 1.5 seconds.
            if(obj is int) {
                var sec = (int)obj;
                return TimeSpan.FromSeconds(sec);
            }

            if(obj is long) {
                var sec = (long)obj;
                return TimeSpan.FromSeconds(sec);
            }

            if(obj is double) {
                var sec = (double)obj;
                return TimeSpan.FromSeconds(sec);
            }

            // Any other type, null included, gives null rather than an exception.
            return null;
        }


        /// <summary>
        /// Nows this instance.
        /// </summary>
        /// <returns></returns>
        public static TimeSpan Now()
        {
            // This is local wall-clock time of day, so it resets to zero at midnight.
            return DateTime.Now.TimeOfDay;
        }

        /// <summary>
        /// Formats a time in runtime-style hh:mm:ss.000
        /// </summary>
        /// <param name="timespan">The timespan.</param>
        /// <param name="precision">The precision.</param>
        /// <returns>
        /// The result string
        /// </returns>
        public static string FormatRuntime(TimeSpan timespan, Competition.Precision precision)
        {
            // This call's result is thrown away; only the ToRuntimeString result below is
            // returned.
            timespan.ToString(precision);
            return timespan.ToRuntimeString(precision);
        }


        /// <summary>
        /// Formats the specified ts.
        /// </summary>
        /// <param name="ts">The ts.</param>
        /// <param name="format">The format.</param>
        /// <param name="ci">The ci.</param>
        /// <returns>The result string</returns>
        public static string Format(TimeSpan? ts, string format, CultureInfo ci = null)
        {
            // The default culture is looked up before the null check, so it is fetched even when
            // the result will be empty.
            if(ci == null) {
                ci = BaseFunctions.GetDefaultCultureInfo();
            }

            // A null time or a null format gives an empty string, so templates print nothing
            // instead of failing.
            if(ts == null || format == null) {
                return "";
            }

            // These rewrites turn the template's format tokens into TimeSpan custom format tokens;
            // the third one makes "fff", which is a millisecond field.
            format = format.Replace(mu.doz(13049), mu.doz(13025));
            format = format.Replace(mu.doz(13032), mu.doz(14255));
            format = format.Replace(mu.doz(13399), "fff");
            // TimeSpan.ToString throws FormatException for a pattern it cannot read, such as an
            // unescaped literal character.
            return ts.Value.ToString(format, ci);

        }




        /// <summary>
        /// Formats a nullable TimeSpan in race result format. Wraps Scriban functions.
        /// </summary>
        /// <param name="ts">The ts.</param>
        /// <param name="raceResultFormat">The race result format.</param>
        /// <returns></returns>
        public static string FormatRaceResult(TimeSpan? ts, string raceResultFormat)
        {
            // A null time prints as an empty string; otherwise the DateTimeFunctions formatter
            // does the work.
            if(ts == null) {
                return "";
            }
            return DateTimeFunctions.FormatRaceResult(ts.Value, raceResultFormat);
        }


        /// <summary>
        /// Adds the specified nullable timespans.
        /// </summary>
        /// <param name="a">a.</param>
        /// <param name="b">The b.</param>
        /// <returns>The sum of a + b</returns>
        public static TimeSpan Add(TimeSpan? a, TimeSpan? b)
        {
            // A null operand counts as zero, so Add(null, 5s) is 5s and Add(null, null) is
            // TimeSpan.Zero.
            if(a != null && b != null) {
                return a.Value + b.Value;
            }

            if(a != null) {
                return a.Value;
            }

            if(b != null) {
                return b.Value;
            }

            return TimeSpan.Zero;
        }


        /// <summary>
        /// Subtracts the specified a.
        /// </summary>
        /// <param name="a">a.</param>
        /// <param name="b">The b.</param>
        /// <returns>a-b</returns>
        public static TimeSpan Subtract(TimeSpan? a, TimeSpan? b)
        {
            // A null operand counts as zero: Subtract(null, 5s) is -5s, Subtract(5s, null) is 5s.
            if(a != null && b != null) {
                return a.Value - b.Value;
            }

            if(a != null) {
                return a.Value;
            }

            if(b != null) {
                // Negating the ticks gives 0 - b.
                return TimeSpan.FromTicks(b.Value.Ticks * -1);
            }

            return TimeSpan.Zero;
        }


    }
}
