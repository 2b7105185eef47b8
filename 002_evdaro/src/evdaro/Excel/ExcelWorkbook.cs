using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using C1.WPF.Excel;
using evdaro.Assorted;

namespace evdaro.Excel
{
    /// <summary>
    /// A spreadsheet read for an import: the first row of the first sheet holds the column titles,
    /// each further row is one record. Columns are mapped to the caller's column profiles by title
    /// (ExcelImportWindow), and a row answers a profile's cell.
    /// </summary>
    public class ExcelWorkbook
    {
        private const int MaximumColumns = 256;

        private readonly XLSheet sheet;
        private readonly int rowCount;

        public ExcelWorkbook(string fileName)
        {
            C1XLBook book = new C1XLBook();
            book.Load(fileName);
            sheet = book.Sheets[0];
            rowCount = sheet.Rows.Count;
            for (int column = 0; column < MaximumColumns; column++)
            {
                string title = ExcelHelper.GetString(sheet[0, column]);
                if (title != "")
                    Titles[column] = title;
            }
        }

        /// <summary>The column titles of the first row, by column index.</summary>
        public Dictionary<int, string> Titles { get; } = new Dictionary<int, string>();

        /// <summary>The column profile each column is read as (by column index); unmapped columns are not read.</summary>
        public Dictionary<int, object> Mapping { get; } = new Dictionary<int, object>();

        /// <summary>The rows below the titles, each holding the text of its mapped columns.</summary>
        public IEnumerable<ExcelWorkbookRow> Rows
        {
            get
            {
                for (int row = 1; row < rowCount; row++)
                {
                    ExcelWorkbookRow workbookRow = new ExcelWorkbookRow();
                    foreach (KeyValuePair<int, object> column in Mapping)
                        workbookRow.Values[column.Value] = ExcelHelper.GetString(sheet[row, column.Key]);
                    yield return workbookRow;
                }
            }
        }

        /// <summary>
        /// Maps each column whose title was mapped before to the profile with that key (the file
        /// holds title and key pairs); a missing file maps nothing.
        /// </summary>
        public void LoadMapping(string fileName, IDictionary<string, object> profilesByKey)
        {
            if (!File.Exists(fileName))
                return;
            Dictionary<string, string> keysByTitle = XDocument.Load(fileName).Root.Elements("Column")
                .GroupBy(c => (string)c.Attribute("Title"))
                .ToDictionary(g => g.Key, g => (string)g.First().Attribute("Profile"));
            foreach (KeyValuePair<int, string> title in Titles)
            {
                if (keysByTitle.TryGetValue(title.Value, out string key) && key != null && profilesByKey.TryGetValue(key, out object profile))
                    Mapping[title.Key] = profile;
            }
        }

        /// <summary>Writes the mapped columns as title and profile key pairs.</summary>
        public void SaveMapping(string fileName, System.Func<object, string> keyOfProfile)
        {
            new XDocument(new XElement("ColumnMapping",
                Mapping.Where(m => Titles.ContainsKey(m.Key))
                       .Select(m => new XElement("Column", new XAttribute("Title", Titles[m.Key]), new XAttribute("Profile", keyOfProfile(m.Value))))))
                .Save(fileName);
        }
    }

    /// <summary>One record of an imported spreadsheet: the text of its cells by column profile.</summary>
    public class ExcelWorkbookRow
    {
        internal Dictionary<object, string> Values { get; } = new Dictionary<object, string>();

        /// <summary>The cell of the profile's column; "" when no column is mapped to it.</summary>
        public string GetString(object profile)
        {
            return Values.TryGetValue(profile, out string value) ? value : "";
        }

        /// <summary>The cell as a whole number (ExcelHelper.GetInt); 0 when empty, not a number or unmapped.</summary>
        public int GetInt(object profile)
        {
            return ExcelHelper.GetInt(GetString(profile));
        }
    }
}
