/*
 * Tests table reports printed to PDF and read back through PdfText. They cover paging of many
 * rows, forced page breaks at group rows, keeping a group row from being left at a page foot, and
 * column widths, including the exception raised when the columns do not fit.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using evdaro.Reports;
using evdaro.Tests.Printouts;
using Xunit;

namespace evdaro.Tests.Reports
{
    public class TableReportTests
    {
        static string TempFile() => Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".pdf");

        static Report NewReport(float width = 40)
        {
            // Only the top-middle footer is filled, with the page placeholders, so "3 / 3" can be
            // found on the last page.
            var settings = new ListSettingsBase { FooterTopMiddle = "{PAGE} / {PAGES}", FooterTopRight = "", FooterBottomMiddle = "" };
            var report = new Report(settings, new Options { Title = "Result list" });
            // Rank is fixed at 10; the test below shows that Rider, the column passed true, takes
            // the rest of the printable width.
            new ColumnHeaderRow(report,
                new Column("Rank", 10, false, StringAlignment.Far, FontStyle.Bold, Color.Empty, Color.Black),
                new Column("Rider", width, true, StringAlignment.Near, FontStyle.Regular, Color.Empty, Color.Black));
            return report;
        }

        [Fact]
        public void Rows_run_onto_further_pages_under_repeated_column_headers_and_none_is_lost()
        {
            Report report = NewReport();
            // 150 rows fill three pages with the column headers repeated on each.
            for (int i = 1; i <= 150; i++)
                new Row(report, new Cell(i + "."), new Cell("Rider " + i + "#"));
            string file = TempFile();
            report.Print(file);

            var pages = PdfText.Pages(file);
            Assert.Equal(report.PageCount, pages.Count);
            Assert.Equal(3, pages.Count);
            Assert.All(pages, p => Assert.Contains("Rider\n", p));
            Assert.All(pages, p => Assert.Contains("Result list", p));
            Assert.Contains("3 / 3", pages[2]);
            for (int i = 1; i <= 150; i++)
                Assert.Equal(1, pages.Count(p => p.Contains("Rider " + i + "#")));
            // Pages hold the rows in order.
            Assert.Contains("Rider 1#", pages[0]);
            Assert.Contains("Rider 150#", pages[2]);
        }

        [Fact]
        public void Group_rows_break_the_page_when_asked_and_are_not_left_alone_at_a_page_foot()
        {
            Report report = NewReport();
            // Group rows print with a leading dash, as in "-Round 1".
            new GroupRow(report, "Round 1");
            for (int i = 1; i <= 5; i++) new Row(report, new Cell(""), new Cell("A" + i + "#"));
            // The true argument makes "Jump-off" start page 2.
            new GroupRow(report, "Jump-off", true);
            new Row(report, new Cell(""), new Cell("B1#"));
            // The third group comes so late on page 2 that fewer than four lines remain after it.
            string probe = TempFile();
            // A first print measures the printable row area, so the number of rows per page can be
            // computed from RowLineHeight.
            report.Print(probe);
            float free = report.PrintableAreaRows.Height;
            int rowsPerPage = (int)(free / report.Settings.RowLineHeight);
            // With B1 already on page 2 after the Jump-off, these rows nearly fill page 2; the
            // last of them, index rowsPerPage - 6, must still land there.
            for (int i = 0; i < rowsPerPage - 5; i++) new Row(report, new Cell(""), new Cell("C" + i + "#"));
            // Too few lines would remain after "Late" on page 2, so it moves with D1 to page 3.
            new GroupRow(report, "Late");
            new Row(report, new Cell(""), new Cell("D1#"));
            string file = TempFile();
            report.Print(file);

            var pages = PdfText.Pages(file);
            Assert.Equal(3, pages.Count);
            Assert.Contains("-Round 1", pages[0]);
            Assert.DoesNotContain("-Jump-off", pages[0]);
            Assert.Contains("-Jump-off", pages[1]);
            Assert.Contains("C" + (rowsPerPage - 6) + "#", pages[1]);
            Assert.Contains("-Late", pages[2]);
            Assert.Contains("D1#", pages[2]);
        }

        [Fact]
        public void Columns_fill_the_page_width_and_columns_wider_than_the_page_tell_the_sections_needed()
        {
            Report report = NewReport();
            new Row(report, new Cell("1."), new Cell("Rider"));
            report.Print(TempFile());
            // The header row's width, including spacing, equals the printable width within two
            // decimals, while Rank keeps its 10.
            Assert.Equal(report.PrintableAreaRows.Width, report.ColumnHeaders[0].WidthIncludingSpace, 2);
            Assert.Equal(10, report.ColumnHeaders[0].Columns[0].Width);

            Report wide = NewReport(400);
            // A 400-wide Rider column cannot fit, so Print throws and reports that three sections
            // are needed.
            var e = Assert.Throws<NoSpaceForSectionsException>(() => wide.Print(TempFile()));
            Assert.Equal(3, e.SectionsNeeded);
        }
    }
}
