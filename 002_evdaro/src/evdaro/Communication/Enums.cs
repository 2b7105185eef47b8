namespace evdaro.Communication
{
    /// <summary>
    /// How objects travel over a port. None: text lines only. Auto: resolved to Binary when the
    /// port connects.
    /// </summary>
    public enum StreamSerializationModes
    {
        None,
        Auto,
        Binary,
        Json,
        XmlWithCompression
    }

    /// <summary>
    /// State of a port. TCP ports report Connected once the connection stands (a server once it
    /// listens); serial ports and UDP senders, which have no peer to connect to, report
    /// Communicating once they are open.
    /// </summary>
    public enum enumConnectionState
    {
        Disconnected,
        Connecting,
        Connected,
        Communicating
    }

    /// <summary>
    /// The kind of port a CommunicationSettings opens.
    /// </summary>
    public enum CommunicationTypes
    {
        TcpClient,
        TcpServer,
        SerialPort,
        UdpSender
    }
}
