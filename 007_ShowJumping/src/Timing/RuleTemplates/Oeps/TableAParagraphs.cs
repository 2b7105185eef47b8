/*
 * Table A paragraph codes with explicit values 0 to 8, in declaration order.
 */
namespace ShowJumping.Timing.RuleTemplates.Oeps
{
    public enum TableAParagraphs
    {
        A1 = 0,
        A2 = 1,
        A3 = 2,
        AM3 = 3,
        AM4 = 4,
        AM5 = 5,
        AM6 = 6,
        SR1 = 7,
        SR2 = 8,
    }
}
