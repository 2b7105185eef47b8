/*
 * Extends Scriban's math functions with Trim, which truncates toward zero instead of rounding by
 * scaling with a power of ten and cutting through an int cast.
 */
using System;



namespace evdaro.Scriban.Functions
{
    public class MathFunctions : global::Scriban.Functions.MathFunctions
    {
        /// <summary>
        /// With precision 1, 3.789 gives 3.7 and -3.789 gives -3.7; with precision 0, 3.9 gives 3.
        /// int and long come back unchanged, and any other type yields 0.
        /// </summary>
        public static double Trim(object value, int precision = 0)
        {
            var multiplier = Math.Pow(10, precision);

            if (precision == 0)
            {
                switch (value)
                {
                    case int num:
                        return num;
                    case long num:
                        return num;
                    case double num:
                        return (int)num;
                    case decimal num:
                        return (int)num;
                    default: break;
                }
            }
            else
            {
                switch (value)
                {
                    case int num:
                        return num;
                    case long num:
                        return num;
                    case double num:
                        return (double)((int)(num * multiplier)) / multiplier;
                    case decimal num:
                        return (double)((int)(num * (decimal)multiplier)) / multiplier;
                    default: break;
                }
            }
            return 0;
        }
    }
}
