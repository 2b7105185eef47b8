/*
 * Holds one recorded timing event: its channel, time, source and channel type, stored in the
 * "Timestamps" table. It also exposes a localized type label and a short source marker for
 * display.
 */
using evdaro.Competition;
using System;
using System.ComponentModel.DataAnnotations.Schema;
using ShowJumping.Exchange.Localization;
using evdaro.Communication.Timing;

namespace ShowJumping.Timing.Competition
{

    [Table("Timestamps")]
  public class Timestamp
  {
    public int Id { get; set; }
    public string Channel { get; set; }
    public Time Time { get; set; }
    public TimestampTypes Type { get; set; }
    public TimestampSources Source { get; set; }
    public ChannelTypes ChannelType { get; set; }

    public Timestamp()
    {
      Type = TimestampTypes.Unknown;
    }

    /// <summary>
    /// Chains to the parameterless constructor, so Type starts as Unknown until set separately.
    /// </summary>
    public Timestamp(string channel, Time time, TimestampSources source, ChannelTypes channelType) : this()
    {
      Channel = channel;
      Time = time;
      Source = source;
      ChannelType = channelType;
    }

    public override string ToString()
    {
      return Type + ", " + Channel + ", " + Time + ", " + Source;
    }

    public string TimestampTypeString
    {
      get
      {
        return Localization.GetText(Type.ToString());
      }
    }

    public string SourceAbbreviationString
    {
      get
      {
        switch (Source)
        {
          case TimestampSources.TimingDevice:
            // Device timestamps show no marker and manual ones show "M"; any other source throws.
            return "";
          case TimestampSources.Manual:
            return "M";
          default:
            throw new NotImplementedException();
        }
      }
    }
  }
}
