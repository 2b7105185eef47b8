using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace evdaro.Communication.Timing
{
    /// <summary>
    /// The port of the timing device (a serial port unless the settings say otherwise; lines end
    /// with CR) and which device is on it.
    /// </summary>
    [Serializable]
    public class TimingSettings : CommunicationSettings
    {
        public Devices Device { get; set; } = Devices.None;

        public TimingSettings()
        {
            Type = CommunicationTypes.SerialPort;
            LineEnd = "<CR>";
        }

        [XmlIgnore, Browsable(false)]
        public bool IsDaldemexDevice
        {
            get
            {
                switch (Device)
                {
                    case Devices.DaldemexTimy:
                    case Devices.DaldemexTimy2:
                    case Devices.DaldemexTimy2SerialPort:
                    case Devices.DaldemexRtm17:
                    case Devices.DaldemexTiming3LightBarrier:
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>The devices that forward D-Line text and print lines.</summary>
        [XmlIgnore, Browsable(false)]
        public bool IsDaldemexTimyDevice
        {
            get { return Device == Devices.DaldemexTimy || Device == Devices.DaldemexTimy2 || Device == Devices.DaldemexTimy2SerialPort; }
        }
    }
}
