/*
 * Extends Scriban's string functions with accent removal through ToLatin and a TrimPad that
 * forwards to BaseFunctions.TrimPad, so both names give the same result.
 */
using evdaro.Assorted;

using static evdaro.Assorted.StringExtensions;



namespace evdaro.Scriban.Functions
{
    public class StringFunctions : global::Scriban.Functions.StringFunctions
    {
        public static string RemoveAccents(string str)
        {
            return str.ToLatin();
        }

        public static string TrimPad(string text, int length, enumAlignment alignment = enumAlignment.Left)
        {
            return BaseFunctions.TrimPad(text, length, alignment);
        }
    }
}
