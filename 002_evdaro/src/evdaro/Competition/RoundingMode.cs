/*
 * Named rounding choices; the enum itself holds no rounding logic.
 */
namespace evdaro.Competition
{
    public enum RoundingMode
    {
        Trim,
        RoundDown,
        Round,
        RoundUp
    }
}
