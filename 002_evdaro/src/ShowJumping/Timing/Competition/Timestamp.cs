/*
 * Records one timing impulse: its channel, its time, how it was taken and its channel type. It is
 * stored in the Timestamps table through the Table mapping attribute. Type starts as Unknown in
 * both constructors, because the value constructor chains to the parameterless one. The display
 * properties turn the type into localized text and the source into a short marker.
 */
namespace ShowJumping.Timing.Competition
{
    using System.ComponentModel.DataAnnotations.Schema;
    using global::evdaro.Communication.Timing;
    using global::evdaro.Competition;
    using ShowJumping.Exchange.Localization;

    [Table("Timestamps")]
    public class Timestamp
    {
        #region Constructors
        public Timestamp()
        {
            this.Type = TimestampTypes.Unknown;
        }

        public Timestamp(string channel, Time time, TimestampSources source,ChannelTypes channelType)
            : this()
        {
            this.Channel = channel;
            this.Time = time;
            this.Source = source;
            this.ChannelType = channelType;
        }
        #endregion

        #region Properties

        public int Id { get; set; }

        public string Channel { get; set; }

        public Time Time { get; set; }

        public TimestampTypes Type { get; set; }

        public TimestampSources Source { get; set; }

        public ChannelTypes ChannelType { get; set; }
        #endregion

        #region OverrideMethods

        public override string ToString()
        {
            return this.Type.ToString() + ", " + this.Channel + ", " + this.Time + ", " + this.Source.ToString();
        }
        #endregion

        public string TimestampTypeString
        {
            get
            {
                // The enum name of the type is the localization key.
                return Localization.GetText(this.Type.ToString());
            }
        }

        public string SourceAbbreviationString
        {
            get
            {
                // Times from the timing device get no marker and manual entries get M. Any other
                // source throws.
                switch (this.Source)
                {
                    case TimestampSources.TimingDevice:
                        return string.Empty;
                    case TimestampSources.Manual:
                        return "M";
                    default:
                        throw new System.NotImplementedException();
                }
            }
        }
    }
}
