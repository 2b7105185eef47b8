/*
 * Horizontal alignment of a printed list column's text, default Left.
 */
namespace evdaro.ReportsWpf
{
    public enum TextAlignments
    {
        Left,
        Center,
        Right
    }
}
