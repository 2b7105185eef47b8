/*
 * Holds a signed duration or time of day as an integer count of 1/10000-second units and converts
 * it to and from text, DateTime, DateTimeOffset, TimeSpan, ticks, Unix seconds and spreadsheet day
 * fractions. Constructors and the static Parse turn text into that unit count. Operators and the
 * arithmetic helpers work directly on the stored integer and return new instances. The many
 * formatting methods split the count with the constants 36000000 (one hour), 600000 (one minute)
 * and 10000 (one second). A Precision argument chooses how many fraction digits survive, by
 * dividing and multiplying by 10 to the power of four minus its numeric value. Apart from
 * constructors, only the Value setter and the instance Round(RoundingMode, Precision) change an
 * existing object.
 */
using evdaro.Assorted;
using evdaro.Localization.Translator;
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.Text;
using System.Threading;

namespace evdaro.Competition
{
    /// <summary>
    /// Ordering through IComparable uses the raw unit count. Because the count is an int, the
    /// representable range is about plus or minus 59.6 hours (2147483647 units divided by 36000000
    /// units per hour).
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(TimeConverter))]
    public class Time : System.IComparable<Time>
    {
        //864000000 units of 1/10000 seconds == excel day
        private const int divider = 864000000;

        /// <summary>
        /// Value in 1/10000 seconds
        /// </summary>
        private int _value;
        /// <summary>
        /// Default precision for the string constructor and the instance GetTime overloads. Nothing
        /// in this class reassigns it, and copy constructors and Clone leave it at this default.
        /// </summary>
        private Precision _precision = Precision.p1_10000;
        /// <summary>
        /// In the non-numeric branch of Parse, any of these characters splits the text, and all of
        /// them are treated alike, so '1:02.5' and '1 02 5' produce the same pieces.
        /// </summary>
        private static string[] separators = { ":", ".", ",", ";", " " };
        /// <summary>
        /// Culture used by the parameterless Excel formatting overloads, so their decimal separator
        /// is '.' whatever the thread culture is.
        /// </summary>
        private static CultureInfo ciUS = new CultureInfo("en-US");

        /// <summary>
        /// Zero units at full precision.
        /// </summary>
        public Time()
        {
            _value = 0;
        }

        /// <summary>
        /// Initializes with value given in 1/10000 seconds
        /// </summary>
        public Time(int value, Precision precision = Precision.p1_10000)
        {
            // A coarser precision truncates the given units toward zero to a multiple of the
            // precision step. With numeric precision value 2 the step is 10^(4-2) = 100, so 12345
            // becomes 12300. Full precision stores the value unchanged.
            if (precision != Precision.p1_10000)
            {
                this._value = GetValue(value, precision);
            }
            else
            {
                this._value = value;
            }
        }

        #region Convert Unix Timestamp

        ///<remarks>https://stackoverflow.com/a/2651907</remarks>
        public static readonly DateTime UnixEpoch =
          new DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
        /// <summary>
        /// Adds the seconds to the UTC epoch and keeps only the time of day, so the date is
        /// dropped. For example, 90061 seconds (one day plus 3661 seconds) yields 1:01:01.
        /// </summary>
        public static Time FromUnixTime(uint epochTime)
        {
            return Competition.Time.FromDateTime(UnixEpoch.AddSeconds(epochTime));
        }
        /// <summary>
        /// Goes through TimeSpan and floors the total seconds, so fractions are dropped: 123456
        /// units (12.3456 s) give 12. The result counts seconds from zero because a Time carries no
        /// date.
        /// </summary>
        public uint ToUnixTime()
        {
            return (uint)Math.Floor(this.ToTimeSpan().TotalSeconds);
        }

        #endregion

        /// <param name="str"> Is allowed to be empty or null see <see cref="Parse(string, bool, Precision)"/></param>
        public Time(string str, bool parseAsHours)
        {
            // A null string becomes empty, and Parse returns 0 for an empty string.
            if (str == null) { str = ""; }
            // Uses the default full precision, so an all-digit string is read as hours, then
            // two-digit minutes and seconds, then four fraction digits.
            _value = Competition.Time.Parse(str, parseAsHours, this._precision);
        }
        /// <param name="str"> Is allowed to be empty or null see <see cref="Parse(string, bool, Precision)"/></param>
        public Time(string str, bool parseAsHours, Precision precision)
        {
            // The precision only scales an all-digit string in Parse. Text containing separators
            // is parsed the same way whatever the precision.
            _value = Competition.Time.Parse(str, parseAsHours, precision);
        }

        /// <summary>
        /// A null source leaves the value at 0. Only the raw value is copied, so the precision
        /// stays at its default.
        /// </summary>
        public Time(Time time)
        {
            if (time != null)
            {
                this.Value = time._value;
            }
        }

        #region static factory methods
        /// <summary>
        /// Takes the clock time of the offset and converts its 100-ns ticks to 1/10000-second units
        /// by dividing by 1000. For example, 12:00:00 gives 432000000.
        /// </summary>
        public static Time FromDateTime(DateTimeOffset time)
        {
            return new Time((int)(time.TimeOfDay.Ticks / 1000), Precision.p1_10000);
        }
        /// <summary>
        /// The date part is ignored, so any DateTime maps into the range of a single day.
        /// </summary>
        public static Time FromDateTime(DateTime time)
        {
            return new Time((int)(time.TimeOfDay.Ticks / 1000), Precision.p1_10000);
        }
        /// <summary>
        /// Multiplying by 1000L makes the multiplication 64-bit, so values near the int range do
        /// not overflow before becoming ticks.
        /// </summary>
        public TimeSpan ToTimeSpan()
        {
            return TimeSpan.FromTicks(_value * 1000L);
        }
        /// <summary>
        /// Dividing ticks by 1000 truncates toward zero. Sub-unit parts of the span below 1/10000 s
        /// are lost.
        /// </summary>
        public static Time FromTimeSpan(TimeSpan time)
        {
            return new Time((int)(time.Ticks / 1000), Precision.p1_10000);
        }
        /// <summary>
        /// Ticks are 100 ns each, so 10000000 ticks (one second) become 10000 units.
        /// </summary>
        public static Time FromTicks(long ticks)
        {
            return new Time((int)(ticks / 1000), Precision.p1_10000);
        }
        ///<remarks>Is allowed to be empty or null. Will be ignored</remarks>
        public static int Parse(string str, bool parseAsHours, Precision precision)
        {
            // Null is handled here too and parses to zero.
            if (str == null) { str = ""; }
            bool isNegative = false;
            // One leading sign character is stripped, and a minus is applied at the end, so
            // '-1:30' is parsed as '1:30' and then negated.
            if (str.StartsWith("-"))
            {
                isNegative = true;
                str = str.Substring(1);
            }
            else if (str.StartsWith("+"))
            {
                str = str.Substring(1);
            }
            int value = 0;

            // A string that int.TryParse accepts is read as packed digits: the lowest four digits
            // (after scaling) are fractions, the next two are seconds, the next two are minutes,
            // and everything above is hours. No separator check or range check applies in this
            // branch.
            if (int.TryParse(str, out int csvval))
            {
                // Scales the number up to four fraction digits. With numeric precision value 2,
                // '13025' becomes 1302500, which splits into fractions 2500, seconds 30, minutes 1
                // and hours 0, giving 902500 units (1:30.25).
                csvval = csvval * (int)(Math.Pow(10, 4 - (int)precision));
                value = csvval % 10000;
                csvval /= 10000;
                int sec = csvval % 100;
                value += sec * 10000;
                csvval /= 100;
                int min = csvval % 100;
                value += min * 10000 * 60;
                csvval /= 100;
                int hr = csvval;
                value += hr * 10000 * 60 * 60;
            }
            else
            {
                string[] parts;
                // At most four pieces are produced, and any further separators stay inside the
                // last piece.
                string[] split = str.Split(separators, 4, StringSplitOptions.None);
                // With parseAsHours the pieces align from the left, so the first piece is hours.
                // Otherwise they align to the right, so the last piece fills the fraction slot.
                // '5.3' becomes [null, null, '5', '3'] and gives 5.3 s, or with parseAsHours it
                // becomes ['5', '3', null, null] and gives 5 h 3 min.
                if (parseAsHours)
                {
                    //parse from the top
                    parts = new string[4];
                    split.CopyTo(parts, 0);
                }
                else
                {
                    //parse from the bottom!
                    parts = new string[4];
                    split.CopyTo(parts, parts.Length - split.Length);
                }

                // Missing or unparsable pieces add nothing instead of failing, so text that is not
                // a time at all yields 0.
                for (int i = 0; i < 4; i++)
                {
                    switch (i)
                    {
                        case 0:
                            if (int.TryParse(parts[i], out int hrs))
                            {
                                // Hours are capped at 24 and minutes at 60. Seconds are added
                                // without a cap.
                                value += Math.Min(hrs, 24) * 3600 * 10000;
                            }
                            break;

                        case 1:
                            if (int.TryParse(parts[i], out int mins))
                            {
                                value += Math.Min(mins, 60) * 60 * 10000;
                            }
                            break;

                        case 2:
                            if (int.TryParse(parts[i], out int secs))
                            {
                                value += secs * 10000;
                            }
                            break;

                        case 3:
                            // The fraction piece is read as digits after a decimal point. It is
                            // trimmed, cut to four characters and right-padded with zeros, so '5'
                            // means 5000 (0.5 s) and '123456' means 1234.
                            if (parts[i] == null) { parts[i] = ""; }

                            parts[i] = parts[i].Trim();
                            if (parts[i].Length > 4)
                            {
                                parts[i] = parts[i].Substring(0, 4);
                            }


                            while (parts[i].Length < 4) { parts[i] += "0"; }
                            if (int.TryParse(parts[i], out int fractions))
                            {
                                value += fractions;
                            }
                            break;
                    }
                }
            }
            if (isNegative)
            {
                value *= -1;
            }
            return value;
        }
        #endregion



        /// <summary>
        /// True when this value lies in the closed range from time minus diff to time plus diff.
        /// Both arguments must be non-null, and a negative diff gives an empty range.
        /// </summary>
        public bool FallsWithin(Time time, Time diff)
        {
            return (time.Value - diff.Value <= Value) && (Value <= time.Value + diff.Value);
        }

        /// <summary>
        /// Raw 1/10000-second count. Setting it changes this object, unlike the operators and
        /// helpers, which return new instances.
        /// </summary>
        public int Value { get => _value; set => _value = value; }
        /// <summary>
        /// Truncates toward zero rather than rounding. Use Round(RoundingMode, Precision) to round.
        /// </summary>
        public int GetValue(Precision precision)
        {
            return GetValue(this._value, precision);
        }

        /// <summary>
        /// Divides in floating point, truncates the quotient to an int and multiplies back.
        /// Negative values move toward zero, so -12345 with a step of 100 gives -12300.
        /// </summary>
        public static int GetValue(int value, Precision precision)
        {
            return (int)((int)(value / Math.Pow(10, 4 - (int)precision)) * Math.Pow(10, 4 - (int)precision));
        }

        /// <summary>
        /// Each component property works on the absolute value, so a negative time reports positive
        /// parts and the sign is visible only through Value. Hours are not wrapped at 24.
        /// </summary>
        public int Hours
        {
            get { return Math.Abs(_value) / 36000000; }
        }

        public int Minutes
        {
            // Minutes within the hour: 45000000 units (1 h 15 min) gives 15.
            get { return Math.Abs(_value) % 36000000 / 600000; }
        }

        public int Seconds
        {
            get { return Math.Abs(_value % 36000000 % 600000) / 10000; }
        }

        /// <summary>
        /// Drops the last fraction digit, so a fraction of 1234 gives 123 ms.
        /// </summary>
        public int Milliseconds
        {
            get { return Math.Abs(_value % 36000000 % 600000 % 10000) / 10; }
        }

        public int Fractions
        {
            // The 1/10000-second remainder within the current second, from 0 to 9999.
            get { return Math.Abs(_value % 36000000 % 600000 % 10000); }
        }

        /// <summary>
        /// Get's the total number of hours this time is representing including fractions after the decimal point
        /// </summary>
        public decimal TotalHours
        {
            // Decimal division keeps the fraction, so 54000000 gives 1.5. Like the other totals,
            // it uses the absolute value.
            get { return ((decimal)Math.Abs(_value) / 36000000); }
        }
        public decimal TotalSeconds
        {
            get { return ((decimal)Math.Abs(_value) / 10000); }
        }
        public decimal TotalMilliseconds
        {
            get { return ((decimal)Math.Abs(_value) / 10); }
        }
        /// <summary>
        /// Returns the total milliseconds, cutting off any excess fractions
        /// </summary>
        public int TrimmedMilliseconds
        {
            get
            {
                // The decimal cast truncates, so 12345 units (1234.5 ms) give 1234.
                return (int)(TotalMilliseconds);
            }
        }


        #region Static helper methods
        [Obsolete("Use ToString() methods instead")]
        public static string GetTime(int value, Precision precision, bool asHours, bool asDifference)
        {
            StringBuilder sb = new StringBuilder();

            // Difference mode writes '- ' or '+ ' (zero counts as '+') and formats the magnitude.
            if (asDifference)
            {
                if (value < 0)
                {
                    value = -1 * value;
                    sb.Append("- ");
                }
                else
                {
                    sb.Append("+ ");
                }
            }

            int hours = value / 36000000;
            // The non-short-circuit | evaluates both sides. Hours are shown when positive, or as
            // '0:' when asHours forces them.
            if (hours > 0 | asHours)
            {
                sb.Append(hours.ToString() + ":");
            }
            int mins = value % 36000000 / 600000;
            if (mins > 0)
            {
                // A written hour field or a two-character sign prefix makes the length exceed 1,
                // so the minutes are then zero-padded.
                if (sb.Length > 1)
                {
                    sb.Append(mins.ToString("00") + ":");
                }
                else
                {
                    sb.Append(mins.ToString("0") + ":");
                }
            }
            else if (sb.Length > 1)
            {
                sb.Append("00:");
            }
            int secs = value % 36000000 % 600000 / 10000;
            // Seconds are written when nonzero or when at most one character precedes them.
            // Otherwise '00' is appended, so 600000 units give '1:00' and zero gives '0'.
            if (secs > 0 || sb.Length < 2)
            {
                if (sb.Length > 1)
                {
                    sb.Append(secs.ToString("00"));
                }
                else
                {
                    sb.Append(secs.ToString("0"));
                }
            }
            else
            {
                sb.Append("00");
            }
            int fractions = value % 36000000 % 600000 % 10000;
            // The fraction format has as many zeros as the precision's numeric value, and the
            // fraction is truncated to that many digits.
            if (precision != Precision.p1_1)
            {
                sb.Append(@".");
                string format = "0";
                for (int i = 0; i < (int)precision - 1; i++)
                {
                    format += "0";
                }
                sb.Append(((int)(fractions / (int)Math.Pow(10, 4 - (int)precision))).ToString(format));
            }
            return sb.ToString();
        }
        #endregion

        #region ToString alternatives #1
        [Obsolete("Use ToDaldemexString() methods instead")]
        public static string GetTimeWithBlanks(int value, Precision precision)
        {
            StringBuilder sb = new StringBuilder();

            int hours = value / 36000000;
            if (hours <= 9)
            {
                sb.Append(" ");
            }
            if (hours > 0)
            {
                sb.Append(hours.ToString("00"));
            }
            else
            {
                sb.Append(" ");
            }
            sb.Append(":");
            int mins = value % 36000000 / 600000;
            if (mins <= 9)
            {
                sb.Append(" ");
            }
            if (mins > 0)
            {
                sb.Append(mins.ToString("00"));
            }
            else
            {
                sb.Append(" ");
            }
            sb.Append(":");
            int secs = value % 36000000 % 600000 / 10000;
            if (secs <= 9)
            {
                sb.Append(mins > 0 ? "0" : " ");
            }
            if (secs > 0)
            {
                sb.Append(secs.ToString("00"));
            }
            else
            {
                sb.Append(mins > 0 ? "0" : " ");
            }
            sb.Append(".");
            int fractions = value % 36000000 % 600000 % 10000;
            sb.Append(fractions.ToString("0000"));
            return sb.ToString();
        }

        [Obsolete("Use ToDaldemexGazString() methods instead")]
        public static string GetGazTime(int value, Precision precision)
        {
            StringBuilder sb = new StringBuilder();

            int hours = value / 36000000;
            if (hours <= 9)
            {
                sb.Append("-");
            }
            if (hours > 0)
            {
                sb.Append(hours.ToString("0"));
            }
            else
            {
                sb.Append("-");
            }
            sb.Append(":");
            int mins = value % 36000000 / 600000;
            if (mins <= 9)
            {
                sb.Append(hours > 0 ? "0" : "-");
            }
            if (mins > 0)
            {
                sb.Append(mins.ToString("0"));
            }
            else
            {
                sb.Append(hours > 0 ? "0" : "-");
            }
            sb.Append(":");
            int secs = value % 36000000 % 600000 / 10000;
            if (secs <= 9)
            {
                sb.Append(mins > 0 || hours > 0 ? "0" : "-");
            }
            if (secs > 0)
            {
                sb.Append(secs.ToString("0"));
            }
            else
            {
                sb.Append(mins > 0 || hours > 0 ? "0" : "-");
            }
            sb.Append(",");
            int fractions = value % 36000000 % 600000 % 10000;
            string fr = "";
            if (precision != Precision.p1_1)
            {
                sb.Append(",");
                string format = "0";
                for (int i = 0; i < (int)precision - 1; i++)
                {
                    format += "0";
                }
                fr = (((int)(fractions / (int)Math.Pow(10, 4 - (int)precision))).ToString(format));
            }
            fr = fr.PadRight(3);
            sb.Append(fr);
            return sb.ToString();
        }


        [Obsolete("Use ToString() methods instead")]
        public static string GetTimeWithZeros(int value, Precision precision)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append((value / 36000000).ToString("00"));
            sb.Append(":");
            sb.Append((value % 36000000 / 600000).ToString("00"));
            sb.Append(":");
            sb.Append((value % 36000000 % 600000 / 10000).ToString("00"));
            sb.Append(",");
            sb.Append((value % 36000000 % 600000 % 10000).ToString("000"));
            return sb.ToString();
        }

        #endregion

        #region ToString alternatives #2
        [Obsolete("Use ToString() methods instead")]
        public static string GetTime(int value, Precision precision, bool asHours)
        {
            return GetTime(value, precision, asHours, false);
        }
        [Obsolete("Use ToString() methods instead")]
        public string GetTime(bool asHours)
        {
            return GetTime(_value, _precision, asHours, false);
        }

        [Obsolete("Use ToString() methods instead")]
        public string GetTime(Precision precision, bool asHours)
        {
            return GetTime(_value, precision, asHours, false);
        }

        [Obsolete("Use ToString() methods instead")]
        public string GetGAZTime(Precision precision, bool asHours)
        {
            return GetGazTime(_value, precision);
        }
        [Obsolete("Use ToString() methods instead")]
        public string GetTimeWithZeros(Precision precision)
        {
            return GetTimeWithZeros(_value, precision);
        }
        [Obsolete("Use ToString() methods instead")]
        public string GetTimeWithBlanks(Precision precision)
        {
            return GetTimeWithBlanks(_value, precision);
        }
        [Obsolete("Use ToString() methods instead")]
        public string GetPlainTime(Precision precision, bool asHours)
        {
            // Removes every occurrence of a localized resource string and every colon from the
            // GetTime text.
            return GetTime(_value, precision, asHours, false).Replace(StringResources.GetString(285), "").Replace(":", "");
        }
        [Obsolete("Use ToString() methods instead")]
        public static string GetDifferenceTime(int value, Precision precision)
        {
            // A zero difference gives an empty string instead of a '+ ' prefixed zero.
            if (value == 0) { return ""; }
            return GetTime(value, precision, false, true);
        }

        [Obsolete("Use ToString() methods instead")]
        public string GetDifferenceTime(Precision precision, bool asHours)
        {
            // Unlike the static overload, zero is still formatted, with a '+ ' prefix.
            return Time.GetTime(_value, precision, asHours, true);
        }
        #endregion

        #region operators
        /// <summary>
        /// Compares a Time with a bool as a validity test. 'x == true' holds only for a non-null
        /// positive value, and 'x == false' holds for null or exactly zero, so a negative time
        /// matches neither. No Time-to-Time == is declared, so comparing two Time objects with ==
        /// is reference equality; use Equals or CompareTo to compare values.
        /// </summary>
        public static bool operator ==(Time a, bool mustBeValid)
        {
            if (mustBeValid)
            {
                return (a != null && a.Value > 0);
            }
            else
            {
                return (a == null || a.Value == 0);
            }
        }

        public static bool operator !=(Time a, bool b)
        {
            return !(a == b);
        }

        /// <summary>
        /// The result is a new full-precision instance built from the raw sum. Both operands must
        /// be non-null.
        /// </summary>
        public static Time operator +(Time a, Time b)
        {
            return new Time(a._value + b._value);
        }

        public static Time operator -(Time a, Time b)
        {
            return new Time(a._value - b._value);
        }

        /// <summary>
        /// The comparison operators compare raw values directly and need non-null operands.
        /// </summary>
        public static bool operator >(Time a, Time b)
        {
            return a._value > b._value;
        }

        public static bool operator >=(Time a, Time b)
        {
            return a._value >= b._value;
        }

        public static bool operator <(Time a, Time b)
        {
            return a._value < b._value;
        }

        public static bool operator <=(Time a, Time b)
        {
            return a._value <= b._value;
        }
        #endregion

        public Time AddSeconds(int seconds)
        {
            // Returns a new instance and leaves this one unchanged.
            return new Time(_value + (seconds * 10000));
        }
        public Time AddSeconds(float seconds)
        {
            // The float is scaled and truncated toward zero, so 1.23456 adds about 12345 units;
            // float rounding can shift the last unit.
            return new Time(_value + (int)(seconds * 10000));
        }

        public Time Subtract(Time time)
        {
            return Subtract(time, Precision.p1_10000);
        }

        /// <summary>
        /// A null argument returns this same object, not a copy, so a caller that later changes the
        /// result through Value or Round also changes this object.
        /// </summary>
        public Time Subtract(Time time, Precision precision)
        {
            if (time == null)
            {
                return this;
            }
            // The difference is truncated toward zero to the precision step.
            return new Time(GetValue(_value - time._value, precision));
        }

        /// <summary>
        /// Supports only Precision.p1_100 and throws NotImplementedException for any other
        /// precision. The difference is truncated, then raised by 100 units (0.01 s) when the
        /// dropped remainder is above 50. So 12351 becomes 12400, while 12350 stays at 12300.
        /// </summary>
        public Time SubtractWithRounding(Time time, Precision precision)
        {
            if (time == null)
            {
                return this;
            }
            int diff = _value - time.Value;
            int newDiff = GetValue(diff, precision);
            int remainder = diff - newDiff;

            if (precision == Precision.p1_100)
            {
                if (remainder > 50)
                {
                    newDiff += 100;
                }
            }
            else
            {
                throw new NotImplementedException();
            }
            return new Time(newDiff);
        }

        /// <summary>
        /// Takes start first and finish second and returns finish minus start as truncated raw
        /// units. The instance Subtract returns this minus its argument instead.
        /// </summary>
        public static int Subtract(Time start, Time finish, Precision precision)
        {
            return GetValue(finish._value - start._value, precision);
        }

        public Time Add(Time time)
        {
            return Add(time, Precision.p1_10000);
        }

        /// <summary>
        /// As with Subtract, a null argument returns this same object.
        /// </summary>
        public Time Add(Time time, Precision precision)
        {
            if (time == null)
            {
                return this;
            }
            return new Time(GetValue(_value + time._value, precision));
        }

        /// <summary>
        /// Truncates toward zero exactly like GetValue, so 12399 with a step of 100 gives 12300.
        /// </summary>
        public static int Round(int value, Precision precision)
        {
            return (int)((int)(value / Math.Pow(10, 4 - (int)precision)) * Math.Pow(10, 4 - (int)precision));
        }

        /// <summary>
        /// Returns a new truncated instance. The argument must be non-null.
        /// </summary>
        public static Time GetTrimmed(Time time, Precision precision)
        {
            return new Time(GetValue(time._value, precision));
        }

        /// <summary>
        /// Changes this object. The value is scaled to whole units of the chosen precision as a
        /// decimal, rounded with the mode, then scaled back. For example, Value 12345 with p1_100
        /// becomes 123.45, RoundUp gives 124, and the stored value becomes 12400. Precisions
        /// outside the five listed throw NotSupportedException.
        /// </summary>
        public void Round(RoundingMode round, Precision precision)
        {
            decimal time;

            switch (precision)
            {
                case Precision.p1_1:
                    time = (decimal)this.Value / 10000m;
                    break;

                case Precision.p1_10:
                    time = (decimal)this.Value / 1000m;
                    break;

                case Precision.p1_100:
                    time = (decimal)this.Value / 100m;
                    break;

                case Precision.p1_1000:
                    time = (decimal)this.Value / 10m;
                    break;

                case Precision.p1_10000:
                    time = (decimal)this.Value;
                    break;

                default:
                    throw new NotSupportedException();
            }


            time = Round(round, time);


            switch (precision)
            {
                case Precision.p1_1:
                    time *= 10000m;
                    break;

                case Precision.p1_10:
                    time *= 1000m;
                    break;

                case Precision.p1_100:
                    time *= 100m;
                    break;

                case Precision.p1_1000:
                    time *= 10m;
                    break;

                case Precision.p1_10000:
                    break;

                default:
                    throw new NotSupportedException();
            }
            Value = (int)time;
        }
        /// <summary>
        /// Rounds the value to a whole number using the given rounding mode
        /// </summary>
        public static decimal Round(RoundingMode round, decimal time)
        {
            // Trim and RoundDown both truncate toward zero, so -1.5 gives -1. Round sends
            // midpoints away from zero, so 2.5 gives 3. RoundUp gives the ceiling: 1.2 gives 2,
            // and -1.5 gives -1 through truncation. A mode not listed returns the input unchanged.
            decimal remainder = time - Math.Truncate(time);
            switch (round)
            {
                case RoundingMode.Trim:
                case RoundingMode.RoundDown:
                    time = Math.Truncate(time);
                    break;

                case RoundingMode.Round:
                    time = Math.Round(time, MidpointRounding.AwayFromZero);
                    break;

                case RoundingMode.RoundUp:
                    if (remainder > 0.0m)
                    {
                        time = Math.Ceiling(time);
                    }
                    else
                    {
                        time = Math.Truncate(time);
                    }
                    break;
            }
            return time;
        }

        public decimal GetExcelValue()
        {
            // The value as a fraction of a 24-hour day, in the same form as spreadsheet time
            // serials: 432000000 units (12:00) give 0.5. The sign is kept.
            return (_value / (decimal)divider);
        }

        public string GetExcelRuntime()
        {
            return GetExcelRuntime(Time.ciUS);
        }
        /// <summary>
        /// Writes an optional hour, then minutes and seconds, then the culture's decimal separator
        /// and three fraction digits. The fourth digit is cut off, not rounded. A '-' marks
        /// negatives, and the digits come from the magnitude. For example, 902500 gives '1:30.250'
        /// and 50000 gives '0:05.000'.
        /// </summary>
        public string GetExcelRuntime(CultureInfo ci)
        {
            //this one doesn't round!!!!
            StringBuilder sb = new StringBuilder();
            if (_value < 0)
            {
                sb.Append("-");
            }
            int val = Math.Abs(_value);

            if (val / 36000000 > 0)
            {
                sb.Append((val / 36000000).ToString() + ":");
            }
            if (sb.Length > 1)
            {
                sb.Append((val % 36000000 / 600000).ToString("00") + ":");
            }
            else
            {
                sb.Append((val % 36000000 / 600000).ToString("0") + ":");
            }
            // Seconds always get two digits here because the minute field already makes the length
            // at least 2.
            if (((val % 36000000 % 600000) / 10000) > 0 || sb.Length < 2)
            {
                if (sb.Length > 1)
                {
                    sb.Append((val % 36000000 % 600000 / 10000).ToString("00"));
                }
                else
                {
                    sb.Append((val % 36000000 % 600000 / 10000).ToString("0"));
                }
            }
            else
            {
                sb.Append("00");
            }
            sb.Append(ci.NumberFormat.NumberDecimalSeparator);
            string format = "0";
            for (int i = 0; i < 2; i++)
            {
                format += "0";
            }
            sb.Append(((val % 36000000 % 600000 % 10000) / (int)Math.Pow(10, 1)).ToString(format));
            return sb.ToString();
        }

        public string GetExcelDaytime()
        {
            return GetExcelDaytime(Time.ciUS);
        }

        /// <summary>
        /// Like GetExcelRuntime, but hours are always written, so minutes and seconds are always
        /// two digits: 902500 gives '0:01:30.250'.
        /// </summary>
        public string GetExcelDaytime(CultureInfo ci)
        {
            StringBuilder sb = new StringBuilder();
            int val = this.Value;
            if (val < 0)
            {
                val *= -1;
                sb.Append("-");
            }
            sb.Append((val / 36000000).ToString() + ":");
            if (sb.Length > 1)
            {
                sb.Append((val % 36000000 / 600000).ToString("00") + ":");
            }
            else
            {
                sb.Append((val % 36000000 / 600000).ToString("0") + ":");
            }
            if (((val % 36000000 % 600000) / 10000) > 0 || sb.Length < 2)
            {
                if (sb.Length > 1)
                {
                    sb.Append((val % 36000000 % 600000 / 10000).ToString("00"));
                }
                else
                {
                    sb.Append((val % 36000000 % 600000 / 10000).ToString("0"));
                }
            }
            else
            {
                sb.Append("00");
            }
            sb.Append(ci.NumberFormat.NumberDecimalSeparator);
            string format = "0";
            for (int i = 0; i < 2; i++)
            {
                format += "0";
            }
            sb.Append(((val % 36000000 % 600000 % 10000) / (int)Math.Pow(10, 1)).ToString(format));
            return sb.ToString();
        }

        /// <summary>
        /// Writes the whole seconds, including hours and minutes converted to seconds, then '.' and
        /// the fraction truncated to the precision's digit count. For example, 902500 gives '90.25'
        /// at numeric precision value 2.
        /// </summary>
        public string GetTotalSeconds(Precision precision)
        {
            StringBuilder sb = new StringBuilder();
            int val = this._value / 10000;
            sb.Append(val.ToString());
            if (precision != Precision.p1_1)
            {
                sb.Append(@".");
                string format = "0";
                for (int i = 0; i < (int)precision - 1; i++)
                {
                    format += "0";
                }
                sb.Append(((int)((_value % 36000000 % 600000 % 10000) / (int)Math.Pow(10, 4 - (int)precision))).ToString(format));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Same layout as GetTotalSeconds, but with a comma as the separator.
        /// </summary>
        public string GetTotalSecondsLED(Precision precision)
        {
            StringBuilder sb = new StringBuilder();
            int val = this._value / 10000;
            sb.Append(val.ToString());
            if (precision != Precision.p1_1)
            {
                sb.Append(@",");
                string format = "0";
                for (int i = 0; i < (int)precision - 1; i++)
                {
                    format += "0";
                }
                sb.Append(((int)((_value % 36000000 % 600000 % 10000) / (int)Math.Pow(10, 4 - (int)precision))).ToString(format));
            }
            return sb.ToString();
        }

        public string ToRuntimeOrSeconds(Precision precision, bool showHoursAndMonutesIfNeeded)
        {
            // Chooses between clock-style runtime text and a plain seconds count.
            if (showHoursAndMonutesIfNeeded)
            {
                return this.ToRuntime(precision);
            }
            else
            {
                return this.ToSecondsString(precision);
            }
        }


        public override string ToString()
        {
            // Full four-digit fraction in time-of-day layout, so hours and two-digit minutes
            // always appear, for example '0:01:30' followed by the fraction.
            return ToString(Precision.p1_10000, true);
        }

        public string ToString(bool timeofday)
        {
            return ToString(this._value, Precision.p1_10000, timeofday);
        }
        public string ToRuntime(Precision precision)
        {
            return ToString(this._value, precision, false);
        }
        public string ToString(Precision precision, bool timeofday, RoundingMode roundingMode = RoundingMode.Trim)
        {
            return ToString(_value, precision, timeofday, roundingMode);
        }
        /// <summary>
        /// Writes the sign first and formats the magnitude. Hours appear when nonzero or when
        /// timeofday is set. Minutes are padded only after hours, and seconds are padded when
        /// anything precedes them. Tracing 902500 with numeric precision value 2 and no timeofday
        /// gives '1:30.25', and 50000 gives '5.00'.
        /// </summary>
        public static string ToString(int value, Precision precision, bool timeofday, RoundingMode roundingMode = RoundingMode.Trim)
        {
            StringBuilder sb = new StringBuilder();

            if (value < 0)
            {
                sb.Append("-");
                value *= -1;
            }

            // Only RoundingMode.Round rounds here, half away from zero to the precision step, so
            // 12995 with step 100 becomes 13000 and prints '1.30'. Every other mode truncates.
            if (roundingMode == RoundingMode.Round)
            {
                value = (int)(Math.Round(value / (decimal)(int)Math.Pow(10, 4 - (int)precision), MidpointRounding.AwayFromZero) * (int)Math.Pow(10, 4 - (int)precision)); // round always
            }

            int hr = value / 36000000;
            int min = (value % 36000000) / 600000;
            int sec = (value % 36000000 % 600000) / 10000;
            int fr = (value % 36000000 % 600000 % 10000);

            if (hr > 0 | timeofday)
            {
                sb.Append(hr.ToString() + @":");
            }

            // When minutes are zero and no hours are shown, the minute field is left out entirely,
            // so a value under a minute prints as seconds only.
            if (min == 0)
            {
                if (hr > 0 | timeofday)
                {
                    sb.Append(@"00:");
                }
            }
            else if (min < 10)
            {
                if (hr > 0 | timeofday)
                {
                    sb.Append(@"0" + min.ToString() + @":");
                }
                else
                {
                    sb.Append(min.ToString() + @":");
                }
            }
            else
            {
                sb.Append(min.ToString() + @":");
            }

            if (sec < 10)
            {
                if (hr > 0 | min > 0 | timeofday)
                {
                    sb.Append(@"0" + sec.ToString());
                }
                else
                {
                    sb.Append(sec.ToString());
                }
            }
            else
            {
                sb.Append(sec.ToString());
            }

            if (precision != Precision.p1_1)
            {
                sb.Append(@".");
                string format = "";
                // The fraction has exactly as many digits as the precision's numeric value.
                // Precision.p1_1 writes no separator and no fraction.
                for (int i = 0; i < (int)precision; i++)
                {
                    format += "0";
                }
                fr = (int)(fr / (int)Math.Pow(10, 4 - (int)precision));
                sb.Append(fr.ToString(format));
            }
            return sb.ToString();
        }

        public string ToFullString(Precision precision)
        {
            return ToFullString(this._value, precision);
        }

        /// <summary>
        /// Fixed zero-padded HH:MM:SS. A fraction follows when the precision's numeric value is
        /// above zero, for example '00:01:30.25' for 902500 at value 2. Hours may take more than
        /// two digits.
        /// </summary>
        public static string ToFullString(int value, Precision precision)
        {
            int hr = value / 36000000;
            int min = (value % 36000000) / 600000;
            int sec = (value % 36000000 % 600000) / 10000;
            int fr = (value % 36000000 % 600000 % 10000);
            StringBuilder sb = new StringBuilder();
            sb.Append(hr.ToString("00") + ":");
            sb.Append(min.ToString("00") + ":");
            sb.Append(sec.ToString("00"));
            if (precision > 0)
            {
                string format = "";
                for (int i = 0; i < (int)precision; i++)
                {
                    format += "0";
                }
                sb.Append("." + ((int)(fr / (int)Math.Pow(10, 4 - (int)precision))).ToString(format));
            }
            return sb.ToString();
        }

        public string ToDaldemexTime(Precision precision)
        {
            return ToDaldemexTime(this._value, precision);
        }
        /// <summary>
        /// Hours, minutes and seconds are each formatted with the '0i' pattern and joined by a
        /// resource string, and seconds are followed by 's'. Precision.p1_1 adds 't' in place of a
        /// fraction. Otherwise the fraction is formatted with a pattern of 'd' characters, and the
        /// second loop appends one literal 'd' for each place between the precision and four.
        /// </summary>
        public static string ToDaldemexTime(int value, Precision precision)
        {
            int hr = value / 36000000;
            int min = (value % 36000000) / 600000;
            int sec = (value % 36000000 % 600000) / 10000;
            int fr = (value % 36000000 % 600000 % 10000);
            StringBuilder sb = new StringBuilder();
            sb.Append(hr.ToString("0i") + StringResources.GetString(32664));
            sb.Append(min.ToString("0i") + StringResources.GetString(32664));
            sb.Append(sec.ToString("0i") + @"s");
            if (precision == Precision.p1_1)//spezial
            {
                sb.Append(@"t");
            }
            else
            {
                string format = "";
                for (int i = 0; i < (int)precision; i++)
                {
                    format += "d";
                }
                sb.Append(((int)(fr / (int)Math.Pow(10, 4 - (int)precision))).ToString(format));
                format = "";
                for (int i = (int)precision + 1; i <= 4; i++)
                {
                    format += "d";
                }
                sb.Append(format);//Ziffern anhängen da immer 4 Stellig
            }
            return sb.ToString();
        }

        public string ToDaldemexGazTime(Precision precision)
        {
            return ToDaldemexGazTime(this._value, precision);
        }

        public static string ToDaldemexGazTime(int value, Precision precision)
        {
            // The filler character marks negative input: '-' when negative, '0' otherwise. It goes
            // into leading places that would otherwise hold a zero.
            string emptyChar = value < 0 ? "-" : "0";
            if (value < 0)
            {
                value *= -1;
            }
            int hr = value / 36000000;
            int min = (value % 36000000) / 600000;
            int sec = (value % 36000000 % 600000) / 10000;
            int fr = (value % 36000000 % 600000 % 10000);
            // Full precision is lowered to p1_1000 before the fraction is formatted.
            if (precision == Precision.p1_10000)
            {
                precision = Precision.p1_1000;
            }

            StringBuilder sb = new StringBuilder();
            // Every field gets '0' spacers before its digits. Tracing 902500 with p1_1 gives
            // '000', then '0001', then '030', then '0', that is '00000010300'. With -902500 the
            // minute field becomes '0-01'.
            if (hr == 0)
            {
                sb.Append("0" + (min >= 10 ? emptyChar : "0") + "0");
            }
            else if (hr < 10)
            {
                sb.Append(string.Format("0{0}0{1}", emptyChar, hr));
            }
            else
            {
                sb.Append(string.Format("00{0}", hr));
            }
            if (min == 0)
            {
                if (hr > 0)
                {
                    sb.Append("00");
                }
                else
                {
                    sb.Append("0" + (sec >= 10 ? emptyChar : "0") + "0");
                }
            }
            else if (min < 10)
            {
                if (hr > 0)
                {
                    sb.Append(string.Format("00{0}", min));
                }
                else
                {
                    sb.Append(string.Format("0{0}0{1}", emptyChar, min));
                }
            }
            else
            {
                sb.Append(string.Format("00{0}", min));
            }
            if (sec == 0)
            {
                if (hr > 0 || min > 0)
                {
                    sb.Append("0");
                }
                else
                {
                    sb.Append(emptyChar + "0");
                }
            }
            else if (sec < 10)
            {
                if (hr > 0 || min > 0)
                {
                    sb.Append(string.Format("0{0}", sec));
                }
                else
                {
                    sb.Append(string.Format("{0}0{1}", emptyChar, sec));
                }
            }
            else
            {
                sb.Append(string.Format("0{0}", sec));
            }
            if (precision == Precision.p1_1)//spezial
            {
                sb.Append("0"); //weil G daran hängt im gaz
            }
            else
            {
                sb.Append("0");
                string format = "";
                for (int i = 0; i < (int)precision; i++)
                {
                    format += "0";
                }
                sb.Append(((int)(fr / (int)Math.Pow(10, 4 - (int)precision))).ToString(format));
                format = "";
                // Trailing zeros fill the places from the precision up to the third.
                for (int i = (int)precision + 1; i <= 3; i++)
                {
                    format += "0";
                }
                sb.Append(format);
            }
            return sb.ToString();
        }

        public string ToDaldemexGazRuntimeOrSecondsString(Precision precision, bool showHoursAndMinutesIfNeeded)
        {
            if (showHoursAndMinutesIfNeeded)
            {
                return this.ToDaldemexGazTime(precision);
            }
            else
            {
                return this.ToDaldemexGazSecondsString(precision);
            }
        }

        public string ToDaldemexGazSecondsString(Precision precision)
        {
            return ToDaldemexGazSecondsString(this._value, precision);
        }

        public static string ToDaldemexGazSecondsString(int value, Precision precision)
        {
            // Splits the whole-second count by decimal digit groups, not by 60. The last two
            // digits become sec, the next two become min, and the rest become hr. So 902500 units
            // (90 s) give sec 90, min 0 and hr 0, and with p1_1 the output is '000000900'.
            int total_seconds = value / 10000;
            int hr = total_seconds / 10000;
            int min = (total_seconds % 10000) / 100;
            int sec = (total_seconds % 10000) % 100;
            int fr = (value % 10000); //leftover fractions
            // As in ToDaldemexGazTime, full precision is lowered to p1_1000.
            if (precision == Precision.p1_10000)
            {
                precision = Precision.p1_1000;
            }
            StringBuilder sb = new StringBuilder();

            if (hr == 0)
            {
                sb.Append("000");
            }
            else if (hr < 10)
            {
                sb.Append("0" + hr.ToString() + "0");
            }
            else
            {
                sb.Append(hr.ToString() + "0");
            }
            if (min == 0)
            {
                if (hr > 0)
                {
                    sb.Append("00");
                }
                else
                {
                    sb.Append("000");
                }
            }
            else if (min < 10)
            {
                if (hr > 0)
                {
                    sb.Append("0" + min.ToString() + "0");
                }
                else
                {
                    sb.Append("0" + min.ToString() + "0");
                }
            }
            else
            {
                sb.Append(min.ToString() + "0");
            }
            if (sec == 0)
            {
                if (hr > 0 || min > 0)
                {
                    sb.Append("0");
                }
                else
                {
                    sb.Append("-");
                }
            }
            else if (sec < 10)
            {
                if (hr > 0 || min > 0)
                {
                    sb.Append("0" + sec.ToString());
                }
                else
                {
                    sb.Append("0" + sec.ToString());
                }
            }
            else
            {
                sb.Append(sec.ToString());
            }
            if (precision == Precision.p1_1)
            {
                sb.Append("0");
            }
            else
            {
                sb.Append("0");
                string format = "";
                for (int i = 0; i < (int)precision; i++)
                {
                    format += "0";
                }
                sb.Append(((int)(fr / (int)Math.Pow(10, 4 - (int)precision))).ToString(format));
                format = "";
                for (int i = (int)precision + 1; i <= 3; i++)
                {
                    format += "0";
                }
                sb.Append(format);
            }
            return sb.ToString();
        }
        public string ToSecondsString(Precision precision)
        {
            return ToSecondsString(this._value, precision);
        }
        /// <summary>
        /// Writes the minus sign once and formats the magnitude as whole seconds plus a truncated
        /// fraction. For example, -902500 gives '-90.25' at numeric precision value 2.
        /// </summary>
        public static string ToSecondsString(int value, Precision precision)
        {
            StringBuilder sb = new StringBuilder();
            if (value < 0)
            {
                sb.Append(@"-");
                value *= -1;
            }
            int val = value / 10000;
            sb.Append(val.ToString());
            if (precision != Precision.p1_1)
            {
                sb.Append(@".");
                string format = "0";
                for (int i = 0; i < (int)precision - 1; i++)
                {
                    format += "0";
                }
                sb.Append(((value % 36000000 % 600000 % 10000) / (int)(Math.Pow(10, 4 - (int)precision))).ToString(format));
            }

            return sb.ToString();
        }

        public string ToDifferenceString(Precision precision)
        {
            return ToDifferenceString(this._value, precision, false);
        }
        public string ToDifferenceString(Precision precision, bool asTimeOfDay)
        {
            return ToDifferenceString(this._value, precision, asTimeOfDay);
        }
        /// <summary>
        /// Adds '-' for negative values and '+' for positive values; zero gets no sign. The sign
        /// comes from the value before truncation, so 5 units at step 100 print as '+0.00'.
        /// </summary>
        public static string ToDifferenceString(int value, Precision precision, bool asTimeOfDay)
        {
            bool isNegative = value < 0;
            if (value < 0)
            {
                value *= -1;
            }

            string str = ToString(value, precision, asTimeOfDay, RoundingMode.Trim);

            if (isNegative)
            {
                return "-" + str;
            }
            else if (value > 0)
            {
                return "+" + str;
            }
            else
            {
                return str;
            }
        }

        /// <summary>
        /// A new instance on every read, so changing a returned Zero never affects later reads.
        /// </summary>
        public static Time Zero { get { return new Time(); } }

        #region Display helpers

        public string ToHoursMinutes()
        {
            // Hours are not wrapped at 24, and the sign is dropped.
            return this.Hours.ToString("00") + ":" + this.Minutes.ToString("00");
        }
        public string ToHoursMinutesSeconds()
        {
            // The separator between the fields comes from a resource string.
            return this.Hours.ToString("0#") + StringResources.GetString(32184) + this.Minutes.ToString("0#") + StringResources.GetString(32184) + this.Seconds.ToString("0#");
        }

        public string ToHoursMinutesSecondsLabeled()
        {
            // A newline and the literal 'HOURS' follow the hour digits, then 'm' and 's' labels
            // follow the minutes and seconds.
            return this.Hours.ToString("0#") + "\nHOURS" + this.Minutes.ToString("0#") + @"m" + this.Seconds.ToString("0#") + @"s";
        }
        /// <summary>
        /// Leaves out leading zero units. Hours appear only when nonzero, and minutes appear when
        /// hours or minutes are nonzero. Seconds always end with a newline and 'SEC'.
        /// </summary>
        public string ToHoursMinutesSecondsShortenedAndLabeled()
        {
            if (this.Hours > 0)
            {
                return this.Hours.ToString("0i") + "\nHOURS" + this.Minutes.ToString("0i") + StringResources.GetString(32175) + this.Seconds.ToString("0i") + "\nSEC";
            }
            else
            {
                if (this.Minutes > 0)
                {
                    return this.Minutes.ToString("0i") + StringResources.GetString(32175) + this.Seconds.ToString("0i") + "\nSEC";
                }
                else
                {
                    return this.Seconds.ToString("0i") + "\nSEC";
                }
            }
        }

        public Time Clone()
        {
            // Copies only the raw value, so the precision resets to its default.
            return new Time(this._value);
        }

        // Adding a method to prepare clean ms time form for reference to a timing file " 0 : 0 : 0 : 0 "
        public string ToFileString()
        {
            // The fraction is written without padding, so a remainder of 500 units prints as
            // '500'.
            return this.Hours.ToString("0#") + @" : " + this.Minutes.ToString("0#") + @" : " + this.Seconds.ToString("0#") + @" : " + this.Fractions.ToString("0");
        }

        /// <summary>
        /// Parses a value given in seconds, accepting either comma or point as decimal separator
        /// </summary>
        internal static Time FromSecondsText(string str)
        {
            if (str == null) { str = ""; }
            bool isNegative = false;
            if (str.StartsWith("-"))
            {
                isNegative = true;
                str = str.Substring(1);
            }
            else if (str.StartsWith("+"))
            {
                str = str.Substring(1);
            }
            int value = 0;


            decimal csvval;

            // Both ',' and '.' are replaced with the current culture's decimal separator, so '1,5'
            // and '1.5' both give 15000 units.
            str = str.Replace(",",
            Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator);
            str = str.Replace(".",
            Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator);
            // The parse uses the current culture, matching the replacement above. Its result flag
            // is ignored, so on failure csvval stays at 0 and a zero time is returned.
            decimal.TryParse(str, out csvval);
            // The cast truncates toward zero beyond four fraction digits, so '1.23456' gives
            // 12345.
            value = (int)(csvval * 10000);

            if (isNegative)
            {
                value *= -1;
            }
            return new Time(value);
        }
        #endregion

        public static Time GetRandomTime(string min, string max, bool isTimeOfDay)
        {
            {
                // Both strings go through Parse, so invalid text counts as 0. isTimeOfDay selects
                // left-aligned (hours-first) reading of the pieces.
                Time tmin = new Time(min, isTimeOfDay);
                Time tmax = new Time(max, isTimeOfDay);
                return new Time(Assorted.Random.Rnd.Next(tmin.Value, tmax.Value));
            }
        }

        public static Time GetRandomTime(Time starttime, TimeSpan maximumRuntime)
        {
            // TotalMilliseconds times 10 converts to 1/10000-second units, so two minutes span
            // 1200000 units after starttime.
            return new Time(Assorted.Random.Rnd.Next(starttime.Value, starttime.Value + (int)(maximumRuntime.TotalMilliseconds * 10)));
        }

        public static Time GetRandomTime(Time time, int secondsDeviation)
        {
            System.Random rnd = Assorted.Random.Rnd;
            // The offset is drawn in hundredths of a second. For 3 seconds, Next receives -300 and
            // 300, and the draw divided by 100f becomes seconds through FromSeconds(float).
            return time + FromSeconds((rnd.Next(-1 * secondsDeviation * 100, secondsDeviation * 100)) / 100f);
        }

        public static Time FromSeconds(int seconds)
        {
            // Uses int arithmetic, so seconds * 10000 must stay within the int range.
            return new Time(seconds * 10000);
        }
        public static Time FromSeconds(decimal seconds)
        {
            // Places beyond four decimals are truncated toward zero.
            return new Time((int)(seconds * 10000));
        }

        public static Time FromSeconds(float seconds)
        {
            return new Time((int)(seconds * 10000));
        }

        public static Time FromExcel(double dbl)
        {
            // Converts an OLE Automation date and keeps only its time of day, so 1.25 (one day and
            // six hours) gives 6:00:00.
            return FromDateTime(DateTime.FromOADate(dbl));
        }

        public DateTime ToDateTime()
        {
            // Puts the components on a fixed date. The DateTime constructor throws for 24 or more
            // hours, and sub-millisecond fractions are dropped.
            return new DateTime(1900, 1, 1, Hours, Minutes, Seconds, Milliseconds);
        }

        public double ToOLEAutomationTime()
        {
            // Adds the span to OLE Automation date zero, so the result is the day fraction: 12:00
            // gives 0.5.
            DateTime date = DateTime.FromOADate(0);
            return (date.Add(ToTimeSpan())).ToOADate();
        }

        public long GetTicks()
        {
            // The 64-bit multiply keeps the result from overflowing.
            return _value * 1000L;
        }

        public int CompareTo(Time other)
        {
            // A null other makes this instance sort first. Otherwise the raw difference is
            // returned, and its sign gives the order.
            if (other == null) { return -1; }
            return _value - other._value;
        }

        public override bool Equals(object obj)
        {
            // Value equality on the raw count only. Precision is ignored, which matches
            // GetHashCode hashing the same value.
            var time = obj as Time;
            return time != null && this.Value == time.Value;
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }
    }
}
