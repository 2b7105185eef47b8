/*
 * Reads a PDF with PdfSharp and pulls out the text its pages show, so tests can check printouts
 * without rendering them. Pages returns one string per page, walking each content stream
 * recursively through Collect. Runs returns each Tj operator with a tracked x position, the
 * current font size and the page width.
 */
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
            // Import mode opens the file only for reading its pages.
            using (var doc = PdfReader.Open(file, PdfDocumentOpenMode.Import))
                return doc.Pages.Cast<PdfPage>().Select(p =>
                {
                    var sb = new StringBuilder();
                    // Collect starts outside any text operator, so strings that are not operands
                    // of Tj or TJ are skipped.
                    Collect(ContentReader.ReadContent(p), sb, false);
                    return sb.ToString();
                }).ToList();
        }

        /// <summary>
        /// Each text operator of the PDF with its start on the line (Tm, Td moves since BT), its font
        /// size (Tf) and the width of its page.
        /// </summary>
        public static List<(double X, double Size, string Text, double PageWidth)> Runs(string file)
        {
            var runs = new List<(double, double, string, double)>();
            using (var doc = PdfReader.Open(file, PdfDocumentOpenMode.Import))
                foreach (PdfPage p in doc.Pages)
                {
                    // Both values carry over from one operator to the next within a page and start
                    // again at 0 on each page.
                    double x = 0, size = 0;
                    foreach (var op in ContentReader.ReadContent(p).OfType<COperator>())
                    {
                        // A numeric operand may be parsed as an integer or a real, so both are
                        // read as double.
                        double Number(int i) => op.Operands[i] is CInteger n ? n.Value : ((CReal)op.Operands[i]).Value;
                        switch (op.OpCode.Name)
                        {
                            // BT starts a text object, so the position resets; Td moves relative
                            // to it, and Tm sets it absolutely from its fifth operand, the e
                            // value.
                            case "BT": x = 0; break;
                            case "Td": x += Number(0); break;
                            case "Tm": x = Number(4); break;
                            case "Tf": size = Number(1); break;
                            // Only Tj is recorded here; TJ arrays are not listed as runs.
                            case "Tj": runs.Add((x, size, ((CString)op.Operands[0]).Value, p.Width.Point)); break;
                        }
                    }
                }
            return runs;
        }

        /// <summary>
        /// Recurses through operands and sequences such as TJ arrays, appending strings only
        /// beneath a text-showing operator and ending each such operator with a newline.
        /// </summary>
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
