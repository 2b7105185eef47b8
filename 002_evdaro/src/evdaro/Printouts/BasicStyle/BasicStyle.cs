using System.Drawing;
using C1.C1Pdf;

namespace evdaro.Printouts.BasicStyle
{
    /// <summary>
    /// The evdaro page: header images (left, middle, right), title, two header lines and four
    /// header columns above a rule; below, the free space for the caller's content; at the foot a
    /// rule, two footer lines of three texts each and the footer images. Sizes come from
    /// <see cref="BasicSettings"/> in millimetres. Each page gets a fresh set of elements.
    /// </summary>
    public class BasicStyle : BaseStyle
    {
        public BasicStyle(C1PdfDocument pdf, BasicSettings settings) :
            base(pdf, 1, settings.MarginTop, settings.MarginLeft, settings.MarginBottom, settings.MarginRight)
        {
            Settings = settings;
        }

        public override RectangleF PrintPage(int page)
        {
            BasicSettings s = (BasicSettings)Settings;
            var all = enumVisibleOnPages.AllPages;
            float left = RectMillimeter.Left, right = RectMillimeter.Right, width = RectMillimeter.Width;
            float y = RectMillimeter.Top;

            // Header images share one band; the middle one is centred.
            new ElementImage(this, page, s.HeaderImageLeftFile, new PointF(left, y), 0, 0, new PointF(left + width / 4, y + s.HeaderImageHeight), 0, 0, all);
            new ElementImage(this, page, s.HeaderImageFile, new PointF(left + width / 4, y), 0, 0, new PointF(right - width / 4, y + s.HeaderImageHeight), 0, 0, all);
            new ElementImage(this, page, s.HeaderImageRightFile, new PointF(right - width / 4, y), 0, 0, new PointF(right, y + s.HeaderImageHeight), 0, 0, all);
            if (s.HeaderImageLeftFile != "" || s.HeaderImageFile != "" || s.HeaderImageRightFile != "")
                y += s.HeaderImageHeight;

            Font title = s.TitleFont.ToFont(), headline = s.HeadlineFont.ToFont();
            y = Line(page, s.Title, title, y, point2mm(title.SizeInPoints) * 1.6f);
            y = Line(page, s.HeaderLine1, headline, y, point2mm(headline.SizeInPoints) * 1.6f);
            y = Line(page, s.HeaderLine2, headline, y, point2mm(headline.SizeInPoints) * 1.6f);

            string[] columns = { s.HeaderColumn1, s.HeaderColumn2, s.HeaderColumn3, s.HeaderColumn4 };
            if (string.Join("", columns) != "")
            {
                for (int i = 0; i < 4; i++)
                    new ElementColumn(this, page, columns[i], new PointF(left + i * width / 4, y), 0, 0,
                        new PointF(left + (i + 1) * width / 4, y + s.HeaderColumnHeight), 0, 0,
                        i % 2 == 0 ? StringAlignment.Near : StringAlignment.Far, s.TextFont.ToFont(), Color.Black, all);
                y += s.HeaderColumnHeight;
            }
            new ElementLine(this, page, 0.5, Color.Black, new PointF(left, y + 1), 0, 0, new PointF(right, y + 1), 0, 0, all);
            y += 2;

            // Footer from the bottom up: images, bottom line, top line, rule.
            float bottom = RectMillimeter.Bottom;
            if (s.FooterImageFile != "" || s.FooterLeftImage != "" || s.FooterRightImage != "")
            {
                new ElementImage(this, page, s.FooterLeftImage, new PointF(left, bottom - s.FooterImageHeight), 0, 0, new PointF(left + width / 4, bottom), 0, 0, all);
                new ElementImage(this, page, s.FooterImageFile, new PointF(left + width / 4, bottom - s.FooterImageHeight), 0, 0, new PointF(right - width / 4, bottom), 0, 0, all);
                new ElementImage(this, page, s.FooterRightImage, new PointF(right - width / 4, bottom - s.FooterImageHeight), 0, 0, new PointF(right, bottom), 0, 0, all);
                bottom -= s.FooterImageHeight;
            }
            Font footer = s.FooterFont.ToFont();
            string[] texts = { s.FooterBottomLeft, s.FooterBottomMiddle, s.FooterBottomRight, s.FooterTopLeft, s.FooterTopMiddle, s.FooterTopRight };
            for (int line = 0; line < 2; line++)
            {
                bottom -= s.FooterLineHeight;
                for (int i = 0; i < 3; i++)
                    if (texts[line * 3 + i] != "")
                        new ElementText(this, page, texts[line * 3 + i], new PointF(left + i * width / 3, bottom), 0, 0,
                            new PointF(left + (i + 1) * width / 3, bottom + s.FooterLineHeight), 0, 0,
                            (StringAlignment)i, footer, Color.Black, all);
            }
            new ElementLine(this, page, 0.5, Color.Black, new PointF(left, bottom - 1), 0, 0, new PointF(right, bottom - 1), 0, 0, all);

            DrawableSpace = new ElementFreespace(this, page, new PointF(left, y), 0, 0, new PointF(right, bottom - 2), 0, 0);
            return base.PrintPage(page);
        }

        /// <summary>A centred line of text unless it is empty; returns the y below it.</summary>
        private float Line(int page, string text, Font font, float y, float height)
        {
            if (string.IsNullOrEmpty(text)) return y;
            new ElementText(this, page, text, new PointF(RectMillimeter.Left, y), 0, 0, new PointF(RectMillimeter.Right, y + height), 0, 0,
                StringAlignment.Center, font, Color.Black, enumVisibleOnPages.AllPages);
            return y + height;
        }
    }
}
