using System;
using System.ComponentModel;
using System.Globalization;
using evdaro.Communication;

namespace evdaro.Display
{
    /// <summary>
    /// The D-Line scoreboard's port: serial, 2400 baud, each line between STX and CR. The
    /// scoreboard's own driver fills the lines; this class gives the blank line and the
    /// brightness command.
    /// </summary>
    [Serializable]
    public class GazDLineSettings : CommunicationSettings
    {
        public GazDLineSettings()
        {
            Type = CommunicationTypes.SerialPort;
            SerialSettings.Baudrate = 2400;
            LineBegin = "<STX>";
            LineEnd = "<CR>";
        }
    }

    public class GazDLine : evdaro.Communication.Communication
    {
        /// <summary>Characters of one D-Line text line.</summary>
        public const int LineLength = 16;

        public GazDLine(ISynchronizeInvoke invoke, GazDLineSettings settings) : base(invoke, settings)
        {
        }

        /// <summary>The text as one line of the board: cut or filled with blanks to its width.</summary>
        public static string GetGazStringForDLine(string text)
        {
            text = text ?? "";
            return text.Length > LineLength ? text.Substring(0, LineLength) : text.PadRight(LineLength);
        }

        /// <summary>The brightness command: "B" and the brightness in percent (0 to 99), two digits.</summary>
        public static string GetDLineBrightnessString(int brightness)
        {
            return "B" + Math.Max(0, Math.Min(99, brightness)).ToString("00", CultureInfo.InvariantCulture);
        }

        public void SetBrightness(int brightness)
        {
            SendEncapsulated(GetDLineBrightnessString(brightness));
        }
    }
}
