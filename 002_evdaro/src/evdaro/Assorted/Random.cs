using System;

namespace evdaro.Assorted
{
    /// <summary>
    /// One shared random generator for the framework.
    /// </summary>
    public static class Random
    {
        public static readonly System.Random Rnd = new System.Random();

        /// <summary>
        /// A random number from min up to max, rounded to the given number of decimals.
        /// </summary>
        public static double Next(double min, double max, int decimals = 0)
        {
            return Math.Round(min + Rnd.NextDouble() * (max - min), decimals);
        }
    }
}
