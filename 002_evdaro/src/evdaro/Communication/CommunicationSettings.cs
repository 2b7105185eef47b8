/*
 * Holds everything a port is opened with: which of the four port kinds, how objects are
 * serialized, the text encoding, the line framing and the settings of each kind. The framing
 * strings are stored as written, and each read of a ...Parsed getter resolves them again through
 * ParseControlCharacters. The factory methods set one kind's settings and leave all other values
 * at their defaults. ToString shows only the settings of the kind that Type selects.
 */
using System;
using System.ComponentModel;
using System.IO.Ports;
using System.Text;
using System.Xml.Serialization;
using evdaro.Communication.Tcp;

namespace evdaro.Communication
{
    /// <summary>
    /// What a Communication opens (TCP client, TCP server, serial port or UDP sender) and how it
    /// frames text and objects. Line begin and end are written with control-character names in
    /// angle brackets (e.g. "&lt;STX&gt;", "&lt;CR&gt;&lt;LF&gt;") so they survive the settings
    /// file and the property grid; the ...Parsed members give the characters.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class CommunicationSettings
    {
        public bool Enabled { get; set; } = true;

        public CommunicationTypes Type { get; set; } = CommunicationTypes.TcpClient;

        public StreamSerializationModes SerializationMode { get; set; } = StreamSerializationModes.None;

        /// <summary>Name of the text encoding, e.g. "utf-8" or "ISO-8859-15".</summary>
        public string Encoding { get; set; } = "utf-8";

        /// <summary>
        /// Empty means lines have no begin marker; ParseControlCharacters turns both null and empty
        /// into "".
        /// </summary>
        public string LineBegin { get; set; } = "";

        /// <summary>
        /// Parses to carriage return plus line feed, the characters 13 and 10.
        /// </summary>
        public string LineEnd { get; set; } = "<CR><LF>";

        /// <summary>Pause between attempts to open the port again after it failed or closed.</summary>
        public int ReconnectIntervalMilliseconds { get; set; } = 3000;

        /// <summary>
        /// Settings for all four kinds are always kept, but only the one matching Type is read by
        /// ToString.
        /// </summary>
        public TcpClientSettings TcpClientSettings { get; set; } = new TcpClientSettings();

        public TcpServerSettings TcpServerSettings { get; set; } = new TcpServerSettings();

        public SerialSettings SerialSettings { get; set; } = new SerialSettings();

        public UdpSenderSettings UdpSenderSettings { get; set; } = new UdpSenderSettings();

        [XmlIgnore, Browsable(false)]
        public Encoding encodingParsed
        {
            // A null or empty name falls back to UTF-8; any other name goes to
            // Encoding.GetEncoding, which throws for a name it does not know, on every read.
            get { return string.IsNullOrEmpty(Encoding) ? System.Text.Encoding.UTF8 : System.Text.Encoding.GetEncoding(Encoding); }
        }

        [XmlIgnore, Browsable(false)]
        public string lineBeginParsed
        {
            // Not cached, so a change to LineBegin takes effect at the next read; XmlIgnore keeps
            // only the raw string in the settings file.
            get { return ParseControlCharacters(LineBegin); }
        }

        [XmlIgnore, Browsable(false)]
        public string lineEndParsed
        {
            get { return ParseControlCharacters(LineEnd); }
        }

        /// <summary>
        /// Each name's index is its character code, so the order must stay: entry 13, "CR", becomes
        /// (char)13. Only codes 0 to 31 are covered.
        /// </summary>
        private static readonly string[] controlNames =
        {
            "NUL", "SOH", "STX", "ETX", "EOT", "ENQ", "ACK", "BEL", "BS", "HT", "LF", "VT", "FF", "CR", "SO", "SI",
            "DLE", "DC1", "DC2", "DC3", "DC4", "NAK", "SYN", "ETB", "CAN", "EM", "SUB", "ESC", "FS", "GS", "RS", "US"
        };

        /// <summary>
        /// Replaces each &lt;NAME&gt; of an ASCII control character by the character; other text stays.
        /// </summary>
        public static string ParseControlCharacters(string text)
        {
            if (string.IsNullOrEmpty(text))
                return "";
            // The match is case-sensitive, so "<cr>" stays as text. For example, "<STX>A<CR><LF>"
            // becomes the characters 2, 'A', 13 and 10, while "<XYZ>" is left unchanged.
            for (int i = 0; i < controlNames.Length; i++)
                text = text.Replace("<" + controlNames[i] + ">", ((char)i).ToString());
            return text;
        }

        /// <param name="serialize">Objects are sent (mode Auto) rather than text lines only.</param>
        public static CommunicationSettings CreateTcpClient(string host, int port, bool serialize)
        {
            // Encoding stays "utf-8" and LineEnd stays "<CR><LF>"; the other kinds' settings keep
            // their defaults.
            return new CommunicationSettings
            {
                Type = CommunicationTypes.TcpClient,
                SerializationMode = serialize ? StreamSerializationModes.Auto : StreamSerializationModes.None,
                TcpClientSettings = new TcpClientSettings { Host = host, Port = port }
            };
        }

        public static CommunicationSettings CreateTcpServer(int localPort, bool serialize)
        {
            return new CommunicationSettings
            {
                Type = CommunicationTypes.TcpServer,
                SerializationMode = serialize ? StreamSerializationModes.Auto : StreamSerializationModes.None,
                TcpServerSettings = new TcpServerSettings { LocalPort = localPort }
            };
        }

        public static CommunicationSettings CreateSerial(string portName, int baudrate, bool serialize)
        {
            return new CommunicationSettings
            {
                Type = CommunicationTypes.SerialPort,
                SerializationMode = serialize ? StreamSerializationModes.Auto : StreamSerializationModes.None,
                SerialSettings = new SerialSettings { PortName = portName, Baudrate = baudrate }
            };
        }

        /// <param name="broadcast">Allows a broadcast address such as 255.255.255.255.</param>
        public static CommunicationSettings CreateUdpSender(string host, int port, bool broadcast, bool serialize)
        {
            // Broadcast is only stored as a flag here; the host and port replace the defaults of
            // UdpSenderSettings.
            return new CommunicationSettings
            {
                Type = CommunicationTypes.UdpSender,
                SerializationMode = serialize ? StreamSerializationModes.Auto : StreamSerializationModes.None,
                UdpSenderSettings = new UdpSenderSettings { Host = host, Port = port, Broadcast = broadcast }
            };
        }

        public override string ToString()
        {
            // The default branch covers TcpClient and any value outside the four named kinds.
            switch (Type)
            {
                case CommunicationTypes.TcpServer: return "TCP server " + TcpServerSettings;
                case CommunicationTypes.SerialPort: return "Serial " + SerialSettings;
                case CommunicationTypes.UdpSender: return "UDP " + UdpSenderSettings;
                default: return "TCP " + TcpClientSettings;
            }
        }
    }

    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class TcpClientSettings
    {
        public string Host { get; set; } = "localhost";
        /// <summary>
        /// Without a value the port is 0.
        /// </summary>
        public int Port { get; set; }

        public override string ToString()
        {
            return Host + ":" + Port;
        }
    }

    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class SerialSettings
    {
        public string PortName { get; set; } = "COM1";
        public int Baudrate { get; set; } = 9600;
        public int DataBits { get; set; } = 8;
        public Parity Parity { get; set; } = Parity.None;
        public StopBits StopBits { get; set; } = StopBits.One;
        public Handshake Handshake { get; set; } = Handshake.None;

        public override string ToString()
        {
            // Only the name and the rate are shown, e.g. "COM1 9600"; the framing values are left
            // out.
            return PortName + " " + Baudrate;
        }
    }

    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class UdpSenderSettings
    {
        public string Host { get; set; } = "255.255.255.255";
        public int Port { get; set; }
        public bool Broadcast { get; set; }

        public override string ToString()
        {
            return Host + ":" + Port;
        }
    }
}
