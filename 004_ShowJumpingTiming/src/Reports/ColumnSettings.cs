/*
 * Describes one report column: its Type picks, in the constructor, a default width, visibility,
 * caption, alignment and boldness from the project resources, and BindingName maps the same Type
 * to a resource property name. Width, Visible, Caption, Alignment and Bold are not declared here,
 * so they come from ColumnSettingsBase. Both switches cover every Types member, so a new member
 * must be added to each of them or the constructor and BindingName throw NotSupportedException.
 * ReportSettings builds one instance per member as its default column list.
 */
using evdaro.Reports;
using evdaro.ReportsWpf;
using evdaro.Settings;
using System.ComponentModel;

namespace ShowJumping.Timing.Reports
{
    /// <summary>
    /// The TypeConverter attribute makes component-model tools, such as a property grid, use
    /// ExpandableConverter when they show or edit a column.
    /// </summary>
    [TypeConverter(typeof(ExpandableConverter<ColumnSettings>))]
    public class ColumnSettings : ColumnSettingsBase
    {
        /// <summary>
        /// Each member selects one column kind; both switches below and the default list in
        /// ReportSettings name all fifteen.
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

        private Types type;

        public Types Type
        {
            get { return type; }
            set { type = value; }
        }

        /// <summary>
        /// Only the Type is set here; width, caption, visibility and the other inherited values
        /// keep the base class defaults, unlike with the typed constructor.
        /// </summary>
        public ColumnSettings()
        {
            Type = Types.Bib;
        }

        /// <summary>
        /// Applies the defaults for the given kind. Team, Sex, Info1, Info2 and Info3 start hidden
        /// and every other kind visible; only Rank, Name, Time and IntermediateRank set Bold, the
        /// rest leave it at the base default.
        /// </summary>
        public ColumnSettings(Types type)
        {
            Type = type;

            // A value outside the enum, such as a cast integer, reaches default and throws
            // NotSupportedException.
            switch (type)
            {
                case Types.Rank:
                    Width = Properties.Resources.RankColumnWidth;
                    Visible = true;
                    Caption = Properties.Resources.RankCaption;
                    Alignment = TextAlignments.Right;
                    Bold = true;
                    break;

                case Types.Bib:
                    Width = Properties.Resources.BibColumnWidth;
                    Visible = true;
                    Caption = Properties.Resources.BibCaption;
                    Alignment = TextAlignments.Right;
                    break;

                case Types.Name:
                    Width = Properties.Resources.NameColumnWidth;
                    Visible = true;
                    Caption = Properties.Resources.NameCaption;
                    Alignment = TextAlignments.Left;
                    Bold= true;
                    break;

                case Types.Nation:
                    Width = Properties.Resources.CountryColumnWidth;
                    Visible = true;
                    Caption = Properties.Resources.NationCaption;
                    Alignment = TextAlignments.Left;
                    break;

                case Types.Club:
                    // Club and Team reuse the name column width rather than a width of their own.
                    Width = Properties.Resources.NameColumnWidth;
                    Visible = true;
                    Caption = Properties.Resources.ClubCaption;
                    Alignment = TextAlignments.Left;
                    break;

                case Types.Team:
                    Width = Properties.Resources.NameColumnWidth;
                    Visible = false;
                    Caption = Properties.Resources.TeamCaption;
                    Alignment = TextAlignments.Left;
                    break;

                case Types.Sex:
                    Width = Properties.Resources.SexColumnWidth;
                    Visible = false;
                    Caption = Properties.Resources.GenderCaption;
                    Alignment = TextAlignments.Center;
                    break;

                case Types.YearOfBirth:
                    Width = Properties.Resources.YearOfBirthColumnWidth;
                    Visible = true;
                    Caption = Properties.Resources.YearCaption;
                    Alignment = TextAlignments.Center;
                    break;

                case Types.Info1:
                    Width = Properties.Resources.InfoColumnWidth;
                    Visible = false;
                    Caption = Properties.Resources.Info1Caption;
                    Alignment = TextAlignments.Left;
                    break;

                case Types.Info2:
                    Width = Properties.Resources.InfoColumnWidth;
                    Visible = false;
                    Caption = Properties.Resources.Info2Caption;
                    Alignment = TextAlignments.Left;
                    break;

                case Types.Info3:
                    Width = Properties.Resources.InfoColumnWidth;
                    Visible = false;
                    Caption = Properties.Resources.InfoColumnCaption;
                    Alignment = TextAlignments.Left;
                    break;

                case Types.Time:
                    Width = Properties.Resources.TimeColumnWidth;
                    Visible = true;
                    Caption = Properties.Resources.TimeCaption;
                    Alignment = TextAlignments.Right;
                    Bold = true;
                    break;

                case Types.IntermediateTime:
                    Width = Properties.Resources.TimeColumnWidth;
                    Visible = true;
                    Caption = Properties.Resources.IntermediateTimeColumnCaption;
                    Alignment = TextAlignments.Right;
                    break;

                // IntermediateRank takes the same width and caption as Rank, so both columns show
                // the same header until one caption is changed.
                case Types.IntermediateRank:
                    Width = Properties.Resources.RankColumnWidth;
                    Visible = true;
                    Caption = Properties.Resources.RankCaption;
                    Alignment = TextAlignments.Right;
                    Bold = true;
                    break;

                case Types.Diff:
                    Width = Properties.Resources.TimeColumnWidth;
                    Visible = true;
                    Caption = Properties.Resources.DiffCaption;
                    Alignment = TextAlignments.Right;
                    break;
                default:
                    throw new System.NotSupportedException();
            }
        }

        /// <summary>
        /// Looks up a resource string for the current Type on every read; nothing is cached, so
        /// changing Type changes the result at once. An undefined Type throws
        /// NotSupportedException.
        /// </summary>
        public string BindingName
        {
            get
            {
                switch (Type)
                {
                    case Types.Rank:
                        return Properties.Resources.RankProperty;

                    case Types.Bib:
                        return Properties.Resources.BibProperty;
                    case Types.Name:
                        return Properties.Resources.NameProperty;

                    case Types.Nation:
                        return Properties.Resources.NationProperty;

                    case Types.Club:
                        return Properties.Resources.ClubProperty;

                    case Types.Team:
                        return Properties.Resources.TeamProperty;

                    case Types.Sex:
                        return Properties.Resources.GenderProperty;

                    case Types.YearOfBirth:
                        return Properties.Resources.YearProperty;

                    case Types.Info1:
                        return Properties.Resources.Info1Property;

                    case Types.Info2:
                        return Properties.Resources.Info2Property;

                    case Types.Info3:
                        return Properties.Resources.Info3Property;

                    case Types.IntermediateTime:
                        return Properties.Resources.IntermediateTimeProperty;

                    case Types.IntermediateRank:
                        return Properties.Resources.IntermediateRankProperty;

                    case Types.Time:
                        return Properties.Resources.TimeProperty;

                    case Types.Diff:
                        return Properties.Resources.DiffProperty;
                    default:
                        throw new System.NotSupportedException();
                }
            }
        }

        /// <summary>
        /// Joins the enum name and the caption, so a Time column whose caption is "T" gives "Time:
        /// T".
        /// </summary>
        public override string ToString()
        {
            return Type.ToString() + ": " + Caption;
        }
    }
}
