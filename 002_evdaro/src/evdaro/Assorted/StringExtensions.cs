using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace evdaro.Assorted
{
    public static class StringExtensions
    {
        /// <summary>
        /// Where the text sits in the field; the upper- and lower-case names are the same values.
        /// </summary>
        public enum enumAlignment
        {
            Left,
            Right,
            Center,
            LEFT = Left,
            RIGHT = Right,
            CENTER = Center,
            left = Left,
            right = Right,
            center = Center
        }

        public static bool IsNullOrEmpty(this string str)
        {
            return string.IsNullOrEmpty(str);
        }

        public static bool IsNotNullOrEmpty(this string str)
        {
            return !string.IsNullOrEmpty(str);
        }

        public static string Format(this string format, params object[] args)
        {
            return string.Format(format, args);
        }

        /// <summary>
        /// Cuts the text to length, or pads it to length with the first character of pad on the
        /// side away from the alignment (both sides when centered). An empty pad only cuts.
        /// With trimFirst, leading and trailing blanks are removed first.
        /// </summary>
        public static string Trim(this string str, int length, enumAlignment alignment, string pad = " ", bool trimFirst = false)
        {
            str = str ?? "";
            if (trimFirst)
                str = str.Trim();
            if (str.Length > length)
                return str.Substring(0, length);
            if (string.IsNullOrEmpty(pad))
                return str;

            char c = pad[0];
            switch (alignment)
            {
                case enumAlignment.Right:
                    return str.PadLeft(length, c);
                case enumAlignment.Center:
                    return str.PadLeft(str.Length + (length - str.Length) / 2, c).PadRight(length, c);
                default:
                    return str.PadRight(length, c);
            }
        }

        /// <summary>
        /// Letters with accents become their plain Latin letters, e.g. "Müller" becomes "Muller".
        /// </summary>
        public static string ToLatin(this string str)
        {
            if (str == null)
                return null;
            var sb = new StringBuilder();
            foreach (char c in str.Normalize(NormalizationForm.FormD))
            {
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                    sb.Append(c);
            }
            return sb.ToString().Normalize(NormalizationForm.FormC);
        }

        /// <summary>
        /// The characters of the text in random order (used to make names unreadable in demo
        /// exports).
        /// </summary>
        public static string Shuffle(this string str)
        {
            if (str == null)
                return null;
            return new string(str.OrderBy(c => Random.Rnd.Next()).ToArray());
        }

        /// <summary>
        /// Accents are removed and every character outside printable ASCII is dropped.
        /// </summary>
        public static string RemoveSpecialCharacters(this string str)
        {
            if (str == null)
                return null;
            return new string(str.ToLatin().Where(c => c >= ' ' && c <= '~').ToArray());
        }

        /// <summary>
        /// Every character of the text that is one of these characters becomes the replacement.
        /// </summary>
        public static string ReplaceAll(this char[] chars, string str, char replacement)
        {
            if (str == null)
                return null;
            return new string(str.Select(c => chars.Contains(c) ? replacement : c).ToArray());
        }
    }
}
