/*
 * Holds the layout settings of a label report: logos, footer texts, margins and the captions
 * printed on the list. The constructor fills most of them with defaults, taking captions and
 * footer texts from the project resources, while the two referee titles get theirs from field
 * initializers. Margins, logo heights and the top and bottom logos are inherited from
 * ListLabelReportSettingsBase and set here as well. The caption properties are grouped together in
 * a property grid through their Category attribute.
 */
using evdaro.Communication;
using evdaro.Reports;
using evdaro.UserInterface;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using System.Drawing.Design;

namespace ShowJumping.Timing.Reports
{
    /// <summary>
    /// ComplexType tells Entity Framework to map this class without a key of its own, storing its
    /// properties as columns of the entity that contains it.
    /// </summary>
    [ComplexType]
    public class ListLabelSettings : ListLabelReportSettingsBase
    {
        /// <summary>
        /// Category names kept as constants, because attribute arguments must be compile-time
        /// constants.
        /// </summary>
        public const string weatherCaption = "Weather";
        public const string captionsCaption = "Captions";

        private string leftLogo;
        private string rightLogo;
        private bool showSponsorLogos;
        private string bottomLeftTop;
        private string bottomLeft;
        private string bottomCenterTop;
        private string bottomCenter;
        private string rankFormat;
        private string rankCaption;
        private string positionCaption;
        private string startPositionCaption;
        private string nationCaption;
        private string nameCaption;
        private string yearCaption;
        private string totalCaption;
        private string genderCaption;
        private string clubCaption;
        /// <summary>
        /// These two are set by field initializers, which run before the constructor body, so the
        /// constructor does not assign them again.
        /// </summary>
        private string refereeTitle = Properties.Resources.RefereeCaption;
        private string assistantRefereeTitle = Properties.Resources.AssistantRefereeCaption;

        /// <summary>
        /// The Editor attribute lets a property grid open ImageFileNameEditor to pick the file
        /// instead of typing its name.
        /// </summary>
        [Editor(typeof(ImageFileNameEditor), typeof(UITypeEditor))]
        public string LeftLogo
        {
            get { return leftLogo; }
            set { leftLogo = value; }
        }

        [Editor(typeof(ImageFileNameEditor), typeof(UITypeEditor))]
        public string RightLogo
        {
            get { return rightLogo; }
            set { rightLogo = value; }
        }

        public bool ShowSponsorLogos
        {
            get { return showSponsorLogos; }
            set { showSponsorLogos = value; }
        }

        /// <summary>
        /// BottomLeftTop and BottomLeft are not assigned in the constructor, so they start as null,
        /// unlike the other footer texts.
        /// </summary>
        public string BottomLeftTop
        {
            get { return bottomLeftTop; }
            set { bottomLeftTop = value; }
        }

        public string BottomLeft
        {
            get { return bottomLeft; }
            set { bottomLeft = value; }
        }

        public string BottomCenterTop
        {
            get { return bottomCenterTop; }
            set { bottomCenterTop = value; }
        }

        public string BottomCenter
        {
            get { return bottomCenter; }
            set { bottomCenter = value; }
        }

        /// <summary>
        /// Category puts this and the other caption properties under the Captions group of a
        /// property grid.
        /// </summary>
        [System.ComponentModel.Category(captionsCaption)]
        public string RankFormat
        {
            get { return rankFormat; }
            set { rankFormat = value; }
        }

        [System.ComponentModel.Category(captionsCaption)]
        public string RankCaption
        {
            get { return rankCaption; }
            set { rankCaption = value; }
        }

        [System.ComponentModel.Category(captionsCaption)]
        public string PositionCaption
        {
            get { return positionCaption; }
            set { positionCaption = value; }
        }

        [System.ComponentModel.Category(captionsCaption)]
        public string StartPositionCaption
        {
            get { return startPositionCaption; }
            set { startPositionCaption = value; }
        }

        [System.ComponentModel.Category(captionsCaption)]
        public string NationCaption
        {
            get { return nationCaption; }
            set { nationCaption = value; }
        }

        [System.ComponentModel.Category(captionsCaption)]
        public string NameCaption
        {
            get { return nameCaption; }
            set { nameCaption = value; }
        }

        [System.ComponentModel.Category(captionsCaption)]
        public string YearCaption
        {
            get { return yearCaption; }
            set { yearCaption = value; }
        }

        [System.ComponentModel.Category(captionsCaption)]
        public string TotalCaption
        {
            get { return totalCaption; }
            set { totalCaption = value; }
        }

        [System.ComponentModel.Category(captionsCaption)]
        public string GenderCaption
        {
            get { return genderCaption; }
            set { genderCaption = value; }
        }

        [System.ComponentModel.Category(captionsCaption)]
        public string ClubCaption
        {
            get { return clubCaption; }
            set { clubCaption = value; }
        }

        [System.ComponentModel.Category(captionsCaption)]
        public string RefereeTitle
        {
            get { return refereeTitle; }
            set { refereeTitle = value; }
        }

        [System.ComponentModel.Category(captionsCaption)]
        public string AssistantRefereeTitle
        {
            get { return assistantRefereeTitle; }
            set { assistantRefereeTitle = value; }
        }

        /// <summary>
        /// Logo file names start as empty strings rather than null; all four margins start at 10,
        /// the top logo height at 20 and the bottom logo height at 15, and sponsor logos are shown.
        /// </summary>
        public ListLabelSettings()
        {
            ShowSponsorLogos = true;
            MarginTop = 10;
            MarginLeft = 10;
            MarginBottom = 10;
            MarginRight = 10;
            LeftLogo = "";
            RightLogo = "";
            TopLogo = "";
            TopLogoHeight = 20;
            BottomLogo = "";
            BottomLogoHeight = 15;
            // The centre footer line defaults to a printing-date resource and the line above it to
            // a referees caption.
            BottomCenter = Properties.Resources.PrintingDate;
            BottomCenterTop = Properties.Resources.RefereesCaption;
            RankFormat = Properties.Resources.RankFormat;
            RankCaption = Properties.Resources.RankCaption;
            PositionCaption = Properties.Resources.PositionCaption;
            StartPositionCaption = Properties.Resources.StartPositionCaption;
            NameCaption = Properties.Resources.NameCaption;
            YearCaption = Properties.Resources.YearCaption;
            NationCaption = Properties.Resources.NationCaption;
            TotalCaption = Properties.Resources.TotalCaption;
            GenderCaption = Properties.Resources.GenderCaption;
            ClubCaption = Properties.Resources.ClubCaption;
        }
    }
}
