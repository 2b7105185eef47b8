// Stand-in for combit List & Label (combit.Reporting.ListLabel), the report designer and
// renderer. It keeps the project, options, variables and data it is given. Preview, print and
// designer show nothing here (there is no renderer): they are counted. An export whose
// ExportTarget is "pdf" writes a PDF of the data through PDFsharp: the title, the variables (pictures
// and picture files drawn) and the data rows (the row object's public property values, list properties
// as child rows), each wrapped between its values to the page width.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using combit.Reporting.DataProviders;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace combit.Reporting
{
    public class LL_Exception : Exception { public LL_Exception(string message) : base(message) { } }
    public class LL_Expression_Exception : LL_Exception { public LL_Expression_Exception(string message) : base(message) { } }
    public class LL_User_Aborted_Exception : LL_Exception { public LL_User_Aborted_Exception() : base("aborted") { } }
    public class LL_Parameter_Exception : LL_Exception { public LL_Parameter_Exception(string message) : base(message) { } }

    public class DrawPageEventArgs : EventArgs
    {
        public DrawPageEventArgs(Graphics graphics) { Graphics = graphics; }
        public Graphics Graphics { get; }
    }
    public delegate void DrawPageHandler(object sender, DrawPageEventArgs e);

    public class SaveFilenameEventArgs : EventArgs
    {
        public SaveFilenameEventArgs(string file) { SaveFilename = file; }
        public string SaveFilename { get; }
    }
    public delegate void SaveFilenameHandler(object sender, SaveFilenameEventArgs e);

    public class LlCore
    {
        public Dictionary<LlOption, int> Options { get; } = new Dictionary<LlOption, int>();
        public Dictionary<LlOptionString, string> OptionStrings { get; } = new Dictionary<LlOptionString, string>();
        public Dictionary<LlPrintOptionString, string> PrintOptionStrings { get; } = new Dictionary<LlPrintOptionString, string>();
        /// <summary>
        /// Options are only stored here and change nothing, including what the PDF export writes.
        /// In List &amp; Label they set the behaviour of the print engine.
        /// </summary>
        public void LlSetOption(LlOption option, int value) => Options[option] = value;
        public void LlSetOptionString(LlOptionString option, string value) => OptionStrings[option] = value;
        public void LlPrintSetOptionString(LlPrintOptionString option, string value) => PrintOptionStrings[option] = value;
    }

    /// <summary>Options by name; a later Add for the same option replaces the value.</summary>
    public class ExportConfiguration : Dictionary<LlExportOption, string>
    {
        public new void Add(LlExportOption option, string value) => this[option] = value;
        public string Get(LlExportOption option) => TryGetValue(option, out var v) ? v : null;
    }

    public class VariableCollection : Dictionary<string, object>
    {
        public new void Add(string name, object value) => this[name] = value;
    }

    public class ListLabel : IDisposable
    {
        public LlCore Core { get; } = new LlCore();
        public string LicensingInfo { get; set; }
        public LlProject AutoProjectType { get; set; }
        public bool AutoFileAlsoNew { get; set; }
        public string AutoProjectFile { get; set; }
        public string AutoDialogTitle { get; set; }
        public bool AutoShowSelectFile { get; set; }
        public bool AutoShowPrintOptions { get; set; }
        public LlPrintMode AutoDestination { get; set; }
        public string DebugLogFilePath { get; set; }
        public LlDebug Debug { get; set; }
        public LlLanguage Language { get; set; }
        public ExportConfiguration ExportOptions { get; } = new ExportConfiguration();
        public VariableCollection Variables { get; } = new VariableCollection();
        public DesignerFunctionCollection DesignerFunctions { get; } = new DesignerFunctionCollection();
        public DesignerWorkspace DesignerWorkspace { get; } = new DesignerWorkspace();
        public LlDictionary Dictionary { get; } = new LlDictionary();
        public object DataSource { get; set; }

        public event EventHandler DefinePrintOptions;
        public event DrawPageHandler DrawPage;
        public event SaveFilenameHandler SaveFilename;

        /// <summary>What reached the engine: print runs by destination, designer runs, written files.</summary>
        public List<LlPrintMode> PrintRuns { get; } = new List<LlPrintMode>();
        public int DesignRuns { get; private set; }
        public string ExportedFile { get; private set; }
        public bool IsDisposed { get; private set; }

        public void Design()
        {
            DesignRuns++;
        }

        public void Print()
        {
            DefinePrintOptions?.Invoke(this, EventArgs.Empty);
            PrintRuns.Add(AutoDestination);
            if (AutoDestination == LlPrintMode.Export && string.Equals(ExportOptions.Get(LlExportOption.ExportTarget), "pdf", StringComparison.OrdinalIgnoreCase))
                ExportPdf();
        }

        /// <summary>
        /// The rows of each data table: table name, then per object its property values. A property
        /// holding a list is a child table: its rows follow the row, their first value indented.
        /// </summary>
        public IEnumerable<KeyValuePair<string, List<string[]>>> Tables()
        {
            var providers = DataSource as IEnumerable<IDataProvider> ?? (DataSource is IDataProvider p ? new[] { p } : new IDataProvider[0]);
            foreach (var provider in providers)
            {
                var rows = new List<string[]>();
                AddRows(rows, provider.Items, "");
                yield return new KeyValuePair<string, List<string[]>>(provider.RootTableName, rows);
            }
        }

        static void AddRows(List<string[]> rows, IEnumerable items, string indent)
        {
            foreach (var item in items)
            {
                var values = item.GetType().GetProperties()
                    .Where(pi => pi.GetIndexParameters().Length == 0)
                    .Select(pi => { try { return pi.GetValue(item); } catch { return ""; } })
                    .ToList();
                var row = values.Select(v => v is IEnumerable && !(v is string) ? "" : v?.ToString() ?? "").ToArray();
                row[0] = indent + row[0];
                rows.Add(row);
                foreach (var children in values.OfType<IEnumerable>().Where(v => !(v is string)))
                    AddRows(rows, children, indent + "  ");
            }
        }

        void ExportPdf()
        {
            C1.C1Pdf.FontResolver.Register();
            string file = Path.Combine(ExportOptions.Get(LlExportOption.ExportPath) ?? "", ExportOptions.Get(LlExportOption.ExportFile) ?? "Report.pdf");
            var doc = new PdfDocument();
            doc.Info.Title = ExportOptions.Get(LlExportOption.PdfDocuTitle) ?? AutoDialogTitle ?? "";
            var options = new XPdfFontOptions(PdfFontEncoding.WinAnsi);
            var bold = new XFont("Arial", 12, XFontStyleEx.Bold, options);
            var font = new XFont("Arial", 8, XFontStyleEx.Regular, options);
            XGraphics g = null;
            PdfPage page = null;
            double y = 0;
            void Line(string text, XFont f, double x = 40)
            {
                if (g == null || y > page.Height.Point - 40)
                {
                    g?.Dispose();
                    page = doc.AddPage();
                    g = XGraphics.FromPdfPage(page);
                    // DrawPage handlers get the Graphics of a throwaway 1×1 bitmap, so nothing
                    // they draw reaches the PDF. In List & Label the handler draws on the page
                    // being printed.
                    using (var bmp = new Bitmap(1, 1))
                    using (var graphics = Graphics.FromImage(bmp))
                        DrawPage?.Invoke(this, new DrawPageEventArgs(graphics));
                    y = 40;
                }
                g.DrawString(text, f, XBrushes.Black, new XRect(x, y, page.Width.Point - 40 - x, f.Size * 1.4), XStringFormats.TopLeft);
                y += f.Size * 1.4;
            }
            Line(doc.Info.Title, bold);
            foreach (var v in Variables)
            {
                // Pictures, given as bitmaps or as the names of picture files (logos), are drawn.
                var picture = v.Value as Image ?? (v.Value is string name && IsPictureFile(name) ? Image.FromFile(name) : null);
                if (picture != null)
                {
                    Line(v.Key + ": " + (v.Value as string ?? ""), font);
                    var ms = new MemoryStream();
                    picture.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                    double h = 40.0 * picture.Height / Math.Max(1, picture.Width);
                    g.DrawImage(XImage.FromStream(ms), 40, y, 40, h);
                    y += h;
                }
                else if (!(v.Value is IEnumerable) || v.Value is string)
                    Line(v.Key + ": " + v.Value, font);
            }
            foreach (var table in Tables())
            {
                Line(table.Key, bold);
                foreach (var row in table.Value)
                {
                    // The values follow each other, " | " between them, up to the page width; a line
                    // that goes on ends with "|" and the next one is indented.
                    double x = 40;
                    string text = row[0] + (row.Length > 1 ? " |" : "");
                    for (int i = 1; i < row.Length; i++)
                    {
                        string field = row[i] + (i < row.Length - 1 ? " |" : "");
                        if (g.MeasureString((text + " " + field).TrimEnd(), font).Width <= page.Width.Point - 40 - x)
                            text += " " + field;
                        else
                        {
                            Line(text, font, x);
                            x = 60;
                            text = field;
                        }
                    }
                    Line(text, font, x);
                }
            }
            g?.Dispose();
            doc.Save(file);
            ExportedFile = file;
        }

        static bool IsPictureFile(string name)
        {
            try { return new[] { ".png", ".jpg", ".jpeg", ".bmp", ".gif" }.Contains(Path.GetExtension(name).ToLowerInvariant()) && File.Exists(name); }
            catch (ArgumentException) { return false; }
        }

        public void Dispose()
        {
            // Dispose only sets the flag and frees nothing; in List & Label it releases the print
            // engine.
            IsDisposed = true;
        }
    }
}
