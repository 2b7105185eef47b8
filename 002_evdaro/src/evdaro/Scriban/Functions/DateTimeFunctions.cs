/*
 * Formats date and time values for templates and renders durations through a small race-result
 * format language. FormatRaceResult first checks, once per unit letter, which units the format
 * contains. When the format has no hour letter, days are carried into hours and hours into
 * minutes; when it has no minute letter, minutes are carried into seconds, so the printed units
 * still add up to the whole duration. It then walks the format left to right, turning each run of
 * a code letter into a number and copying other characters. GetCodePattern finds the runs and
 * IsMatch sets the presence flags.
 */
using Scriban.Runtime;

using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

using evdaro.Assorted;
#nullable enable
namespace evdaro.Scriban.Functions
{
    public class DateTimeFunctions : global::Scriban.Functions.DateTimeFunctions
    {
        /// <summary>
        /// Each pattern finds a run of its letter at the start of the format or after a different
        /// character. Because IgnoreCase is set, both cases match and [^d] also excludes D, so a
        /// flag from IsMatch is set whenever the format contains that letter in either case.
        /// </summary>
        private static readonly Regex d_regexp = new(@"^d$|^d+(?!d)|(?:[^d])(d+)(?!d)",
          RegexOptions.Compiled | RegexOptions.IgnoreCase);

        private static readonly Regex D_regexp = new(@"^D$|^D+(?!D)|(?:[^D])(D+)(?!D)",
            RegexOptions.Compiled | RegexOptions.IgnoreCase);

        private static readonly Regex h_regexp = new(@"^h$|^h+(?!h)|(?:[^h])(h+)(?!h)",
            RegexOptions.Compiled | RegexOptions.IgnoreCase);

        private static readonly Regex H_regexp = new(@"^H$|^H+(?!H)|(?:[^H])(H+)(?!H)",
            RegexOptions.Compiled | RegexOptions.IgnoreCase);

        private static readonly Regex m_regexp = new(@"^m$|^m+(?!m)|(?:[^m])(m+)(?!m)",
            RegexOptions.Compiled | RegexOptions.IgnoreCase);

        private static readonly Regex M_regexp = new(@"^M$|^M+(?!M)|(?:[^M])(M+)(?!M)",
            RegexOptions.Compiled | RegexOptions.IgnoreCase);

        private static readonly Regex s_regexp = new(@"^s$|^s+(?!s)|(?:[^s])(s+)(?!s)",
            RegexOptions.Compiled | RegexOptions.IgnoreCase);

        public static DateTime Now()
        {
            return DateTime.Now;
        }


        /// <summary>
        /// A null value renders as an empty string, and a null culture is replaced by the current
        /// culture before the standard .NET date format string is applied.
        /// </summary>
        public static string Format(DateTimeOffset? dateTime, string format, System.Globalization.CultureInfo? ci = null)
        {
            if (ci == null)
            {
                ci = BaseFunctions.GetDefaultCultureInfo();
            }

            return dateTime?.ToString(format, ci) ?? "";
        }

        public static string Format(DateTime? dateTime, string format, System.Globalization.CultureInfo? ci = null)
        {
            if (ci == null)
            {
                ci = BaseFunctions.GetDefaultCultureInfo();
            }

            return dateTime?.ToString(format, ci) ?? "";
        }

        /// <summary>
        /// Codes are runs of one letter. d, h/H, m/M and s/S print days, hours, minutes and
        /// seconds; g/G prints the 12-hour clock hour; k runs print leading millisecond digits; a/A
        /// print AM or PM; - and + print the sign; % prints nothing; and a backslash copies the
        /// next character. A run whose spelling matches no branch is consumed without output.
        /// Example: 1 h 2 min 3 s with "mm:ss" carries the hour into minutes and yields "62:03".
        /// </summary>
        public static string FormatRaceResult(TimeSpan time, string raceResultFormat)
        {
            var builder = new StringBuilder();
            // Set when a zero-suppressing code had a zero value; while set, literal characters and
            // escapes are dropped until a later code prints a value.
            bool isZeroOption = false;
            string codePattern = "";

            bool d_match = IsMatch(raceResultFormat, d_regexp);
            bool D_match = IsMatch(raceResultFormat, D_regexp);
            bool h_match = IsMatch(raceResultFormat, h_regexp);
            bool H_match = IsMatch(raceResultFormat, H_regexp);
            bool m_match = IsMatch(raceResultFormat, m_regexp);
            bool M_match = IsMatch(raceResultFormat, M_regexp);
            bool s_match = IsMatch(raceResultFormat, s_regexp);

            // These are TimeSpan's normalised components, each within its own range (hours 0-23,
            // minutes and seconds 0-59, milliseconds 0-999 for positive durations), before the
            // carrying below changes them.
            int days = time.Days;
            int hours = time.Hours;
            int minutes = time.Minutes;
            int seconds = time.Seconds;
            int milliseconds = time.Milliseconds;
            bool isNegative = time.Ticks < 0;

            // A negative duration is rendered only when the format contains a d in either case;
            // otherwise the result is empty.
            if (isNegative && !d_match)
            {
                return "";
            }
            // transform into masked time components
            if (!h_match)
            {
                // With no hour letter in the format, whole days are carried into hours, so 1 day 2
                // h becomes 26 h.
                hours = hours + (days * 24);
            }

            if (!H_match)
            {
                // With no hour letter, hours, which already include the days, are carried into
                // minutes, so 26 h 5 min becomes 1565 min.
                minutes = minutes + (hours * 60);
            }

            if (!m_match)
            {
                // With no minute letter, minutes are carried into seconds, so "ss" renders 1 h 2
                // min 3 s as 3723.
                seconds = seconds + (minutes * 60);
            }

            if (D_match)
            {
                if (!h_match & H_match)
                {
                    hours = hours % 24;
                }
                if (!h_match && !H_match & m_match)
                {
                    minutes %= 60;
                }

                if (!h_match && !H_match && !m_match & M_match)
                {
                    seconds %= 60;
                }
            }

            // When hours modulo 24 is 12, the clock hour is 12; otherwise it is time.Hours modulo
            // 12, so 13 h gives 1 and 0 h gives 0.
            int hh = hours % 24 == 12 ? 12 : (time.Hours % 12);

            // Each case advances i by the number of characters it consumed, so every branch must
            // move i forward or the loop never ends.
            for (var i = 0; i < raceResultFormat.Length;)
            {
                char c = raceResultFormat[i];
                switch (c)
                {
                    // An escape always consumes two characters, but the escaped character is
                    // dropped while isZeroOption is set.
                    case '\\':
                        if (!isZeroOption)
                        {
                            // Valid escape. Next character will be output verbatim.
                            c = raceResultFormat[i + 1];
                            builder.Append(c);
                        }
                        i += 2;
                        break;

                    // Prints a minus only for negative durations and nothing otherwise.
                    case '-':
                        i++;
                        if (isNegative)
                            builder.Append("-");

                        break;

                    // Always prints a sign, plus for zero or positive durations.
                    case '+':
                        i++;
                        if (isNegative)
                            builder.Append("-");
                        else
                            builder.Append("+");


                        break;



                    case 'D':
                    case 'd':
                        // GetCodePattern takes the whole run of d/D letters, so "ddd" is read as
                        // one code rather than three. "d" and "ddd" pad to two digits, and "dd"
                        // prints the bare number.
                        codePattern = GetCodePattern(raceResultFormat, i, c, 'd', 'D');
                        if (codePattern == "ddd")
                        {
                            builder.Append(String.Format("{0:D2}", days));
                            isZeroOption = false;
                        }
                        else if (codePattern == "dz")
                        {
                            if (days > 0)
                            {
                                builder.Append(String.Format("{0:D2}", days));
                                isZeroOption = false;
                            }
                            else
                            {
                                isZeroOption = true;
                            }
                        }
                        else if (codePattern == "dd")
                        {
                            builder.Append(String.Format("{0:d}", days));
                            isZeroOption = false;
                        }
                        else if (codePattern == "dzz")
                        {
                            if (days > 0)
                            {
                                builder.Append(String.Format("{0:d}", days));
                                isZeroOption = false;
                            }
                            else
                            {
                                isZeroOption = true;
                            }
                        }
                        else if (codePattern == "d")
                        {
                            builder.Append(String.Format("{0:D2}", days));
                            isZeroOption = false;
                        }
                        i += codePattern.Length;
                        break;

                    case 'H':
                    case 'h':
                        codePattern = GetCodePattern(raceResultFormat, i, c, 'h', 'H');
                        if (codePattern == "HHH")
                        {
                            builder.Append(String.Format("{0:D2}", hours));
                            isZeroOption = false;
                        }
                        else if (codePattern == "HHz")
                        {
                            if (hours > 0)
                            {
                                builder.Append(String.Format("{0:D2}", hours));
                                isZeroOption = false;
                            }
                            else
                            {
                                isZeroOption = true;
                            }
                        }
                        else if (codePattern == "HH")
                        {
                            builder.Append(String.Format("{0:d}", hours));
                            isZeroOption = false;
                        }
                        else if (codePattern == "HHz!")
                        {
                            if (hours > 0)
                            {
                                builder.Append(String.Format("{0:d}", hours));
                                isZeroOption = false;
                            }
                            else
                            {
                                isZeroOption = true;
                            }
                        }
                        else if (codePattern == "H")
                        {
                            builder.Append(String.Format("{0:D2}", hours));
                            isZeroOption = false;
                        }
                        i += codePattern.Length;
                        break;

                    case 'M':
                    case 'm':
                        codePattern = GetCodePattern(raceResultFormat, i, c, 'm', 'M');
                        // "mmm" prints the bare number and "mm" pads to two digits. Because hours
                        // are carried in when the format has no hour letter, "mm" can exceed 59,
                        // as in 62.
                        if (codePattern == "mmm")
                        {
                            builder.Append(String.Format("{0:d}", minutes));
                            isZeroOption = false;
                        }
                        else if (codePattern == "mmz")
                        {
                            if (days > 0 || hours > 0)
                            {
                                builder.Append(String.Format("{0:d}", minutes));
                                isZeroOption = false;
                            }
                            else if (minutes > 0)
                            {
                                builder.Append(String.Format("{0:D2}", minutes));
                                isZeroOption = false;
                            }
                            else
                            {
                                isZeroOption = true;
                            }
                        }
                        else if (codePattern == "mm")
                        {
                            if (days > 0 || hours > 0)
                            {
                                builder.Append(String.Format("{0:D2}", minutes));
                            }
                            else
                            {
                                builder.Append(String.Format("{0:D2}", minutes));
                            }
                            isZeroOption = false;
                        }
                        i += codePattern.Length;
                        break;

                    case 'S':
                    case 's':
                        // "sss" prints the bare number; "ss", "s" and "S" pad to two digits.
                        codePattern = GetCodePattern(raceResultFormat, i, c, 's', 'S');
                        if (codePattern == "sss")
                        {
                            builder.Append(String.Format("{0:d}", seconds));
                            isZeroOption = false;
                        }
                        else if (codePattern == "ssz")
                        {
                            if (days > 0 || hours > 0 || minutes > 0)
                            {
                                builder.Append(String.Format("{0:d}", seconds));
                                isZeroOption = false;
                            }
                            else if (seconds > 0)
                            {
                                builder.Append(String.Format("{0:D2}", seconds));
                                isZeroOption = false;
                            }
                            else
                            {
                                isZeroOption = true;
                            }
                        }
                        else if (codePattern == "ss" || codePattern == "s" || codePattern == "S")
                        {
                            if (days > 0 || hours > 0 || minutes > 0)
                            {
                                builder.Append(String.Format("{0:D2}", seconds));
                            }
                            else
                            {
                                builder.Append(String.Format("{0:D2}", seconds));
                            }
                            isZeroOption = false;
                        }
                        i += codePattern.Length;
                        break;

                    case 'k':
                        // Milliseconds are padded to three digits, and the run length sets how
                        // many leading digits appear: 345 ms gives "3" for k and "34" for kk, and
                        // 7 ms gives "00" for kk.
                        codePattern = GetCodePattern(raceResultFormat, i, c, 'k');
                        builder.Append(milliseconds.ToString("000").Substring(0, codePattern.Length));
                        i += codePattern.Length;
                        break;

                    case 'a':
                        // 'a' prints upper-case AM/PM and 'A' lower-case, judged from hours modulo
                        // 24, so 13 h is PM.
                        builder.Append(hours % 24 >= 12 ? "PM" : "AM");
                        i++;
                        break;

                    case 'A':
                        builder.Append(hours % 24 >= 12 ? "pm" : "am");
                        i++;
                        break;

                    // '%' is consumed without output, which lets it split adjacent runs, so "HH%H"
                    // is read as "HH" followed by "H".
                    case '%':
                        i++;
                        break;

                    case 'G':
                    case 'g':
                        // Uses the 12-hour clock value: "GGG" prints it unpadded and "GG" pads it
                        // to two digits.
                        codePattern = GetCodePattern(raceResultFormat, i, c, 'g', 'G');
                        if (codePattern == "GGG")
                        {
                            builder.Append(String.Format("{0:D}", hh));
                            isZeroOption = false;
                        }
                        else if (codePattern == "GGz")
                        {
                            if (hh > 0)
                            {
                                builder.Append(String.Format("{0:d}", hh));
                                isZeroOption = false;
                            }
                            else
                            {
                                isZeroOption = true;
                            }
                        }
                        else if (codePattern == "GG")
                        {
                            builder.Append(String.Format("{0:D2}", hh));
                            isZeroOption = false;
                        }
                        i += codePattern.Length;
                        break;


                    // Any other character is copied as a literal unless isZeroOption suppresses
                    // it.
                    default:
                        i++;
                        if (!isZeroOption)
                        {
                            builder.Append(c);
                        }
                        break;
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// True if any match has a non-empty value. Every alternative of the unit patterns consumes
        /// at least one character, so in practice this is true whenever a match exists.
        /// </summary>
        static bool IsMatch(string text, Regex regex)
        {
            foreach (Match match in regex.Matches(text))
            {
                if (match.Success)
                {
                    if (match.Value != null && match.Value != "")
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the run starting at index. The character at index is always included, and
        /// following characters are taken while they appear in superscriptPatternIdentifiers. For
        /// "HH:mm" at index 0 with h and H, the scan stops at ':' and returns "HH".
        /// </summary>
        internal static string GetCodePattern(string format, int index, char patternChar, params char[] superscriptPatternIdentifiers)
        {
            int strLength = format.Length;
            int cur = index + 1;
            for (; cur < strLength; cur++)
            {
                if (!superscriptPatternIdentifiers.Contains(format[cur])) break;
            }

            return format.Substring(index, cur - index);
        }

        public DateTimeFunctions()
        {
        }
    }
}
