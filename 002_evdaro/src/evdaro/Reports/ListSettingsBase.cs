using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.Xml.Serialization;
using evdaro.Settings;
using evdaro.UserInterface;
using System.Drawing;
using System.Drawing.Printing;

namespace evdaro.Reports
{
    /// <seealso cref="evdaro.Settings.XMLSettings" />
    public class ListSettingsBase : XMLSettings
    {
        //Margins
        /// <summary>
        /// The cat margins
        /// </summary>
        public const string catMargins = "Margins";
        /// <summary>
        /// Gets or sets the margin top.
        /// </summary>
        /// <value>
        /// The margin top.
        /// </value>

        [Category(catMargins)]
        public int MarginTop { get { return _marginTop; } set { _marginTop = value; } }
        /// <summary>
        /// Gets or sets the margin left.
        /// </summary>
        /// <value>
        /// The margin left.
        /// </value>
        [Category(catMargins)]
        public int MarginLeft { get { return _marginLeft; } set { _marginLeft = value; } }
        /// <summary>
        /// Gets or sets the margin bottom.
        /// </summary>
        /// <value>
        /// The margin bottom.
        /// </value>
        [Category(catMargins)]
        public int MarginBottom { get { return _marginBottom; } set { _marginBottom = value; } }
        /// <summary>
        /// Gets or sets the margin right.
        /// </summary>
        /// <value>
        /// The margin right.
        /// </value>
        [Category(catMargins)]
        public int MarginRight { get { return _marginRight; } set { _marginRight = value; } }
        /// <summary>
        /// The cat paper
        /// </summary>
        public const string catPaper = "Paper";
        /// <summary>
        /// The paper kind.
        /// </summary>
        private PaperKind paperKind = PaperKind.A4;
        /// <summary>
        /// Gets or sets the kind of the paper.
        /// </summary>
        /// <value>
        /// The kind of the paper.
        /// </value>
        [Category(catPaper)]
        public PaperKind PaperKind
        {
            get { return paperKind; }
            set { paperKind = value; }
        }
        /// <summary>
        /// The landscape
        /// </summary>
        private bool landscape = false;
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="ListSettingsBase"/> is landscape.
        /// </summary>
        /// <value>
        ///   <c>true</c> if landscape; otherwise, <c>false</c>.
        /// </value>
        [Category(catPaper)]
        public bool Landscape
        {
            get { return landscape; }
            set { landscape = value; }
        }
        /// <summary>
        /// The cat PDF
        /// </summary>
        public const string catPdf = "PDF";
        /// <summary>
        /// The PDF page fit window
        /// </summary>
        private bool pdfPageFitWindow = true;
        /// <summary>
        /// Gets or sets a value indicating whether [PDF page fit window].
        /// </summary>
        /// <value>
        /// <c>true</c> if [PDF page fit window]; otherwise, <c>false</c>.
        /// </value>
        [Category(catPdf)]
        public bool PdfPageFitWindow
        {
            get { return pdfPageFitWindow; }
            set { pdfPageFitWindow = value; }
        }

        //Header
        /// <summary>
        /// The cat header
        /// </summary>
        public const string catHeader = "Header";
        /// <summary>
        /// The header image filename
        /// </summary>
        public string headerImageFilename = "";
        /// <summary>
        /// Gets or sets the name of the header image file.
        /// </summary>
        /// <value>
        /// The name of the header image file.
        /// </value>
        [Category(catHeader)]
        [Editor(typeof(ImageFileNameEditor), typeof(UITypeEditor))]
        public string HeaderImageFilename
        {
            get => headerImageFilename; set => headerImageFilename = value; 
        }


        /// <summary>
        /// Gets the header image.
        /// </summary>
        /// <value>
        /// The header image.
        /// </value>
        [XmlIgnore]
        [Browsable(false)]
        public Bitmap HeaderImage
        {
            get
            {
                try {
                    // The getter loads the file again on every read and gives the caller a new
                    // Bitmap to dispose.
                    return new Bitmap(headerImageFilename);
                }
                catch(Exception) {
                    // A missing or unreadable file gives a 1x1 placeholder instead of an
                    // exception, so an empty filename is allowed.
                    return new Bitmap(1, 1);
                }
            }
        }


        /// <summary>
        /// The header image left filename
        /// </summary>
        public string headerImageLeftFilename = "";

        /// <summary>
        /// Gets or sets the name of the header image left file.
        /// </summary>
        /// <value>
        /// The name of the header image left file.
        /// </value>
        [Category(catHeader)]
        [Editor(typeof(ImageFileNameEditor), typeof(UITypeEditor))]
        public string HeaderImageLeftFilename
        {
            get => headerImageLeftFilename; set => headerImageLeftFilename = value; 
        }


        /// <summary>
        /// Gets the header image left.
        /// </summary>
        /// <value>
        /// The header image left.
        /// </value>
        [XmlIgnore]
        [Browsable(false)]
        public Bitmap HeaderImageLeft
        {
            get
            {
                try {
                    // This follows the same rule as HeaderImage: a new Bitmap on every read, and a
                    // 1x1 placeholder on failure.
                    return new Bitmap(headerImageLeftFilename);
                }
                catch(Exception) {
                    return new Bitmap(1, 1);
                }
            }
        }

        /// <summary>
        /// The header image right filename
        /// </summary>
        public string headerImageRightFilename = "";

        /// <summary>
        /// Gets or sets the name of the header image right file.
        /// </summary>
        /// <value>
        /// The name of the header image right file.
        /// </value>
        [Category(catHeader)]
        [Editor(typeof(ImageFileNameEditor), typeof(UITypeEditor))]
        public string HeaderImageRightFilename
        {
            get => headerImageRightFilename; set => headerImageRightFilename = value; 
        }


        /// <summary>
        /// Gets the header image right.
        /// </summary>
        /// <value>
        /// The header image right.
        /// </value>
        [XmlIgnore]
        [Browsable(false)]
        public Bitmap HeaderImageRight
        {
            get
            {
                try {
                    // This follows the same rule as HeaderImage: a new Bitmap on every read, and a
                    // 1x1 placeholder on failure.
                    return new Bitmap(headerImageRightFilename);
                }
                catch(Exception) {
                    return new Bitmap(1, 1);
                }
            }
        }

        /// <summary>
        /// Gets or sets the height of the header image.
        /// </summary>
        /// <value>
        /// The height of the header image.
        /// </value>
        [Category(catHeader)]
        public int HeaderImageHeight { get { return _headerImageHeight; } set { _headerImageHeight = value; } }
        /// <summary>
        /// Gets or sets the header column1.
        /// </summary>
        /// <value>
        /// The header column1.
        /// </value>
        [Category(catHeader)]
        public string HeaderColumn1 { get { return _headerColumn1; } set { _headerColumn1 = value; } }
        /// <summary>
        /// Gets or sets the header column2.
        /// </summary>
        /// <value>
        /// The header column2.
        /// </value>
        [Category(catHeader)]
        public string HeaderColumn2 { get { return _headerColumn2; } set { _headerColumn2 = value; } }
        /// <summary>
        /// Gets or sets the header column3.
        /// </summary>
        /// <value>
        /// The header column3.
        /// </value>
        [Category(catHeader)]
        public string HeaderColumn3 { get { return _headerColumn3; } set { _headerColumn3 = value; } }
        /// <summary>
        /// Gets or sets the header column4.
        /// </summary>
        /// <value>
        /// The header column4.
        /// </value>
        [Category(catHeader)]
        public string HeaderColumn4 { get { return _headerColumn4; } set { _headerColumn4 = value; } }
        /// <summary>
        /// Gets or sets the header line1.
        /// </summary>
        /// <value>
        /// The header line1.
        /// </value>
        [Category(catHeader)]
        public string HeaderLine1 { get { return _headerLine1; } set { _headerLine1 = value; } }
        /// <summary>
        /// Gets or sets the header line2.
        /// </summary>
        /// <value>
        /// The header line2.
        /// </value>
        [Category(catHeader)]
        public string HeaderLine2 { get { return _headerLine2; } set { _headerLine2 = value; } }
        /// <summary>
        /// Gets or sets the column header height.
        /// </summary>
        /// <value>
        /// The column header height.
        /// </value>
        [Category(catHeader)]
        public int ColumnHeaderHeight { get { return _columnHeaderHeight; } set { _columnHeaderHeight = value; } }
        /// <summary>
        /// Gets or sets the column spaces.
        /// </summary>
        /// <value>
        /// The column spaces.
        /// </value>
        [Category(catHeader)]
        public int ColumnSpaces { get { return _columnSpaces; } set { _columnSpaces = value; } }
        /// <summary>
        /// Gets or sets the header column line height.
        /// </summary>
        /// <value>
        /// The header column line height.
        /// </value>
        [Category(catHeader)]
        public float HeaderColumnLineHeight { get { return _headerColumnLineHeight; } set { _headerColumnLineHeight = value; } }

        //Footer
        /// <summary>
        /// The cat footer
        /// </summary>
        public const string catFooter = "Footer";
        /// <summary>
        /// Gets or sets the footer top left.
        /// </summary>
        /// <value>
        /// The footer top left.
        /// </value>
        [Category(catFooter)]
        public string FooterTopLeft { get { return _footerTopLeft; } set { _footerTopLeft = value; } }
        /// <summary>
        /// Gets or sets the footer top middle.
        /// </summary>
        /// <value>
        /// The footer top middle.
        /// </value>
        [Category(catFooter)]
        public string FooterTopMiddle { get { return _footerTopMiddle; } set { _footerTopMiddle = value; } }
        /// <summary>
        /// Gets or sets the footer top right.
        /// </summary>
        /// <value>
        /// The footer top right.
        /// </value>
        [Category(catFooter)]
        public string FooterTopRight { get { return _footerTopRight; } set { _footerTopRight = value; } }
        /// <summary>
        /// Gets or sets the footer bottom left.
        /// </summary>
        /// <value>
        /// The footer bottom left.
        /// </value>
        [Category(catFooter)]
        public string FooterBottomLeft { get { return _footerBottomLeft; } set { _footerBottomLeft = value; } }
        /// <summary>
        /// Gets or sets the footer bottom middle.
        /// </summary>
        /// <value>
        /// The footer bottom middle.
        /// </value>
        [Category(catFooter)]
        public string FooterBottomMiddle { get { return _footerBottomMiddle; } set { _footerBottomMiddle = value; } }
        /// <summary>
        /// Gets or sets the footer bottom right.
        /// </summary>
        /// <value>
        /// The footer bottom right.
        /// </value>
        [Category(catFooter)]
        public string FooterBottomRight { get { return _footerBottomRight; } set { _footerBottomRight = value; } }

        /// <summary>
        /// The footer image filename
        /// </summary>
        public string footerImageFilename = "";
        /// <summary>
        /// Gets or sets the name of the footer image file.
        /// </summary>
        /// <value>
        /// The name of the footer image file.
        /// </value>
        [Category(catFooter)]
        [Editor(typeof(ImageFileNameEditor), typeof(UITypeEditor))]
        public string FooterImageFilename
        {
            get { return footerImageFilename; }
            set { footerImageFilename = value; }
        }

        /// <summary>
        /// Gets the footer image.
        /// </summary>
        /// <value>
        /// The footer image.
        /// </value>
        [XmlIgnore]
        [Browsable(false)]
        public Bitmap FooterImage
        {
            get
            {
                try {
                    // This follows the same rule as HeaderImage: a new Bitmap on every read, and a
                    // 1x1 placeholder on failure.
                    return new Bitmap(footerImageFilename);
                }
                catch(Exception) {
                    return new Bitmap(1, 1);
                }
            }
        }

        /// <summary>
        /// Gets or sets the height of the footer image.
        /// </summary>
        /// <value>
        /// The height of the footer image.
        /// </value>
        [Category(catFooter)]

        public int FooterImageHeight { get { return _footerImageHeight; } set { _footerImageHeight = value; } }
        /// <summary>
        /// Gets or sets the height of the footer line.
        /// </summary>
        /// <value>
        /// The height of the footer line.
        /// </value>
        [Category(catFooter)]
        public int FooterLineHeight { get { return _footerLineHeight; } set { _footerLineHeight = value; } }

        //Line Heights
        /// <summary>
        /// The cat line heights
        /// </summary>
        public const string catLineHeights = "Line Heights";
        /// <summary>
        /// The cat rows
        /// </summary>
        public const string catRows = "Rows";
        /// <summary>
        /// The cat texts
        /// </summary>
        public const string catTexts = "Rows";
        /// <summary>
        /// Gets or sets the height of the row line.
        /// </summary>
        /// <value>
        /// The height of the row line.
        /// </value>
        [Category(catRows)]
        public float RowLineHeight { get { return _rowLineHeight; } set { _rowLineHeight = value; } }

        //Fonts
        /// <summary>
        /// The cat font
        /// </summary>
        public const string catFont = "Fonts";
        /// <summary>
        /// The row font string
        /// </summary>
        public string rowFontString = "Arial, 8.25pt";
        /// <summary>
        /// Gets or sets the row font.
        /// </summary>
        /// <value>
        /// The row font.
        /// </value>
        [XmlIgnore]
        [Category(catFont)]
        [Editor(typeof(FontEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(FontConverter))]
        public Font RowFont
        {
            get
            {
                if(_rowFont == null) {
                    // The Font is XmlIgnore; only rowFontString is serialized, and the Font is
                    // built from it lazily.
                    _rowFont = (Font)new FontConverter().ConvertFromString(rowFontString);
                }
                return _rowFont;
            }
            set
            {
                // Going through the string and back keeps the serialized string and the cached
                // Font in step. A null value throws.
                rowFontString = new FontConverter().ConvertToString(value);
                _rowFont = (Font)new FontConverter().ConvertFromString(rowFontString);
            }
        }

        /// <summary>
        /// The footer font string
        /// </summary>
        public string footerFontString = "Arial, 8pt";
        /// <summary>
        /// Gets or sets the footer font.
        /// </summary>
        /// <value>
        /// The footer font.
        /// </value>
        [XmlIgnore]
        [Category(catFont)]
        [Editor(typeof(FontEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(FontConverter))]
        public Font FooterFont
        {
            get
            {
                if(_footerFont == null) {
                    // Only footerFontString is serialized; the Font is rebuilt from it on first
                    // read.
                    _footerFont = (Font)new FontConverter().ConvertFromString(footerFontString);
                }

                return _footerFont;
            }
            set
            {
                // The string is updated first so that the serialized form matches the cached Font.
                footerFontString = new FontConverter().ConvertToString(value);
                _footerFont = (Font)new FontConverter().ConvertFromString(footerFontString);
            }
        }

        /// <summary>
        /// The header font string
        /// </summary>
        public string headerFontString = "Arial, 10.25pt";
        /// <summary>
        /// Gets or sets the header font.
        /// </summary>
        /// <value>
        /// The header font.
        /// </value>
        [XmlIgnore]
        [Category(catFont)]
        [Editor(typeof(FontEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(FontConverter))]
        public Font HeaderFont
        {
            get
            {
                if(_headerFont == null) {
                    // Only headerFontString is serialized; the Font is rebuilt from it on first
                    // read.
                    _headerFont = (Font)new FontConverter().ConvertFromString(headerFontString);
                }

                return _headerFont;
            }
            set
            {
                // The string is updated first so that the serialized form matches the cached Font.
                headerFontString = new FontConverter().ConvertToString(value);
                _headerFont = (Font)new FontConverter().ConvertFromString(headerFontString);
            }
        }
        /// <summary>
        /// The title font string
        /// </summary>
        public string titleFontString = "Arial, 12.25pt, style=Bold";
        /// <summary>
        /// Gets or sets the title font.
        /// </summary>
        /// <value>
        /// The title font.
        /// </value>
        [XmlIgnore]
        [Category(catFont)]
        [Editor(typeof(FontEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(FontConverter))]
        public Font TitleFont
        {
            get
            {
                if(_titleFont == null) {
                    // Only titleFontString is serialized; the Font is rebuilt from it on first
                    // read.
                    _titleFont = (Font)new FontConverter().ConvertFromString(titleFontString);
                }

                return _titleFont;
            }
            set
            {
                // The string is updated first so that the serialized form matches the cached Font.
                titleFontString = new FontConverter().ConvertToString(value);
                _titleFont = (Font)new FontConverter().ConvertFromString(titleFontString);
            }
        }

        /// <summary>
        /// The unofficial font string
        /// </summary>
        public string unofficialFontString = "Arial, 16pt, style=Bold, Italic";
        /// <summary>
        /// Gets or sets the unofficial font.
        /// </summary>
        /// <value>
        /// The unofficial font.
        /// </value>
        [XmlIgnore]
        [Category(catFont)]
        [Editor(typeof(FontEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(FontConverter))]
        public Font UnofficialFont
        {
            get
            {
                if(_unofficialFont == null) {
                    // Only unofficialFontString is serialized; the Font is rebuilt from it on
                    // first read.
                    _unofficialFont = (Font)new FontConverter().ConvertFromString(unofficialFontString);
                }

                return _unofficialFont;
            }
            set
            {
                // The string is updated first so that the serialized form matches the cached Font.
                unofficialFontString = new FontConverter().ConvertToString(value);
                _unofficialFont = (Font)new FontConverter().ConvertFromString(unofficialFontString);
            }
        }

        /// <summary>
        /// The unofficial string
        /// </summary>
        private string _unofficial = "UNOFFICIAL NOT FOR PUBLICATION";

        /// <summary>
        /// Gets or sets the unofficial string.
        /// </summary>
        /// <value>
        /// The unofficial string.
        /// </value>
        [Category(catFooter)]
        public string UnofficialString { get { return _unofficial; } set { _unofficial = value; } }

        /// <summary>
        /// The autosize columns
        /// </summary>
        private bool _autosizeColumns = true;
        /// <summary>
        /// Gets or sets a value indicating whether [autosize columns].
        /// </summary>
        /// <value>
        /// <c>true</c> if [autosize columns]; otherwise, <c>false</c>.
        /// </value>
        public bool AutoSizeColumns
        {
            get { return _autosizeColumns; }
            set { _autosizeColumns = value; }
        }

        //Backing fields
        private int _marginTop = 10;
        /// <summary>
        /// Margins, image heights and line heights appear to be in millimetres, since Cell.Print
        /// turns row sizes into points with mm2point.
        /// </summary>
        private int _marginLeft = 10;
        private int _marginBottom = 10;
        private int _marginRight = 10;
        private int _headerImageHeight = 20;
        private string _headerColumn1 = "";
        private string _headerColumn2 = "";
        private string _headerColumn3 = "";
        private string _headerColumn4 = "";
        private string _headerLine1 = "";
        private string _headerLine2 = "";
        private int _columnHeaderHeight = 4;
        private int _columnSpaces = 2;
        /// <summary>
        /// The column header line height and the row line height below both default to 4 units.
        /// </summary>
        private float _headerColumnLineHeight = 4f;
        private string _footerTopLeft = "";
        private string _footerTopMiddle = mu.doz(13144);
        private string _footerTopRight = mu.doz(12373);
        private string _footerBottomLeft = "";
        private string _footerBottomMiddle = mu.doz(12304);
        private string _footerBottomRight = "";
        private int _footerImageHeight = 20;
        private int _footerLineHeight = 4;
        /// <summary>
        /// Rows are drawn at this height in Cell.Print and in both group rows.
        /// </summary>
        private float _rowLineHeight = 4f;
        private Font _rowFont;
        private Font _footerFont;
        private Font _headerFont;
        private Font _titleFont;
        private Font _unofficialFont;
    }

}
