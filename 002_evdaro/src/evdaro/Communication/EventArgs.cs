using System;
using evdaro.Communication.Tcp;

namespace evdaro.Communication
{
    public class PortConnectionStateChangedEventArgs : EventArgs
    {
        public enumConnectionState ConnectionState { get; set; }
    }

    /// <summary>
    /// A client of a TCP server connected or disconnected.
    /// </summary>
    public class ClientConnectionStateChangedEventArgs : EventArgs
    {
        public enumConnectionState ConnectionState { get; set; }
        public TcpServerClient Client { get; set; }
    }

    /// <summary>
    /// An object received; TcpServerClient is the server-side connection it came through (null on
    /// a client, serial or UDP port).
    /// </summary>
    public class ObjectReceivedEventArgs : EventArgs
    {
        public object Object { get; set; }
        public TcpServerClient TcpServerClient { get; set; }
    }

    public class LineReceivedEventArgs : EventArgs
    {
        public string Line { get; set; }
        public TcpServerClient TcpServerClient { get; set; }
    }

    public class LineSentEventArgs : EventArgs
    {
        public string Line { get; set; }
        public TcpServerClient TcpServerClient { get; set; }
    }

    public class DebugOccuredEventArgs : EventArgs
    {
        public string Message { get; set; }
        public TcpServerClient TcpServerClient { get; set; }
    }

    public class BytesReceivedEventArgs : EventArgs
    {
        public byte[] Bytes { get; set; }
        public TcpServerClient TcpServerClient { get; set; }
    }

    /// <summary>
    /// A received message could not be turned into an object; the connection stays open.
    /// </summary>
    public class DeserializationExceptionEventArgs : EventArgs
    {
        public Exception Exception { get; set; }
        public TcpServerClient TcpServerClient { get; set; }
    }
}
