/*
 * Gives ordinal text for a number; null and zero produce an empty string.
 */
using evdaro.Assorted;


namespace evdaro.Scriban.Functions
{
    public class NumberFunctions
    {
        public static string GetOrdinal(int? number)
        {
            if (number == null || number == 0)
                return "";

            return number.Value.GetOrdinalString();
        }
    }
}
