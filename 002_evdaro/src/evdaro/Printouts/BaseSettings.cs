using System.ComponentModel;
using System.Drawing.Printing;

namespace evdaro.Printouts
{
    /// <summary>
    /// Paper and margins (millimetres) of a printout; each style's settings derive from it.
    /// </summary>
    public class BaseSettings
    {
        public const string catPaper = "Paper";

        [Category(catPaper)] public PaperKind PaperKind { get; set; } = PaperKind.A4;
        [Category(catPaper)] public bool Landscape { get; set; }
        [Category(catPaper)] public int MarginTop { get; set; } = 10;
        [Category(catPaper)] public int MarginLeft { get; set; } = 10;
        [Category(catPaper)] public int MarginBottom { get; set; } = 10;
        [Category(catPaper)] public int MarginRight { get; set; } = 10;
    }
}
