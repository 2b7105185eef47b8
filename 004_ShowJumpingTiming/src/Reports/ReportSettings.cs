/*
 * Holds the settings of a result report: a caption, official status flags, a background image and
 * the column settings. The constructor builds one ColumnSettings per column kind with its type
 * defaults and fills headlines, footers and logo heights from resources. VisibleBasicColumns then
 * picks from Columns the visible columns that describe the competitor rather than a rank or a
 * time.
 */
using evdaro.Communication;
using evdaro.Reports;
using evdaro.ReportsWpf;
using evdaro.Settings;
using evdaro.UserInterface;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;

namespace ShowJumping.Timing.Reports
{
    public class ReportSettings : ReportSettingsBase
    {
        string resultlistCaption;

        bool unofficial;

        bool corrected;

        ColumnSettings[] columns;

        string backgroundImageHeats;

        public string ResultlistCaption
        {
            get { return resultlistCaption; }
            set { resultlistCaption = value; }
        }

        /// <summary>
        /// Browsable(false) keeps Unofficial and Corrected out of a property grid; they default to
        /// true and false.
        /// </summary>
        [Browsable(false)]
        public bool Unofficial
        {
            get { return unofficial; }
            set { unofficial = value; }
        }

        [Browsable(false)]
        public bool Corrected
        {
            get { return corrected; }
            set { corrected = value; }
        }

        /// <summary>
        /// The order of this array is the order in which VisibleBasicColumns returns its columns.
        /// </summary>
        public ColumnSettings[] Columns
        {
            get { return columns; }
            set { columns = value; }
        }

        [Editor(typeof(ImageFileNameEditor), typeof(UITypeEditor))]
        public string BackgroundImageHeats
        {
            get { return backgroundImageHeats; }
            set { backgroundImageHeats = value; }
        }

        public ReportSettings()
            : base()
        {
            Unofficial = true;
            Corrected = false;
            BackgroundImageHeats = "";

            // One entry per Types member, each with the defaults from the typed ColumnSettings
            // constructor.
            Columns = new ColumnSettings[]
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
                new ColumnSettings(ColumnSettings.Types.Diff),
            };

            Headline1 = Properties.Resources.CompetitionNameLocationDate;
            Headline2 = Properties.Resources.EventNameCaption;
            BottomLeft1 = "";
            BottomLeft2 = Properties.Resources.ChiefJudgeCaption;
            BottomCenter1 = Properties.Resources.PageNum;
            BottomCenter2 = Properties.Resources.ReportCreatedCaption;
            BottomRight1 = "";
            BottomRight2 = Properties.Resources.SchedulingVersion;
            LogoTopHeight = Properties.Resources.ReportLogoHeight;
            LogoBottomHeight = Properties.Resources.ReportLogoHeight;
            // RowFontSize takes a float, hence the F suffix.
            RowFontSize = 9F;
            ResultlistCaption = Properties.Resources.ResultlistCaption;
        }

        /// <summary>
        /// Builds a new list on each read, in the order of Columns, with the visible columns of
        /// kinds Bib through Info3, leaving out Rank, IntermediateTime, IntermediateRank, Time and
        /// Diff. With the default columns Team, Sex and the three Info columns are hidden, so the
        /// result is Bib, Name, Nation, Club and YearOfBirth. If Columns is null, Where throws
        /// ArgumentNullException.
        /// </summary>
        [Browsable(false)]
        public List<ColumnSettings> VisibleBasicColumns
        {
            get
            {
                List<ColumnSettings> list = new List<ColumnSettings>();
                foreach (ColumnSettings column in Columns.Where(a => a.Visible))
                {
                    // Kinds not listed fall out of the switch, which has no default, and are
                    // skipped.
                    switch (column.Type)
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
                            list.Add(column);
                            break;
                    }
                }
                return list;
            }
        }
    }
}
