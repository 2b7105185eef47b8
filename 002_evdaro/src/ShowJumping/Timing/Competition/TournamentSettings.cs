/*
 * Tournament-wide settings stored as an Entity Framework complex type, so their values live in the
 * owning entity's columns. The LocalizedDisplayName attributes supply translated captions, and
 * ExpandableConverter lets nested settings objects be expanded in a property editor. Defaults come
 * partly from property initializers and partly from the constructor body, which runs after the
 * initializers. Rider.NameForOutput reads NameFormats from here.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;
using evdaro.Competition;
using evdaro.Settings;
using ShowJumping.Exchange.Localization;
using ShowJumping.Timing.Reports;


namespace ShowJumping.Timing.Competition
{
    [ComplexType]
    public class TournamentSettings : DatabaseSettings
    {
        /// <summary>
        /// The converter makes the report settings expandable, but Browsable(false) keeps them out
        /// of the property browser.
        /// </summary>
        [TypeConverter(typeof(ExpandableConverter<ReportSettings>))]
        [Browsable(false)]
        public ReportSettings Reports { get; set; }

        [LocalizedDisplayName("DefaultArenaId")]
        public string DefaultArenaId { get; set; }

        [LocalizedDisplayName("TvsImportLine")]
        public string TvsImportLine { get; set; }

        [LocalizedDisplayName("TournamentNr")]
        public int TournamentNr { get; set; }

        [LocalizedDisplayName("Name")]
        public string Name { get; set; }

        [LocalizedDisplayName("Begin")]
        public DateTime Begin { get; set; }

        [LocalizedDisplayName("End")]
        public DateTime End { get; set; }

        [LocalizedDisplayName("Category")]
        public string Category { get; set; }

        [LocalizedDisplayName("AutomaticallyGoToSecondPhase")]
        public bool AutomaticallyGoToSecondPhase { get; set; }

        [LocalizedDisplayName("AutomaticallyGoToAmericanJumpOff")]
        public bool AutomaticallyGoToAmericanJumpOff { get; set; }

        [LocalizedDisplayName("StartCountdownOnStage")]
        public bool StartCountdownOnStage { get; set; }


        [LocalizedDisplayName("ShowRunningTenths")]
        public bool ShowRunningTenths { get; set; }

        [LocalizedDisplayName("DisplayShowMinutesAndSeconds")]
        public bool DisplayShowMinutesAndSeconds { get; set; }

        [TypeConverter(typeof(ExpandableConverter<ListLabelSettings>))] 
        public ListLabelSettings ListLabel { get; set; } = new ListLabelSettings();

        /// <summary>
        /// The default order, last name then first name, matches Rider.Name, so output looks the
        /// same unless this is changed.
        /// </summary>
        [LocalizedDisplayName("NameFormats")]
        public NameFormats NameFormats { get; set; } = NameFormats.LastnameSpaceFirstname;

        /// <summary>
        /// These four are nullable and carry no display names. Their defaults are: disabled,
        /// precision p1_1, rounding up, and 20 percent.
        /// </summary>
        public bool? AutomaticTimeAllowedBasedOnBestTime { get; set; }= false;
        public Precision? AutomaticTimeAllowedPrecision { get; set; } = Precision.p1_1;
        public RoundingMode? AutomaticTimeAllowedRounding { get; set; } = RoundingMode.RoundUp;
        public int? AutomaticTimeAllowedPercentage { get; set; } = 20;
        public TournamentSettings()
        {
            // A fresh ReportSettings is created here so that Reports is never null on a new
            // instance.
            Reports = new ReportSettings();

            DefaultArenaId = null;
            // Begin and End both default to the same fixed early date rather than to
            // DateTime.MinValue.
            Begin = new DateTime(1900, 1, 1);
            End = new DateTime(1900, 1, 1);
            // Going to the second phase automatically is on by default; the American jump-off
            // switch and the stage countdown are off.
            AutomaticallyGoToSecondPhase = true;
            AutomaticallyGoToAmericanJumpOff = false;
            StartCountdownOnStage = false;
        }
    }
}
