/*
 * Defines report settings objects that are edited in a property grid. ListLabelSettings holds
 * logos, footer texts and caption labels, while ReportSettings holds headlines, footer texts and
 * an ordered array of ColumnSettings. Each constructor fills in defaults, and ReportSettings
 * builds one ColumnSettings per column type, so the typed ColumnSettings constructor decides each
 * column's width, visibility, caption, alignment and boldness. VisibleBasicColumns narrows that
 * array to the visible columns that describe the participant, leaving out the rank, time and
 * difference columns. BindingName maps each column type to a fixed field name that does not depend
 * on the editable caption, and Group is a separate holder for a left and a right string.
 */
using System;
using evdaro.Reports;
using ShowJumping.Timing.Competition;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;
using evdaro.UserInterface;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using evdaro.Extensions;

namespace ShowJumping.Timing.Reports
{
    /// <summary>
    /// ComplexType makes Entity Framework store these properties as columns of the entity that owns
    /// a ListLabelSettings value instead of in a table of its own, so the class has no key.
    /// </summary>
    [ComplexType]
    public class ListLabelSettings
         : ListLabelReportSettingsBase
    {
        /// <summary>
        /// These two titles get their defaults here instead of in the constructor, so they already
        /// hold text before any constructor code runs; no other field in the class is initialized
        /// at its declaration.
        /// </summary>
        private string refereeTitle = "Jury der Veranstaltung";
        private string assistantRefereeTitle = "Technischer Delegierte der Deutschen Reiterlichen Vereinigung";

        public const string weatherCaption = "Weather";
        /// <summary>
        /// Category name shared by every caption property below, so a property grid groups them
        /// under one heading.
        /// </summary>
        public const string captionsCaption = "Captions";

        private string leftLogo;
        /// <summary>
        /// The editor attribute makes a property grid open the image file name editor for this
        /// string; the value is a file name, and the constructor starts it as an empty string
        /// rather than null.
        /// </summary>
        [EditorAttribute(typeof(ImageFileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string LeftLogo
        {
            get { return this.leftLogo; }
            set { this.leftLogo = value; }
        }

        private string rightLogo;
        [EditorAttribute(typeof(ImageFileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string RightLogo
        {
            get { return this.rightLogo; }
            set { this.rightLogo = value; }
        }

        private bool showSponsorLogos;
        public bool ShowSponsorLogos
        {
            get { return this.showSponsorLogos; }
            set { this.showSponsorLogos = value; }
        }

        /// <summary>
        /// BottomLeftTop, BottomLeft, BottomCenterTop and BottomCenter are plain text slots with no
        /// checks; only the two center ones get default text in the constructor, and the left ones
        /// stay null.
        /// </summary>
        private string bottomLeftTop;
        public string BottomLeftTop
        {
            get { return this.bottomLeftTop; }
            set { this.bottomLeftTop = value; }
        }

        private string bottomLeft;
        public string BottomLeft
        {
            get { return this.bottomLeft; }
            set { this.bottomLeft = value; }
        }

        private string bottomCenterTop;
        public string BottomCenterTop
        {
            get { return this.bottomCenterTop; }
            set { this.bottomCenterTop = value; }
        }

        private string bottomCenter;
        public string BottomCenter
        {
            get { return this.bottomCenter; }
            set { this.bottomCenter = value; }
        }

        /// <summary>
        /// The default "##0", read as a .NET custom numeric format, always prints at least one
        /// digit and no grouping separator, so 0 prints as "0", 7 as "7" and 1234 as "1234".
        /// </summary>
        private string rankFormat;
        [CategoryAttribute(captionsCaption)]
        public string RankFormat
        {
            get { return this.rankFormat; }
            set { this.rankFormat = value; }
        }

        private string rankCaption;
        [CategoryAttribute(captionsCaption)]
        public string RankCaption
        {
            get { return this.rankCaption; }
            set { this.rankCaption = value; }
        }

        private string positionCaption;
        [CategoryAttribute(captionsCaption)]
        public string PositionCaption
        {
            get { return this.positionCaption; }
            set { this.positionCaption = value; }
        }

        private string startPositionCaption;
        [CategoryAttribute(captionsCaption)]
        public string StartPositionCaption
        {
            get { return this.startPositionCaption; }
            set { this.startPositionCaption = value; }
        }

        private string nationCaption;
        [CategoryAttribute(captionsCaption)]
        public string NationCaption
        {
            get { return this.nationCaption; }
            set { this.nationCaption = value; }
        }

        private string nameCaption;
        [CategoryAttribute(captionsCaption)]
        public string NameCaption
        {
            get { return this.nameCaption; }
            set { this.nameCaption = value; }
        }

        private string yearCaption;
        [CategoryAttribute(captionsCaption)]
        public string YearCaption
        {
            get { return this.yearCaption; }
            set { this.yearCaption = value; }
        }

        private string totalCaption;
        [CategoryAttribute(captionsCaption)]
        public string TotalCaption
        {
            get { return this.totalCaption; }
            set { this.totalCaption = value; }
        }

        private string genderCaption;
        [CategoryAttribute(captionsCaption)]
        public string GenderCaption
        {
            get { return this.genderCaption; }
            set { this.genderCaption = value; }
        }

        private string clubCaption;
        [CategoryAttribute(captionsCaption)]
        public string ClubCaption
        {
            get { return this.clubCaption; }
            set { this.clubCaption = value; }
        }

        /// <summary>
        /// RefereeTitle and AssistantRefereeTitle have no backing field declared next to them; they
        /// use the fields initialized at the top of the class.
        /// </summary>
        [CategoryAttribute(captionsCaption)]
        public string RefereeTitle
        {
            get { return this.refereeTitle; }
            set { this.refereeTitle = value; }
        }

        [CategoryAttribute(captionsCaption)]
        public string AssistantRefereeTitle
        {
            get { return this.assistantRefereeTitle; }
            set { this.assistantRefereeTitle = value; }
        }

        /// <summary>
        /// Together with the two field initializers, gives every property declared in this class a
        /// default except BottomLeft and BottomLeftTop, which stay null. Margins and the top and
        /// bottom logo values are inherited from ListLabelReportSettingsBase and are written
        /// through it. Logo paths start as empty strings, and the logo heights start at 20 for the
        /// top logo and 15 for the bottom one.
        /// </summary>
        public ListLabelSettings()
        {
            this.ShowSponsorLogos = true;
            base.MarginTop = 10;
            base.MarginLeft = 10;
            base.MarginBottom = 10;
            base.MarginRight = 10;
            this.LeftLogo = "";
            this.RightLogo = "";
            TopLogo = "";
            TopLogoHeight = 20;
            BottomLogo = "";
            BottomLogoHeight = 15;
            this.BottomCenter = "Timing Software by Brarinor Sportdaten in Germany";
            this.BottomCenterTop = "Added to ELScore ";
            // These caption defaults are independent of the ColumnSettings captions in this file;
            // for example, the year column is captioned "Year" there but "Jahrg." here.
            this.RankFormat = "##0";
            this.RankCaption = "Pl.";
            this.PositionCaption = "Pos.";
            this.StartPositionCaption = "Start";
            this.NameCaption = "Name";
            this.YearCaption = "Jahrg.";
            this.NationCaption = "Nation";
            this.TotalCaption = "Saldo";
            this.GenderCaption = "S";
            this.ClubCaption = "Ver.";
        }
    }
   
    /// <summary>
    /// Settings for a result list report built on the WPF report base. Its Columns array holds the
    /// column definitions, and VisibleBasicColumns derives a filtered view from that array on each
    /// read.
    /// </summary>
    public class ReportSettings
            : evdaro.ReportsWpf.ReportSettingsBase
    {
        /// <summary>
        /// Browsable(false) keeps this computed list out of the property grid. Each read builds a
        /// new list, so adding to it changes nothing in Columns. Columns must not be null here,
        /// because the query throws ArgumentNullException on a null source.
        /// </summary>
        [Browsable(false)]
        public List<ColumnSettings> VisibleBasicColumns
        {
            get
            {
                List<ColumnSettings> list = new List<ColumnSettings>();
                // Keeps the order of Columns and takes only visible entries. With the constructor
                // defaults, the visible columns are Rank, Bib, Name, Nation, Club, YearOfBirth,
                // IntermediateTime, IntermediateRank, Time and Diff, and the result is Bib, Name,
                // Nation, Club and YearOfBirth, which is five entries.
                foreach (ColumnSettings current in (from x in Columns
                                                    where x.Visible
                                                    select x))
                {
                    // The switch has no default branch, so Rank, IntermediateTime,
                    // IntermediateRank, Time and Diff pass through without being added. A column
                    // type added to Types is left out here until it is listed.
                    switch (current.Type)
                    {
                        case ColumnSettings.Types.Bib:
                        case ColumnSettings.Types.Name:
                        case ColumnSettings.Types.Nation:
                        case ColumnSettings.Types.Club:
                        case ColumnSettings.Types.Team:
                        case ColumnSettings.Types.Sex:
                        case ColumnSettings.Types.YearOfBirth:
                        case ColumnSettings.Types.Info1:
                        case ColumnSettings.Types.Info2:
                        case ColumnSettings.Types.Info3:
                            {
                                list.Add(current);
                                break;
                            }
                    }
                }
                return list;
            }
        }

        private string resultlistCaption;
        public string ResultlistCaption
        {
            get { return this.resultlistCaption; }
            set { this.resultlistCaption = value; }
        }

        private bool unofficial;
        /// <summary>
        /// Unofficial and Corrected are hidden from the property grid, so only code sets them; a
        /// new ReportSettings starts as unofficial and not corrected.
        /// </summary>
        [Browsable(false)]
        public bool Unofficial
        {
            get { return this.unofficial; }
            set { this.unofficial = value; }
        }

        private bool corrected;
        [Browsable(false)]
        public bool Corrected
        {
            get { return this.corrected; }
            set { this.corrected = value; }
        }

        private ColumnSettings[] columns;
        /// <summary>
        /// The setter stores the given array reference as is. The constructor fills it with one
        /// entry per Types value, in the order in which the enum declares them.
        /// </summary>
        public ColumnSettings[] Columns
        {
            get { return this.columns; }
            set { this.columns = value; }
        }

        private string backgroundImageHeats;
        /// <summary>
        /// Uses the same image file name editor as the logos in ListLabelSettings and starts as an
        /// empty string.
        /// </summary>
        [EditorAttribute(typeof(ImageFileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string BackgroundImageHeats
        {
            get { return this.backgroundImageHeats; }
            set { this.backgroundImageHeats = value; }
        }

        /// <summary>
        /// Headlines, footer texts, logo heights and row font size are inherited from
        /// ReportSettingsBase. Both logo heights are strings and start empty, and the row font size
        /// starts at 9.
        /// </summary>
        public ReportSettings()
        {
            this.Unofficial = true;
            this.Corrected = false;
            this.BackgroundImageHeats = "";
            // Each entry is built with the typed constructor, so its width, visibility, caption,
            // alignment and boldness come from that constructor's switch; Team, Sex and Info1 to
            // Info3 start hidden.
            this.Columns = new ColumnSettings[]
            {
                new ColumnSettings(ColumnSettings.Types.Rank),
                new ColumnSettings(ColumnSettings.Types.Bib),
                new ColumnSettings(ColumnSettings.Types.Name),
                new ColumnSettings(ColumnSettings.Types.Nation),
                new ColumnSettings(ColumnSettings.Types.Club),
                new ColumnSettings(ColumnSettings.Types.Team),
                new ColumnSettings(ColumnSettings.Types.Sex),
                new ColumnSettings(ColumnSettings.Types.YearOfBirth),
                new ColumnSettings(ColumnSettings.Types.Info1),
                new ColumnSettings(ColumnSettings.Types.Info2),
                new ColumnSettings(ColumnSettings.Types.Info3),
                new ColumnSettings(ColumnSettings.Types.IntermediateTime),
                new ColumnSettings(ColumnSettings.Types.IntermediateRank),
                new ColumnSettings(ColumnSettings.Types.Time),
                new ColumnSettings(ColumnSettings.Types.Diff)
            };
            this.Headline1 = "Final Result List";
            this.Headline2 = "Final Result List";
            this.BottomLeft1 = "";
            this.BottomLeft2 = "Technical Delegate";
            this.BottomCenter1 = "Software by BRARINOR GmbH - ELScore";
            this.BottomCenter2 = "showjumping.brarinor-sportdaten.de";
            this.BottomRight1 = "";
            this.BottomRight2 = "Jury";
            this.LogoTopHeight = "";
            this.LogoBottomHeight = "";
            this.RowFontSize = 9;
            this.ResultlistCaption = "Ergebnisliste";
        }
    }

    /// <summary>
    /// Describes one report column: Type selects the data field, and the base class holds the
    /// width, visibility, caption, alignment and boldness.
    /// </summary>
    [TypeConverter(typeof(evdaro.Settings.ExpandableConverter<ColumnSettings>))]
    public class ColumnSettings
            : evdaro.ReportsWpf.ColumnSettingsBase
    {
        /// <summary>
        /// The values are implicit, 0 to 14 in the order listed, and both switches below handle
        /// each of them; an integer outside that range cast to Types reaches their default branch
        /// and throws NotSupportedException.
        /// </summary>
        public enum Types
        {
            Rank,
            Bib,
            Name,
            Nation,
            Club,
            Team,
            Sex,
            YearOfBirth,
            Info1,
            Info2,
            Info3,
            IntermediateTime,
            IntermediateRank,
            Time,
            Diff
        }

        private ColumnSettings.Types type;
        public ColumnSettings.Types Type
        {
            get { return this.type; }
            set { this.type = value; }
        }

        /// <summary>
        /// Sets only Type, to Bib; width, visibility, caption, alignment and boldness keep whatever
        /// the base class gives them, unlike in the typed constructor below.
        /// </summary>
        public ColumnSettings()
        {
            this.Type = ColumnSettings.Types.Bib;
        }

        /// <summary>
        /// Fills per-type defaults. Widths are strings, from "1" for narrow columns such as Rank
        /// and YearOfBirth up to "4" for Name, Club and Team. Bold is set only for Rank, Name, Time
        /// and IntermediateRank, and the other columns keep the base default.
        /// </summary>
        public ColumnSettings(ColumnSettings.Types type)
        {
            this.Type = type;
            switch (type)
            {
                case ColumnSettings.Types.Rank:
                    {
                        this.Width = "1";
                        this.Visible = true;
                        this.Caption = "Rank";
                        this.Alignment = evdaro.ReportsWpf.TextAlignments.Right;
                        this.Bold = true;
                        break;
                    }
                case ColumnSettings.Types.Bib:
                    {
                        this.Width = "2";
                        this.Visible = true;
                        this.Caption = "Bib";
                        this.Alignment = evdaro.ReportsWpf.TextAlignments.Right;
                        break;
                    }
                case ColumnSettings.Types.Name:
                    {
                        this.Width = "4";
                        this.Visible = true;
                        this.Caption = "Name";
                        this.Alignment = evdaro.ReportsWpf.TextAlignments.Left;
                        this.Bold = true;
                        break;
                    }
                case ColumnSettings.Types.Nation:
                    {
                        this.Width = "2";
                        this.Visible = true;
                        // The caption can differ from the type: this column is the Nation type and
                        // binds by "Nation", but its default header is "Dept.".
                        this.Caption = "Dept.";
                        this.Alignment = evdaro.ReportsWpf.TextAlignments.Left;
                        break;
                    }
                case ColumnSettings.Types.Club:
                    {
                        this.Width = "4";
                        this.Visible = true;
                        this.Caption = "Club";
                        this.Alignment = evdaro.ReportsWpf.TextAlignments.Left;
                        break;
                    }
                case ColumnSettings.Types.Team:
                    {
                        this.Width = "4";
                        this.Visible = false;
                        this.Caption = "Team";
                        this.Alignment = evdaro.ReportsWpf.TextAlignments.Left;
                        break;
                    }
                case ColumnSettings.Types.Sex:
                    {
                        this.Width = "1";
                        this.Visible = false;
                        this.Caption = "S";
                        this.Alignment = evdaro.ReportsWpf.TextAlignments.Center;
                        break;
                    }
                case ColumnSettings.Types.YearOfBirth:
                    {
                        this.Width = "1";
                        this.Visible = true;
                        this.Caption = "Year";
                        this.Alignment = evdaro.ReportsWpf.TextAlignments.Center;
                        break;
                    }
                case ColumnSettings.Types.Info1:
                    {
                        this.Width = "1";
                        this.Visible = false;
                        this.Caption = "Info1";
                        this.Alignment = evdaro.ReportsWpf.TextAlignments.Left;
                        break;
                    }
                case ColumnSettings.Types.Info2:
                    {
                        this.Width = "1";
                        this.Visible = false;
                        this.Caption = "Info2";
                        this.Alignment = evdaro.ReportsWpf.TextAlignments.Left;
                        break;
                    }
                case ColumnSettings.Types.Info3:
                    {
                        this.Width = "1";
                        this.Visible = false;
                        this.Caption = "Info3";
                        this.Alignment = evdaro.ReportsWpf.TextAlignments.Left;
                        break;
                    }
                case ColumnSettings.Types.Time:
                    {
                        this.Width = "2";
                        this.Visible = true;
                        this.Caption = "Time";
                        this.Alignment = evdaro.ReportsWpf.TextAlignments.Right;
                        this.Bold = true;
                        break;
                    }
                case ColumnSettings.Types.IntermediateTime:
                    {
                        this.Width = "2";
                        this.Visible = true;
                        this.Caption = "Interm. Time";
                        this.Alignment = evdaro.ReportsWpf.TextAlignments.Right;
                        break;
                    }
                case ColumnSettings.Types.IntermediateRank:
                    {
                        this.Width = "1";
                        this.Visible = true;
                        // Uses the same caption as the Rank column; ToString still tells the two
                        // apart by its Type prefix, giving "IntermediateRank - Rank".
                        this.Caption = "Rank";
                        this.Alignment = evdaro.ReportsWpf.TextAlignments.Right;
                        this.Bold = true;
                        break;
                    }
                case ColumnSettings.Types.Diff:
                    {
                        this.Width = "2";
                        this.Visible = true;
                        this.Caption = "Diff";
                        this.Alignment = evdaro.ReportsWpf.TextAlignments.Right;
                        break;
                    }
                default:
                    {
                        throw new NotSupportedException();
                    }
            }
        }

        /// <summary>
        /// Derived only from Type, never from Caption, so renaming a column header leaves this name
        /// unchanged. Most types return their own enum name, but Rank returns "Pl", Sex returns "S"
        /// and YearOfBirth returns "Year".
        /// </summary>
        public string BindingName
        {
            get
            {
                switch (this.Type)
                {
                    case ColumnSettings.Types.Rank:
                        {
                            return "Pl";
                        }
                    case ColumnSettings.Types.Bib:
                        {
                            return "Bib";
                        }
                    case ColumnSettings.Types.Name:
                        {
                            return "Name";
                        }
                    case ColumnSettings.Types.Nation:
                        {
                            return "Nation";
                        }
                    case ColumnSettings.Types.Club:
                        {
                            return "Club";
                        }
                    case ColumnSettings.Types.Team:
                        {
                            return "Team";
                        }
                    case ColumnSettings.Types.Sex:
                        {
                            return "S";
                        }
                    case ColumnSettings.Types.YearOfBirth:
                        {
                            return "Year";
                        }
                    case ColumnSettings.Types.Info1:
                        {
                            return "Info1";
                        }
                    case ColumnSettings.Types.Info2:
                        {
                            return "Info2";
                        }
                    case ColumnSettings.Types.Info3:
                        {
                            return "Info3";
                        }
                    case ColumnSettings.Types.IntermediateTime:
                        {
                            return "IntermediateTime";
                        }
                    case ColumnSettings.Types.IntermediateRank:
                        {
                            return "IntermediateRank";
                        }
                    case ColumnSettings.Types.Time:
                        {
                            return "Time";
                        }
                    case ColumnSettings.Types.Diff:
                        {
                            return "Diff";
                        }
                    default:
                        {
                            throw new NotSupportedException();
                        }
                }
            }
        }

        /// <summary>
        /// Joins the type name and the caption, so a default Nation column reads "Nation - Dept.";
        /// a null caption leaves only "Nation - ".
        /// </summary>
        public override string ToString()
        {
            return this.Type.ToString() + " - " + this.Caption;
        }
    }

    /// <summary>
    /// A plain pair of strings, Left and Right, both set by the constructor; it does no checks, so
    /// either may be null.
    /// </summary>
    public class Group
    {
        private string left;
        public string Left
        {
            get { return this.left; }
            set { this.left = value; }
        }

        private string right;
        public string Right
        {
            get { return this.right; }
            set { this.right = value; }
        }

        public Group(string left, string right)
        {
            this.Left = left;
            this.Right = right;
        }
    }
}
