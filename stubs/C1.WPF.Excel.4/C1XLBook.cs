// Stand-in for ComponentOne Excel for WPF (C1.WPF.Excel: C1XLBook, XLSheet, XLCell, XLCellRange,
// FileFormat), only the members the timing program calls. Files are read and written through NPOI,
// .xlsx as OpenXml and any other name as Excel 97-2003 (.xls).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace C1.WPF.Excel
{
    public enum FileFormat { Xls, OpenXml }

    /// <summary>A workbook in memory; a new one holds one empty sheet.</summary>
    public class C1XLBook
    {
        public List<XLSheet> Sheets { get; } = new List<XLSheet> { new XLSheet("Sheet1") };

        static FileFormat FormatOf(string fileName) =>
            string.Equals(Path.GetExtension(fileName), ".xlsx", StringComparison.OrdinalIgnoreCase) ? FileFormat.OpenXml : FileFormat.Xls;

        public void Load(string fileName) => Load(fileName, FormatOf(fileName));

        /// <summary>Replaces the sheets with those of the file, cell values as text, double, bool or DateTime.</summary>
        public void Load(string fileName, FileFormat format)
        {
            IWorkbook workbook;
            using (var stream = File.OpenRead(fileName))
                workbook = format == FileFormat.OpenXml ? (IWorkbook)new XSSFWorkbook(stream) : new HSSFWorkbook(stream);
            Sheets.Clear();
            for (int s = 0; s < workbook.NumberOfSheets; s++)
            {
                ISheet source = workbook.GetSheetAt(s);
                var sheet = new XLSheet(source.SheetName);
                foreach (IRow row in source)
                    foreach (ICell cell in row)
                        sheet[cell.RowIndex, cell.ColumnIndex].Value = Read(cell, cell.CellType);
                Sheets.Add(sheet);
            }
        }

        static object Read(ICell cell, CellType type)
        {
            switch (type)
            {
                case CellType.String: return cell.StringCellValue;
                case CellType.Boolean: return cell.BooleanCellValue;
                case CellType.Numeric: return DateUtil.IsCellDateFormatted(cell) ? (object)cell.DateCellValue : cell.NumericCellValue;
                case CellType.Formula: return Read(cell, cell.CachedFormulaResultType);
                default: return null;
            }
        }

        /// <summary>Writes every sheet; numbers as numbers, dates as dates, the rest as text.</summary>
        public void Save(string fileName)
        {
            IWorkbook workbook = FormatOf(fileName) == FileFormat.OpenXml ? (IWorkbook)new XSSFWorkbook() : new HSSFWorkbook();
            ICellStyle dateStyle = null;
            foreach (var sheet in Sheets)
            {
                ISheet target = workbook.CreateSheet(sheet.Name);
                foreach (var width in sheet.ColumnWidths)
                    target.SetColumnWidth(width.Key, width.Value);
                foreach (var cell in sheet.Cells.Where(c => c.Value != null))
                {
                    IRow row = target.GetRow(cell.Row) ?? target.CreateRow(cell.Row);
                    ICell c = row.CreateCell(cell.Column);
                    switch (cell.Value)
                    {
                        case string text: c.SetCellValue(text); break;
                        case bool flag: c.SetCellValue(flag); break;
                        case DateTime date:
                            if (dateStyle == null)
                            {
                                dateStyle = workbook.CreateCellStyle();
                                dateStyle.DataFormat = workbook.CreateDataFormat().GetFormat("dd.MM.yyyy");
                            }
                            c.SetCellValue(date);
                            c.CellStyle = dateStyle;
                            break;
                        case IConvertible number when !(number is char):
                            c.SetCellValue(Convert.ToDouble(number, System.Globalization.CultureInfo.InvariantCulture)); break;
                        default: c.SetCellValue(cell.Value.ToString()); break;
                    }
                }
            }
            using (var stream = File.Create(fileName))
                workbook.Write(stream);
        }
    }

    /// <summary>Cells by zero-based row and column; reading a cell that is not there makes an empty one.</summary>
    public class XLSheet
    {
        readonly Dictionary<(int, int), XLCell> cells = new Dictionary<(int, int), XLCell>();

        public XLSheet(string name) { Name = name; }

        public string Name { get; set; }

        internal IEnumerable<XLCell> Cells => cells.Values.OrderBy(c => c.Row).ThenBy(c => c.Column);

        public XLCell this[int row, int column]
        {
            get
            {
                if (!cells.TryGetValue((row, column), out XLCell cell))
                    cells[(row, column)] = cell = new XLCell(row, column);
                return cell;
            }
        }

        internal Dictionary<int, int> ColumnWidths { get; } = new Dictionary<int, int>();

        /// <summary>Each column that holds values gets the width of its longest text (in characters, 1/256 units).</summary>
        public void AutoSizeColumns()
        {
            foreach (var column in cells.Values.Where(c => c.Value != null).GroupBy(c => c.Column))
                ColumnWidths[column.Key] = System.Math.Min(255, column.Max(c => System.Convert.ToString(c.Value, System.Globalization.CultureInfo.InvariantCulture).Length) + 2) * 256;
        }

        /// <summary>Rows up to the last one that holds a value.</summary>
        public XLRowCollection Rows => new XLRowCollection(cells.Values.Where(c => c.Value != null).Select(c => c.Row + 1).DefaultIfEmpty(0).Max());
    }

    public class XLRowCollection
    {
        internal XLRowCollection(int count) { Count = count; }
        public int Count { get; }
    }

    public class XLCell
    {
        internal XLCell(int row, int column) { Row = row; Column = column; }
        internal int Row { get; }
        internal int Column { get; }
        public object Value { get; set; }
    }

    /// <summary>A cell named the spreadsheet way ("J13": column letters, one-based row).</summary>
    public class XLCellRange
    {
        readonly XLCell cell;

        public XLCellRange(XLSheet sheet, string cellName)
        {
            int i = 0, column = 0;
            while (i < cellName.Length && char.IsLetter(cellName[i]))
                column = column * 26 + char.ToUpperInvariant(cellName[i++]) - 'A' + 1;
            if (i == 0 || i == cellName.Length || !int.TryParse(cellName.Substring(i), out int row) || row < 1)
                throw new ArgumentException("Not a cell name: " + cellName, nameof(cellName));
            cell = sheet[row - 1, column - 1];
        }

        public object Value { get => cell.Value; set => cell.Value = value; }
    }
}
