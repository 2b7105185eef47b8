using System.Collections.Generic;
using System.Linq;
using System.Text;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Content;
using PdfSharp.Pdf.Content.Objects;
using PdfSharp.Pdf.IO;

namespace evdaro.Tests.Printouts
{
    /// <summary>The text shown on each page of a PDF, one line per text operator (fonts are WinAnsi).</summary>
    static class PdfText
    {
        public static List<string> Pages(string file)
        {
            using (var doc = PdfReader.Open(file, PdfDocumentOpenMode.Import))
                return doc.Pages.Cast<PdfPage>().Select(p =>
                {
                    var sb = new StringBuilder();
                    Collect(ContentReader.ReadContent(p), sb, false);
                    return sb.ToString();
                }).ToList();
        }

        static void Collect(CObject o, StringBuilder sb, bool inText)
        {
            if (o is COperator op)
            {
                bool show = op.OpCode.Name == "Tj" || op.OpCode.Name == "TJ";
                Collect(op.Operands, sb, show);
                if (show) sb.Append('\n');
            }
            else if (o is CSequence seq)
                foreach (var x in seq) Collect(x, sb, inText);
            else if (o is CString s && inText)
                sb.Append(s.Value);
        }
    }
}
