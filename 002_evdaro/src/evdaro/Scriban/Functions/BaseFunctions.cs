/*
 * Root-level template helpers for formatting race results, dates, numbers and timespans,
 * converting values to seconds, padding text and removing accents. Most methods inspect the
 * runtime type of an untyped value and hand it to the DateTimeFunctions, TimeSpanFunctions or
 * StringFunctions helpers. The two formatting entry points catch exceptions and return the
 * exception message as the output text, so a bad format or culture name appears in the rendered
 * template instead of aborting it. When no type case matches, they fall back to the value's
 * ToString, or an empty string for null.
 */
using evdaro.Assorted;
using evdaro.Competition;

using Scriban;
using Scriban.Runtime;


using System;
using System.Dynamic;
using System.Globalization;
using static evdaro.Assorted.StringExtensions;
using static System.ArgumentOutOfRangeException;

#nullable enable

namespace evdaro.Scriban.Functions
{
    public class BaseFunctions : global::Scriban.Runtime.ScriptObject
    {



        #region common formats

        public static string TrimPad(string text, int length, enumAlignment alignment = enumAlignment.Left)
        {
            return text.Trim(length, alignment, "#", false);
        }

        public static string FormatRaceResult(object obj, string raceResultFormat)
        {


            try
            {

                // This first pass converts strings and plain numbers to a TimeSpan through
                // ToTimeSpan so the second switch can format them. A parse that yields no value
                // leaves obj null, which ends as an empty string.
                switch (obj)
                {
                    case string str:
                        obj = ToTimeSpan(str);
                        break;

                    case int num:
                        obj = ToTimeSpan(num);
                        break;

                    case long num:
                        obj = ToTimeSpan(num);
                        break;

                    case double num:
                        obj = ToTimeSpan(num);
                        break;

                    default:
                        break;
                }

                // DateTime and DateTimeOffset contribute only their time of day, so a DateTime at
                // 01:02:03 on any day formats the same as the TimeSpan 01:02:03.
                switch (obj)
                {
                    case DateTime num:
                        return DateTimeFunctions.FormatRaceResult(num.TimeOfDay, raceResultFormat);

                    case TimeSpan num:
                        return DateTimeFunctions.FormatRaceResult(num, raceResultFormat);

                    case DateTimeOffset num:
                        return DateTimeFunctions.FormatRaceResult(num.TimeOfDay, raceResultFormat);

                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                return ex.Message;
            }

            return obj?.ToString() ?? "";
        }

        public static string Format(object obj, string format, string cultureInfoName = null)
        {

            CultureInfo ci = null;

            try
            {
                // A null or empty culture name leaves ci null, so dates fall back to the current
                // culture inside DateTimeFunctions.Format and numbers use the current culture in
                // ToString. An unknown name throws here, and its message is returned.
                ci = cultureInfoName.IsNotNullOrEmpty() ? new CultureInfo(cultureInfoName) : null;

                switch (obj)
                {
                    case DateTime date:
                        return DateTimeFunctions.Format(date, format, ci);

                    case DateTimeOffset date:
                        return DateTimeFunctions.Format(date, format, ci);

                    case TimeSpan timespan:
                        return TimeSpanFunctions.Format(timespan, format, ci);

                    // Only int, double and decimal use the numeric format string; long, float and
                    // any other type fall through to plain ToString.
                    case int integer:
                        return integer.ToString(format, ci);

                    case double dbl:
                        return dbl.ToString(format, ci);

                    case decimal dec:
                        return dec.ToString(format, ci);

                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                return ex.Message;
            }

            return obj?.ToString() ?? "";
        }

        public static string FormatRuntime(TimeSpan timespan, Precision precision)
        {
            return TimeSpanFunctions.FormatRuntime(timespan, precision);
        }

        public static TimeSpan? ToTimeSpan(object obj)
        {
            return TimeSpanFunctions.Parse(obj);
        }

        public static double? ToSeconds(object obj)
        {
            return ToNumber(obj);
        }

        /// <summary>
        /// Time-like values become total seconds, with DateTime values counting only their time of
        /// day. int, long and double are returned as they are, and every other type, including
        /// decimal and null, gives null.
        /// </summary>
        public static double? ToNumber(object obj)
        {
            switch (obj)
            {
                case DateTime datum:
                    return datum.TimeOfDay.TotalSeconds;

                case DateTimeOffset datum:
                    return datum.TimeOfDay.TotalSeconds;

                case TimeSpan datum:
                    return datum.TotalSeconds;

                case string datum:
                    // A decimal comma is turned into a dot before Time parses the text. The result
                    // goes back through ToSeconds, so it is handled by the time cases of this same
                    // switch.
                    datum = datum.Replace(",", ".");
                    var time = new Time(datum, false);
                    return ToSeconds(time.ToTimeSpan());
                    

                case int num:
                    return num;

                case long num:
                    return num;

                case double num:
                    return num;

                default:
                    break;
            }

            return null;
        }
        #endregion

        #region misc
        public static string RemoveAccents(string str)
        {
            return StringFunctions.RemoveAccents(str);
        }

        /// <summary>
        /// Fallback culture for the DateTimeFunctions.Format overloads when no culture is passed;
        /// it is read on each call, so it follows the current thread's culture.
        /// </summary>
        public static CultureInfo GetDefaultCultureInfo()
        {
            return CultureInfo.CurrentCulture;

        }

        #endregion



    }







}
