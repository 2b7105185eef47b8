/*
 * Two white Panel headers draw an optional icon, an optional image, a left-aligned title and a
 * right-aligned second title, plus a two-pixel divider on the edge facing the rest of the form.
 * OnPaint works out the whole layout from the fields on every paint, and each property setter
 * stores its value and calls Invalidate to trigger that repaint. DockAtTop switches between top
 * and bottom docking and moves the divider to match. FormHeader2 has the same layout at a smaller
 * height and font, and falls back to the parent control's text when its title is empty.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace evdaro.UserInterface
{
    [Localizable(true)]
    public class FormHeader : System.Windows.Forms.Panel
    {
        /// <summary>
        /// One StringFormat serves both titles; OnPaint switches its Alignment between Near and
        /// Far, so each paint resets it to Near before drawing the first title.
        /// </summary>
        private StringFormat sf;
        private Icon icon;
        private Image image;
        /// <summary>
        /// Public vertical shift of the text box: it is the box top and is also added to the box
        /// height. With Height 50 and offsetY 3 the box spans y 3 to 56, so vertically centred text
        /// sits at 29.5, which is 4.5 pixels below the panel's middle.
        /// </summary>
        public int offsetY = 3;
        private string title = "";
        private Font fontTitle = new Font(mu.doz(16313), 14, System.Drawing.FontStyle.Italic);
        private Color foreColor = Color.Black;
        private bool _dockAtTop = true;
        private String title2 = "";
        /// <summary>
        /// Text is centred vertically in its box and, when it doesn't fit, is trimmed at a word
        /// boundary with an ellipsis.
        /// </summary>
        public FormHeader()
        {
            this.BackColor = Color.FromKnownColor(KnownColor.White);
            this.Height = 50;
            this.Dock = DockStyle.Top;
            sf = new StringFormat(StringFormatFlags.FitBlackBox);
            sf.Alignment = System.Drawing.StringAlignment.Near;
            sf.Trimming = StringTrimming.EllipsisWord;
            sf.LineAlignment = StringAlignment.Center;
        }
        /// <summary>
        /// Content is laid out from x = 20: first the icon, then the image, each centred vertically
        /// and followed by a 10-pixel gap, then both titles in one shared box. Any exception thrown
        /// while drawing is caught and ignored, which skips the rest of that paint.
        /// </summary>
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            try
            {
                base.OnPaint(e);
                int x = 20;
                e.Graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                // The top edge is Height/2 - icon.Height/2 in integer division: a 32-pixel icon in
                // a 50-pixel panel lands at y 9, and x moves from 20 to 62.
                if (icon != null)
                {
                    e.Graphics.DrawIcon(icon, x, this.Height / 2 - icon.Height / 2);
                    x = x + icon.Width + 10;
                }
                if (image != null)
                {
                    e.Graphics.DrawImage(image, x, this.Height / 2 - image.Height / 2);
                    x = x + image.Width + 10;
                }
                // Title and Title2 use the same rectangle, whose width is Right - 2*x; Near puts
                // Title at its left end and Far puts Title2 at its right end. With no icon or
                // image and Right 400, the box runs from x 20 to 380.
                sf.Alignment = StringAlignment.Near;
                e.Graphics.DrawString(title, fontTitle, new SolidBrush(foreColor),
                                      new RectangleF(Convert.ToSingle(x),
                                                     Convert.ToSingle(offsetY),
                                                     Convert.ToSingle(this.Right - 2 * x),
                                                     Convert.ToSingle(this.Height+offsetY)),
                                                     sf);
                sf.Alignment = StringAlignment.Far;
                e.Graphics.DrawString(title2, fontTitle, new SolidBrush(foreColor),
                                      new RectangleF(Convert.ToSingle(x),
                                                     Convert.ToSingle(offsetY),
                                                     Convert.ToSingle(this.Right - 2 * x),
                                                     Convert.ToSingle(this.Height + offsetY)),
                                                     sf);
                // The divider is a silver line next to a white one. Docked at the top they fill
                // the last two pixel rows, and docked at the bottom the first two; the white line
                // is on the outer edge in both cases.
                if (_dockAtTop)
                {
                    e.Graphics.DrawLine(new Pen(Color.Silver), 0, this.Height - 2, this.Right, this.Height - 2);
                    e.Graphics.DrawLine(new Pen(Color.White), 0, this.Height - 1, this.Right, this.Height - 1);
                }
                else
                {
                    e.Graphics.DrawLine(new Pen(Color.White), 0, 0, this.Right, 0);
                    e.Graphics.DrawLine(new Pen(Color.Silver), 0, 1, this.Right, 1);
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Every setter below stores the value and calls Invalidate, so the change appears on the
        /// next paint.
        /// </summary>
        [Localizable(true)]
        public string Title
        {
            get { return title; }
            set { title = value; this.Invalidate(); }
        }
        [Localizable(true)]
        public string Title2
        {
            get { return title2; }
            set { title2 = value; this.Invalidate(); }
        }
        public Font FontTitle
        {
            get { return fontTitle; }
            set { fontTitle = value; this.Invalidate(); }
        }
        public Color ForeColorTitle
        {
            get { return foreColor; }
            set { foreColor = value; this.Invalidate(); }
        }
        public Icon Icon
        {
            get { return this.icon; }
            set { icon = value; this.Invalidate(); }
        }
        public Image Image
        {
            get { return this.image; }
            set { image = value; this.Invalidate(); }
        }
        /// <summary>
        /// Setting this also re-docks the panel, true to the top and false to the bottom, and the
        /// divider moves to the edge that faces away from the docked side.
        /// </summary>
        public bool DockAtTop
        {
            get { return _dockAtTop; }
            set
            {
                _dockAtTop = value;
                if(value)
                    this.Dock = DockStyle.Top;
                else
                    this.Dock = DockStyle.Bottom;
                this.Invalidate();
            }
        }
    }
    /// <summary>
    /// Same drawing as FormHeader, but 40 pixels high with a 12-point bold italic default font, and
    /// an empty title is taken from the parent control.
    /// </summary>
    [Localizable(true)]
    public class FormHeader2 : System.Windows.Forms.Panel
    {
        private StringFormat sf;
        private Icon icon;
        private Image image;
        public int offsetY = 3;
        private string title = "";
        private Font fontTitle = new Font(mu.doz(15563), 12, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic);
        private Color foreColor = Color.Black;
        private bool _dockAtTop = true;
        private String title2 = "";
        public FormHeader2()
        {
            this.BackColor = Color.FromKnownColor(KnownColor.White);
            this.Height = 40;
            this.Dock = DockStyle.Top;
            sf = new StringFormat(StringFormatFlags.FitBlackBox);
            sf.Alignment = System.Drawing.StringAlignment.Near;
            sf.Trimming = StringTrimming.EllipsisWord;
            sf.LineAlignment = StringAlignment.Center;
        }
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            try
            {
                base.OnPaint(e);
                int x = 20;
                e.Graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                if (icon != null)
                {
                    e.Graphics.DrawIcon(icon, x, this.Height / 2 - icon.Height / 2);
                    x = x + icon.Width + 10;
                }
                if (image != null)
                {
                    e.Graphics.DrawImage(image, x, this.Height / 2 - image.Height / 2);
                    x = x + image.Width + 10;
                }
                // An empty title is replaced by the parent's Text and stored in the field, so it
                // is read only once and later changes to the parent's text don't show; setting
                // Title back to "" makes the next paint read it again. If Parent is null the
                // lookup throws, and the catch ends the paint before any text is drawn.
                if (title == "")
                {
                    title = this.Parent.Text;
                }
                sf.Alignment = StringAlignment.Near;
                e.Graphics.DrawString(title, fontTitle, new SolidBrush(foreColor),
                                      new RectangleF(Convert.ToSingle(x),
                                                     Convert.ToSingle(offsetY),
                                                     Convert.ToSingle(this.Right - 2 * x),
                                                     Convert.ToSingle(this.Height + offsetY)),
                                                     sf);
                sf.Alignment = StringAlignment.Far;
                e.Graphics.DrawString(title2, fontTitle, new SolidBrush(foreColor),
                                      new RectangleF(Convert.ToSingle(x),
                                                     Convert.ToSingle(offsetY),
                                                     Convert.ToSingle(this.Right - 2 * x),
                                                     Convert.ToSingle(this.Height + offsetY)),
                                                     sf);
                if (_dockAtTop)
                {
                    e.Graphics.DrawLine(new Pen(Color.Silver), 0, this.Height - 2, this.Right, this.Height - 2);
                    e.Graphics.DrawLine(new Pen(Color.White), 0, this.Height - 1, this.Right, this.Height - 1);
                }
                else
                {
                    e.Graphics.DrawLine(new Pen(Color.White), 0, 0, this.Right, 0);
                    e.Graphics.DrawLine(new Pen(Color.Silver), 0, 1, this.Right, 1);
                }
            }
            catch (Exception ex)
            {
            }
        }
        [Localizable(true)]
        public string Title
        {
            get { return title; }
            set { title = value; this.Invalidate(); }
        }
        [Localizable(true)]
        public string Title2
        {
            get { return title2; }
            set { title2 = value; this.Invalidate(); }
        }
        public Font FontTitle
        {
            get { return fontTitle; }
            set { fontTitle = value; this.Invalidate(); }
        }
        public Color ForeColorTitle
        {
            get { return foreColor; }
            set { foreColor = value; this.Invalidate(); }
        }
        public Icon Icon
        {
            get { return this.icon; }
            set { icon = value; this.Invalidate(); }
        }
        public Image Image
        {
            get { return this.image; }
            set { image = value; this.Invalidate(); }
        }
        public bool DockAtTop
        {
            get { return _dockAtTop; }
            set
            {
                _dockAtTop = value;
                if(value)
                    this.Dock = DockStyle.Top;
                else
                    this.Dock = DockStyle.Bottom;
                this.Invalidate();
            }
        }
    }
}
