// Part of the stand-ins for ComponentOne C1Pdf and combit List & Label (both compile this file):
// PDFsharp finds no system fonts under Mono, so every family name the printouts and reports ask for
// (Arial, Comic Sans MS, ...) is drawn with Debian's DejaVu Sans (package fonts-dejavu-core);
// italics are simulated.
using System.IO;
using PdfSharp.Fonts;

namespace C1.C1Pdf
{
    internal class FontResolver : IFontResolver
    {
        const string Folder = "/usr/share/fonts/truetype/dejavu";

        internal static void Register()
        {
            if (GlobalFontSettings.FontResolver == null)
                GlobalFontSettings.FontResolver = new FontResolver();
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            return new FontResolverInfo(isBold ? "DejaVuSans-Bold" : "DejaVuSans", false, isItalic);
        }

        public byte[] GetFont(string faceName)
        {
            return File.ReadAllBytes(Path.Combine(Folder, faceName + ".ttf"));
        }
    }
}
