namespace evdaro.Competition
{
    /// <summary>
    /// Precision of a time value; the numeric value is the number of decimals.
    /// </summary>
    public enum Precision
    {
        p1_1 = 0,
        p1_10 = 1,
        p1_100 = 2,
        p1_1000 = 3,
        p1_10000 = 4
    }
}
