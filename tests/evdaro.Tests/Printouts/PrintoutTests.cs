/*
 * Builds a two-page printout from text, line, image and column elements on the report's page
 * style. It prints each page, draws body text into the free area left on page 1, and saves a PDF.
 * Reading the PDF back checks the "n / m" page numbers, the header text, the element text on each
 * page and that page 1 has an image.
 */
using System.Drawing;
using System.IO;
using evdaro.Printouts;
using evdaro.Printouts.BasicStyle;
using Xunit;

namespace evdaro.Tests.Printouts
{
    public class PrintoutTests
    {
        /// <summary>Gives the test the page style that the elements of a page are placed on.</summary>
        class Printout : Report
        {
            /// <summary>
            /// Exposes the protected printStyle, which the element constructors need.
            /// </summary>
            public BaseStyle Style => printStyle;
        }

        [Fact]
        public void Printout_with_elements_on_two_pages_is_saved_with_page_numbers_in_the_footer()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            string logo = Path.Combine(dir, "logo.png"), file = Path.Combine(dir, "printout.pdf");
            // A small bitmap serves as the header's left image and as an element image.
            using (var bmp = new Bitmap(20, 10)) bmp.Save(logo, System.Drawing.Imaging.ImageFormat.Png);

            var settings = new BasicSettings { HeaderLine1 = "Grand Prix", HeaderImageLeftFile = logo };
            var report = new Printout();
            // Prepare runs before any element is created on report.Style.
            report.Prepare(settings);
            var font = new Font("Arial", 10);
            // Elements made with page 1 stay on page 1: although marked AllPages, "Rider A" must
            // not show on page 2.
            new ElementText(report.Style, 1, "Rider A", new PointF(20, 80), 0, 0, new PointF(100, 86), 0, 0,
                StringAlignment.Near, font, Color.Black, ElementBase.enumVisibleOnPages.AllPages);
            new ElementLine(report.Style, 1, 1, Color.Black, new PointF(20, 90), 0, 0, new PointF(190, 90), 0, 0, ElementBase.enumVisibleOnPages.AllPages);
            new ElementImage(report.Style, 1, logo, new PointF(20, 100), 0, 0, new PointF(60, 120), 0, 0, ElementBase.enumVisibleOnPages.AllPages);
            // The {Bold} tag and <br> break come out as separate "Judge" and "Mr X" text.
            new ElementColumn(report.Style, 1, "{Bold}Judge<br>Mr X", new PointF(20, 130), 0, 0, new PointF(100, 140), 0, 0,
                StringAlignment.Near, font, Color.Black, ElementBase.enumVisibleOnPages.FirstPageOnly);
            // Print returns the area left free on the page; its X and Y go through point2mm before
            // DrawString.
            RectangleF free = report.Print(1);
            report.DrawString("Body text", font, Color.Black, StringAlignment.Near,
                ElementBase.point2mm(free.X), ElementBase.point2mm(free.Y), 80, 6);
            new ElementText(report.Style, 2, "Rider B", new PointF(20, 80), 0, 0, new PointF(100, 86), 0, 0,
                StringAlignment.Near, font, Color.Black, ElementBase.enumVisibleOnPages.AllPages);
            report.Print(2);
            // Finishing replaces the page placeholders, so no "{PAGE" text is left in either page.
            report.Finish(file, false);

            var pages = PdfText.Pages(file);
            Assert.Equal(2, pages.Count);
            Assert.Contains("1 / 2", pages[0]);
            Assert.Contains("2 / 2", pages[1]);
            Assert.DoesNotContain("{PAGE", pages[0] + pages[1]);
            // The header line repeats on the second page.
            Assert.Contains("Grand Prix", pages[1]);
            foreach (string text in new[] { "Rider A", "Judge", "Mr X", "Body text" })
                Assert.Contains(text, pages[0]);
            Assert.Contains("Rider B", pages[1]);
            Assert.DoesNotContain("Rider A", pages[1]);
            using (var doc = PdfSharp.Pdf.IO.PdfReader.Open(file, PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import))
            {
                // Images are placed as XObjects in the page's resources, so at least one entry
                // must be present.
                var images = doc.Pages[0].Resources.Elements.GetDictionary("/XObject");
                Assert.True(images != null && images.Elements.Count >= 1);
            }
        }
    }
}
