using System.Collections.Generic;
using System.IO;
using System.Linq;
using C1.WPF.Excel;
using evdaro.Excel;
using Xunit;

namespace evdaro.Tests.Excel
{
    // The start-list import from a spreadsheet (ClassesWindow.ImportStartlist): the import window
    // maps the file's columns to the column profiles (here plain keys instead of its menu items),
    // keeps the mapping in a file, and the class window reads each row through the profiles.
    public class ExcelWorkbookTests
    {
        private static string WriteSheet(string extension, params object[][] rows)
        {
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + extension);
            var book = new C1XLBook();
            for (int r = 0; r < rows.Length; r++)
                for (int c = 0; c < rows[r].Length; c++)
                    book.Sheets[0][r, c].Value = rows[r][c];
            book.Save(file);
            return file;
        }

        [Fact]
        public void StartlistRowsAreReadThroughTheMappingKeptFromTheLastImport()
        {
            string first = WriteSheet(".xlsx",
                new object[] { "Nr", "Reiter", "Pferd" },
                new object[] { 12.0, "Anna Alt", "Bella" },
                new object[] { 7.0, "Bert Berg", "Cora" });
            // The next file has the same titles in another order and a column nobody maps.
            string second = WriteSheet(".xls",
                new object[] { "Pferd", "Club", "Nr", "Reiter" },
                new object[] { "Dora", "RV Nord", "x5", "Carl Cramer" });
            string mappingFile = Path.GetTempFileName();
            File.Delete(mappingFile);
            var profiles = new Dictionary<string, object> { { "Bib", "Bib" }, { "FirstnameLastname", "FirstnameLastname" }, { "HorseName", "HorseName" } };
            try
            {
                var workbook = new ExcelWorkbook(first);
                workbook.LoadMapping(mappingFile, profiles);
                Assert.Empty(workbook.Mapping);
                Assert.Equal(new[] { "Nr", "Reiter", "Pferd" }, workbook.Titles.Values);
                workbook.Mapping[0] = profiles["Bib"];
                workbook.Mapping[1] = profiles["FirstnameLastname"];
                workbook.Mapping[2] = profiles["HorseName"];
                List<ExcelWorkbookRow> rows = workbook.Rows.ToList();
                Assert.Equal(2, rows.Count);
                Assert.Equal(12, rows[0].GetInt("Bib"));
                Assert.Equal("Anna Alt", rows[0].GetString("FirstnameLastname"));
                Assert.Equal("Cora", rows[1].GetString("HorseName"));
                workbook.SaveMapping(mappingFile, profile => (string)profile);

                var next = new ExcelWorkbook(second);
                next.LoadMapping(mappingFile, profiles);
                ExcelWorkbookRow row = next.Rows.Single();
                Assert.Equal("Dora", row.GetString("HorseName"));
                Assert.Equal("Carl Cramer", row.GetString("FirstnameLastname"));
                // Not a number, and a profile no column is mapped to: 0 and "" (the import skips
                // rows without start position and bib).
                Assert.Equal(0, row.GetInt("Bib"));
                Assert.Equal("", row.GetString("Club"));
                Assert.Equal(0, row.GetInt("StartPosition"));
            }
            finally
            {
                File.Delete(first);
                File.Delete(second);
                File.Delete(mappingFile);
            }
        }
    }
}
