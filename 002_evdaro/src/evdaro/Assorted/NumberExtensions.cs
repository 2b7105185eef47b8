namespace evdaro.Assorted
{
    public static class NumberExtensions
    {
        /// <summary>
        /// The English ordinal: 1st, 2nd, 3rd, 4th, 11th, 12th, 13th, 21st, 22nd, ...
        /// </summary>
        public static string GetOrdinalString(this int number)
        {
            int lastTwo = System.Math.Abs(number) % 100;
            string suffix = "th";
            if (lastTwo < 11 || lastTwo > 13)
            {
                switch (lastTwo % 10)
                {
                    case 1: suffix = "st"; break;
                    case 2: suffix = "nd"; break;
                    case 3: suffix = "rd"; break;
                }
            }
            return number + suffix;
        }
    }
}
