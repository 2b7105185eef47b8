/*
 * Holds the editable layout settings of the basic print style: footer texts and images, header
 * texts, images and column captions, fonts and line heights. Each is exposed as a property with a
 * Category, so a PropertyGrid groups them under Footer, Header or Rows. Fonts are stored as
 * SerializableFont, edited through SerializableFontEditor and shown as text through
 * SerializableFontConverter. Footer texts may carry placeholders that BaseStyle.PrintPage detects
 * and Report.Finish fills in for each page.
 */
using evdaro.Printouts;
using System.ComponentModel;
using System.Drawing;

namespace evdaro.Printouts.BasicStyle
{
    public class BasicSettings : BaseSettings
    {
        /// <summary>
        /// Title is a plain field rather than a property, so it carries no Category and a property
        /// grid does not list it.
        /// </summary>
        public string Title = "";

        /// <summary>
        /// These are the category names used by the attributes below, and they set the headings in
        /// a property grid.
        /// </summary>
        public const string catFooter   = "Footer";
        public const string catHeader   = "Header";
        public const string catFont     = "Fonts";
        public const string catLineHeights = "Line Heights";
        public const string catRows     = "Rows";

        /// <summary>
        /// The six footer texts form two rows of three cells. The defaults put the page counter top
        /// middle, the license top right, and the time and date bottom middle.
        /// </summary>
        [Category(catFooter)]
        public string FooterTopLeft {
            get { return _fTopLeft; }
            set { _fTopLeft = value; }
        }
        [Category(catFooter)]
        public string FooterTopMiddle {
            get { return _fTopMiddle; }
            set { _fTopMiddle = value; }
        }
        [Category(catFooter)]
        public string FooterTopRight {
            get { return _fTopRight; }
            set { _fTopRight = value; }
        }
        [Category(catFooter)]
        public string FooterBottomLeft {
            get { return _fBottomLeft; }
            set { _fBottomLeft = value; }
        }
        [Category(catFooter)]
        public string FooterBottomMiddle {
            get { return _fBottomMiddle; }
            set { _fBottomMiddle = value; }
        }
        [Category(catFooter)]
        public string FooterBottomRight {
            get { return _fBottomRight; }
            set { _fBottomRight = value; }
        }

        [Category(catFooter)]
        public string FooterLeftImage {
            get { return _footerLeftImage; }
            set { _footerLeftImage = value; }
        }
        [Category(catFooter)]
        public string FooterRightImage {
            get { return _footerRightImage; }
            set { _footerRightImage = value; }
        }

        [Category(catFooter)]
        public int FooterImageHeight {
            get { return _footerImageHeight; }
            set { _footerImageHeight = value; }
        }
        [Category(catFooter)]
        public string FooterImageFile {
            get { return _footerImageFile; }
            set { _footerImageFile = value; }
        }
        /// <summary>
        /// SerializableFontEditor edits this through a font dialog. SerializableFontConverter shows
        /// it as family, size and style, such as "Arial, 6, Regular" for the default.
        /// </summary>
        [Category(catFooter)]
        [Editor(typeof(SerializableFontEditor), typeof(System.Drawing.Design.UITypeEditor)),
        TypeConverter(typeof(SerializableFontConverter))]
        public SerializableFont FooterFont
        {
            get { return _footerFont; }
            set { _footerFont = value; }

        }

        [Category(catFooter)]
        public int FooterLineHeight {
            get { return _footerLineHeight; }
            set { _footerLineHeight = value; }
        }

        [Category(catHeader)]
        public int HeaderImageHeight {
            get { return _imageFileHeight; }
            set { _imageFileHeight = value; }
        }
        [Category(catHeader)]
        public string HeaderImageFile {
            get { return _imageFile; }
            set { _imageFile = value; }
        }
        [Category(catHeader)]
        public string HeaderImageLeftFile {
            get { return _imageFileLeft; }
            set { _imageFileLeft = value; }
        }
        [Category(catHeader)]
        public string HeaderImageRightFile {
            get { return _imageFileRight; }
            set { _imageFileRight = value; }
        }
        /// <summary>
        /// The column properties map to fields as 1 to _hdrfirstColumn, 2 to _hdrfirstColumn2, 3 to
        /// _hdrsecondColumn and 4 to _hdrsecondColumn2.
        /// </summary>
        [Category(catHeader)]
        public string HeaderColumn1 {
            get { return _hdrfirstColumn; }
            set { _hdrfirstColumn = value; }
        }
        [Category(catHeader)]
        public string HeaderColumn2 {
            get { return _hdrfirstColumn2; }
            set { _hdrfirstColumn2 = value; }
        }
        [Category(catHeader)]
        public string HeaderColumn3 {
            get { return _hdrsecondColumn; }
            set { _hdrsecondColumn = value; }
        }
        [Category(catHeader)]
        public string HeaderColumn4 {
            get { return _hdrsecondColumn2; }
            set { _hdrsecondColumn2 = value; }
        }
        [Category(catHeader)]
        public string HeaderLine1 {
            get { return _hdrfirstline; }
            set { _hdrfirstline = value; }
        }
        [Category(catHeader)]
        public string HeaderLine2 {
            get { return _hdrsecondline; }
            set { _hdrsecondline = value; }
        }
        [Category(catHeader)]
        [Editor(typeof(SerializableFontEditor), typeof(System.Drawing.Design.UITypeEditor)),TypeConverter(typeof(SerializableFontConverter))]
        public SerializableFont HeadlineFont {
            get { return _HFont; }
            set { _HFont = value; }

        }

        [Category(catHeader)]
        [Editor(typeof(SerializableFontEditor), typeof(System.Drawing.Design.UITypeEditor)), TypeConverter(typeof(SerializableFontConverter))]
        public SerializableFont TitleFont
        {
            get { return _TFont; }
            set { _TFont = value; }
        }

        [Category(catHeader)]
        public int ColumnHeaderHeight {
            get { return _colHeaderHeight; }
            set { _colHeaderHeight = value; }
        }
        [Category(catHeader)]
        public int ColumnSpaces {
            get { return _colSpaces; }
            set { _colSpaces = value; }
        }
        [Category(catHeader)]
        public int HeaderColumnHeight {
            get { return _hdrColumnHeight; }
            set { _hdrColumnHeight = value; }
        }

        /// <summary>
        /// This is the height of one line of a column caption. ElementColumn converts it with
        /// mm2point, so the default of 3 mm gives bands of about 8.5 points, one stacked per
        /// &lt;br&gt;.
        /// </summary>
        [Category(catHeader)]
        public float HeaderColumnLineHeight {
            get { return _hdrcolumnLineHeight; }
            set { _hdrcolumnLineHeight = value; }
        }

        [Category(catRows)]
        [Editor(typeof(SerializableFontEditor), typeof(System.Drawing.Design.UITypeEditor)),
        TypeConverter(typeof(SerializableFontConverter))]
        public SerializableFont TextFont
        {
            get { return _TextFont; }
            set { _TextFont = value; }

        }

        [Category(catRows)]
        public int RowLineHeight {
            get { return _lineHeight; }
            set { _lineHeight = value; }
        }

        #region Fields
        string _fTopLeft = "";
        /// <summary>
        /// Report.Finish replaces {PAGE} and {PAGES} on each page, so on page 2 of 5 this reads "2
        /// / 5". {PAGES} does not contain {PAGE}, so the two do not clash.
        /// </summary>
        string _fTopMiddle = "{PAGE} / {PAGES}";
        /// <summary>
        /// {LICENSE} is only filled when PlaceholderReplacements has a LICENSE key; otherwise
        /// ElementText.Draw skips the text.
        /// </summary>
        string _fTopRight = "{LICENSE}";
        string _fBottomLeft = "";
        /// <summary>
        /// With both placeholders in one text, PrintPage records the same element as both the time
        /// and the date element. In Finish the time pass draws nothing because {CURRENTDATE} is
        /// still there, and the date pass starts from the time-filled text and draws it.
        /// </summary>
        string _fBottomMiddle = "{CURRENTTIME} {CURRENTDATE}";
        string _fBottomRight = "";
        /// <summary>
        /// Each SerializableFont default builds its Font on the first ToFont call and reuses it
        /// afterwards.
        /// </summary>
        SerializableFont _footerFont = new SerializableFont(new Font("Arial", 6, FontStyle.Regular));
        int _footerLineHeight = 4;

        int _footerImageHeight = 20;
        string _footerImageFile = "";
        
        string _footerLeftImage = "";
        string _footerRightImage = "";

        int _imageFileHeight = 20;
        string _imageFile = "";
        string _imageFileLeft = "";
        string _imageFileRight = "";
        string _hdrfirstColumn = "";
        string _hdrfirstColumn2 = "";
        string _hdrsecondColumn = "";
        string _hdrsecondColumn2 = "";
        string _hdrfirstline = "";
        string _hdrsecondline = "";
        /// <summary>
        /// The headline and title default to 12 and 14 point italic. The SerializableFont
        /// constructor records only the family name, size and style.
        /// </summary>
        SerializableFont _HFont = new SerializableFont(new Font("Comic Sans MS", 12, FontStyle.Italic));
        SerializableFont _TFont = new SerializableFont(new Font("Comic Sans MS", 14, FontStyle.Italic));
        int _colHeaderHeight = 4;
        int _colSpaces = 2;

        int _hdrColumnHeight = 20;
        float _hdrcolumnLineHeight = 3.0f;

        SerializableFont _TextFont=new SerializableFont(new Font("Arial", 8, FontStyle.Regular));
        int _lineHeight = 4;
        #endregion Fields
    }
}
