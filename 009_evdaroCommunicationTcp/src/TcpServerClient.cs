/*
 * Wraps one accepted socket on the server side. The constructor registers the client with its
 * Communication, configures the socket and starts a chain of asynchronous receives, then starts a
 * reverse DNS lookup. Each completed read in OnReceive is first raised as raw bytes, then routed
 * by SerializationMode to a line or object processor, and those results are raised as events
 * through syncObject before the next receive is started. Outgoing data always ends in
 * Send(byte[]), and send failures go through TriggerDisconnect, which closes the connection at
 * most once. The serialization processors are created on first use and shared by the receive and
 * send paths.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using System.ComponentModel;
using evdaro.Assorted;
using Newtonsoft.Json;
using Exception = System.Exception;


namespace evdaro.Communication.Tcp
{
    /// <summary>
    /// This class encapsulates the server side counterpart to connected clients
    /// </summary>
    public class TcpServerClient
    {
        /// <summary>
        /// The client socket associated
        /// </summary>
        Socket clientSocket;

        /// <summary>
        /// Filled from the socket in the constructor and read by Name, so Name works as soon as the
        /// instance exists.
        /// </summary>
        public IPEndPoint RemoteEndpoint;

        /// <summary>
        /// Stays empty until OnGetHost stores the resolved name, which happens on the DNS callback
        /// thread at some later time.
        /// </summary>
        string remoteHost = "";

        /// <summary>
        /// Gets a more descriptive name of the TcpServerClient
        /// instance.
        /// </summary>
        public string Name
        {
            get
            {
                // Builds "address:port". With a resolved host it becomes "host (address:port)",
                // and a non-null Identity adds " (identity)" at the end.
                string returnValue = RemoteEndpoint.Address + ":" + RemoteEndpoint.Port;
                if (remoteHost != "") {
                    returnValue = remoteHost + " (" + returnValue + ")";
                }
                if (Identity != null)
                {
                    returnValue = returnValue + " (" + Identity.ToString() + ")";
                }
                return returnValue;
            }
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// The Communication instance whose Server owns this instance.
        /// </summary>
        public Communication communication;

        /// <summary>
        /// Used to InvokeRequired the event handlers
        /// so that they run in the thread where the Communication instance
        /// was created (typically GUI thread).
        /// </summary>

        ISynchronizeInvoke syncObject;

        /// <summary>
        /// Created on first use by either OnReceive or Send(object), then reused, so any state it
        /// keeps between reads carries over from one chunk to the next.
        /// </summary>
        protected BinaryStreamSerializationProcessor binaryStreamSerialization;

        protected JsonStreamSerializationProcessor jsonStreamSerialization;

        /// <summary>
        /// Created on the first read in None mode and kept, so a line split across two reads can be
        /// completed by the second one.
        /// </summary>
        LineStreamProcessor linesStreamReader;

        CommunicationSettings communicationSettings;

        /// <summary>
        /// Represents the LastTime bytes were received
        /// </summary>
        public DateTime LastTimeBytesReceived = DateTime.MinValue;

        #region Events

        /// <summary>
        /// Allows an external object to identify something about
        /// this particular TcpServerClient instance
        /// </summary>
        public object Identity = null;

        /// <summary>
        /// An event whenever a TcpClient connection state changes
        /// </summary>
        public event EventHandler<ClientConnectionStateChangedEventArgs> ClientConnectionStateChanged;

        /// <summary>
        /// An event whenever Data is received.
        /// </summary>
        public event EventHandler<LineReceivedEventArgs> LineReceived;

        /// <summary>
        /// An event when data is sent.
        /// </summary>
        public event EventHandler<LineSentEventArgs> LineSent;

        /// <summary>
        /// An event whenever a Debug is to be shared.
        /// </summary>
        public event EventHandler<DebugOccuredEventArgs> DebugOccured;

        /// <summary>
        /// An event that allows for serialized objects received to be spit out
        /// Can be a mix of plain text and serialized objects sent over
        /// this TcpServer
        /// </summary>
        public event EventHandler<BytesReceivedEventArgs> BytesReceived;

        /// <summary>
        /// An event that allows for serialized objects received to be spit out
        /// Can be a mix of plain text and serialized objects sent over
        /// this TcpServer
        /// </summary>
        public event EventHandler<ObjectReceivedEventArgs> ObjectReceived;

        /// <summary>
        /// Raised by OnDeserializationException when a receive-side processor reports a failure.
        /// The args carry this client.
        /// </summary>
        public event EventHandler<DeserializationExceptionEventArgs> DeserializationException;

        #endregion


        #region Constructors

        /// <summary>
        /// Constructor for the TcpServerclient
        /// </summary>
        /// <param name="syncObject">The GUI object providing InvokeRequired</param>
        /// <param name="clientSocket"></param>
        /// <param name="commSettings"></param>
        /// <param name="communication"></param>
        internal TcpServerClient
        (
            ISynchronizeInvoke syncObject,
            Socket clientSocket,
            CommunicationSettings commSettings,
            Communication communication
        )
        {
            // The socket must already be connected, because RemoteEndPoint is read and cast to
            // IPEndPoint a few lines below.
            this.syncObject = syncObject;
            this.communicationSettings = commSettings;
            this.clientSocket = clientSocket;
            this.communication = communication;
            // Set before AddClient and Connect, so the Name seen by the owner and by the Connected
            // event handlers is already valid.
            RemoteEndpoint = (IPEndPoint)clientSocket.RemoteEndPoint;
            // Registration happens before Connect, so the client is already in the owner's list
            // when the Connected event is raised.
            communication.AddClient(this);

            // Configures the socket, posts the first receive and raises Connected. Data can
            // therefore arrive before the DNS lookup below has finished.
            Connect();

            // The reverse lookup runs in the background, and OnGetHost fills in remoteHost when it
            // completes. Until then Name shows only the address and port.
            Dns.BeginGetHostEntry(RemoteEndpoint.Address, OnGetHost, null);
        }

        #endregion


        #region private event helpers

        /// <summary>
        /// Each helper below attaches this client to its event args and hands the event and
        /// syncObject to Events.OnEvent.
        /// </summary>
        protected void OnConnectionStateChanged(enumConnectionState connectionState)
        {
            Events.OnEvent<ClientConnectionStateChangedEventArgs>
            (
                ClientConnectionStateChanged, this, new ClientConnectionStateChangedEventArgs() { ConnectionState = connectionState, Client = this }, syncObject
            );
        }

        protected void OnLineSent(string line)
        {
            Events.OnEvent<LineSentEventArgs>
            (
                LineSent, this, new LineSentEventArgs() { Line = line, TcpServerClient = this }, syncObject
            );
        }

        protected void OnLineReceived(LineReceivedEventArgs e )
        {
            // The processor builds the args, and the client is attached here before they are
            // raised.
            e.TcpServerClient = this;
            Events.OnEvent<LineReceivedEventArgs>( LineReceived, this, e, syncObject );
        }

        protected void OnDebugOccured(string debug)
        {
            Events.OnEvent<DebugOccuredEventArgs>
            (
                DebugOccured, this, new DebugOccuredEventArgs() { Message = debug, TcpServerClient = this }, syncObject
            );
        }

        protected void OnBytesReceived(byte[] bytes)
        {
            Events.OnEvent<BytesReceivedEventArgs>
            (
                BytesReceived, this, new BytesReceivedEventArgs() { Bytes = bytes, TcpServerClient = this }, syncObject
            );
        }

        protected void OnObjectReceived(object obj)
        {
            Events.OnEvent<ObjectReceivedEventArgs>
            (
                ObjectReceived, this, new ObjectReceivedEventArgs() { Object = obj, TcpServerClient = this }, syncObject
            );
        }

        #endregion


        #region private methods

        //320 KB receiving buffer
        byte[] receiveBuffer = new byte[320 * 1024];

        /// <summary>
        /// Completion callback for each BeginReceive. It handles one chunk, then posts the next
        /// receive, so the client never has two reads in flight at once.
        /// </summary>
        private void OnReceive(IAsyncResult ar)
        {
            int bytesIn = 0;
            try
            {
                // If EndReceive throws, the error is reported and bytesIn stays 0, so the code
                // falls through to the disconnect below.
                bytesIn = clientSocket.EndReceive(ar);
            }
            catch (Exception ex)
            {
                OnDebugOccured("Error OnReceive " + ex.Message);
            }

            // Zero bytes means the peer closed the connection or the read failed. The loop stops
            // here without posting another receive.
            if (bytesIn == 0)
            {
                Disconnect(true); return;
            }

            LastTimeBytesReceived = DateTime.Now;

            byte[] receivedRaw;
            // A partial read is copied out: for example, 100 bytes read gives a new 100-byte
            // array. A read that fills all 327680 bytes passes the receive buffer itself, without
            // copying.
            if (bytesIn < receiveBuffer.Length)
            {
                receivedRaw = new byte[bytesIn];
                Array.Copy(receiveBuffer, receivedRaw, bytesIn);
            }
            else
            {
                receivedRaw = receiveBuffer;
            }


            // Raw bytes are raised for every mode, before any line or object events for the same
            // chunk.
            OnBytesReceived(receivedRaw);


            switch (communicationSettings.SerializationMode)
            {
                case StreamSerializationModes.None:
                {
                    if (this.linesStreamReader == null)
                    {
                        this.linesStreamReader = new LineStreamProcessor(communicationSettings);
                    }

                    // receivedRaw.Length always equals bytesIn at this point, whichever branch
                    // above produced it.
                    IEnumerable<LineReceivedEventArgs> lines = linesStreamReader.Process(receivedRaw, receivedRaw.Length);
                    foreach (LineReceivedEventArgs line in lines)
                    {
                        OnLineReceived(line);
                    }
                }
                    break;
                case StreamSerializationModes.Binary:
                {
                    if (binaryStreamSerialization == null)
                    {
                        binaryStreamSerialization = new BinaryStreamSerializationProcessor(communicationSettings);
                        // Processor errors are forwarded through OnDeserializationException so
                        // subscribers see which client failed.
                        binaryStreamSerialization.DeserializationException += OnDeserializationException;
                    }

                    IEnumerable<object> objs = binaryStreamSerialization.ProcessBytesIn(receivedRaw, bytesIn);
                    foreach (object obj in objs)
                    {
                        OnObjectReceived(obj);
                    }
                }
                    break;
                case StreamSerializationModes.Json:
                {
                    if (jsonStreamSerialization == null)
                    {
                        jsonStreamSerialization = new JsonStreamSerializationProcessor(communicationSettings);
                        jsonStreamSerialization.DeserializationException += OnDeserializationException;
                    }

                    IEnumerable<object> objs = jsonStreamSerialization.GetMessageObjects(receivedRaw, bytesIn);
                    foreach (object obj in objs)
                    {
                        OnObjectReceived(obj);
                    }
                }
                    break;
                default:
                    // A mode not listed here throws inside the callback, before the next receive
                    // is posted.
                    throw new ArgumentOutOfRangeException();
            }

            try
            {
                // Posting the next receive keeps the loop going. If posting fails, for example
                // because the socket has already been closed, the client disconnects.
                clientSocket.BeginReceive(receiveBuffer, 0, receiveBuffer.Length, SocketFlags.None, OnReceive, null);
            }
            catch (Exception)
            {
                Disconnect(true); return;
            }
        }

        /// <summary>
        /// The client is set on the args even when no handler is subscribed. With no subscriber,
        /// nothing is raised.
        /// </summary>
        private void OnDeserializationException(object sender, DeserializationExceptionEventArgs e)
        {
            var handler = DeserializationException;
            e.TcpServerClient = this;
            if (handler == null)
            {
                return;
            }
            Events.OnEvent<DeserializationExceptionEventArgs>(handler, this, e, syncObject);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Send Line with Line Delimiters
        /// </summary>
        /// <param name="line">The Text to send Line</param>
        public void SendEncapsulated(string line)
        {
            // Wraps the text in the configured line begin and end markers, then encodes the whole
            // string with the configured encoding. For example, with an empty begin marker and an
            // end marker of "\r\n", "A" is sent as the bytes of "A\r\n".
            var encodedBytes = this.communicationSettings.encodingParsed.GetBytes(communicationSettings.lineBeginParsed + line + communicationSettings.lineEndParsed);
            Send(encodedBytes);
        }

        /// <summary>
        /// Sends raw bytes
        /// </summary>
        /// <param name="bytes"></param>
        public void Send(byte[] bytes)
        {
            // A null argument becomes an empty send instead of throwing.
            if (bytes == null)
            {
                bytes = new byte[0];
            }
            
            try
            {
                // No completion callback is passed, so only exceptions thrown while starting the
                // send reach the catch below.
                clientSocket.BeginSend(bytes, 0, bytes.Length, SocketFlags.None, null, null);
            }
            catch (Exception ex)
            {
                TriggerDisconnect("Error Sending bytes " + ex.Message);
            }
        }


        /// <summary>
        /// Starts at 0. The first TriggerDisconnect sets it to 1, and it is never set back.
        /// </summary>
        private int triggeringDisconnect = 0;
        private void TriggerDisconnect(string error)
        {
            // The atomic swap lets exactly one caller through, even when several sends fail at the
            // same time on different threads.
            if (Interlocked.Exchange(ref triggeringDisconnect, 1) == 1)
            {
                return;
            }

            // The disconnect runs on a pool thread, so the failing Send returns at once. Any
            // exception raised while reporting or disconnecting is swallowed.
            ThreadPool.QueueUserWorkItem((object o) =>
            {
                try
                {
                    OnDebugOccured(error);
                    Disconnect(true);
                }
                catch (Exception)
                {
                }
            });
        }

        /// <summary>
        /// Sends a serializable object graph to the other end of this connection.
        /// </summary>
        /// <param name="obj">The object to send out the Output stream.</param>
        public void Send(object obj)
        {
            // In None mode objects have no wire format, so the call sends nothing and reports
            // nothing.
            if (communicationSettings.SerializationMode == StreamSerializationModes.None)
                return;

            byte[] outBytes = null;
            try
            {
                switch (communicationSettings.SerializationMode)
                {
                    case StreamSerializationModes.Binary:
                        if (binaryStreamSerialization == null)
                        {
                            binaryStreamSerialization = new BinaryStreamSerializationProcessor(communicationSettings);
                        }
                        outBytes = binaryStreamSerialization.GetSerializedObject(obj);
                        break;
                    case StreamSerializationModes.Json:
                        if (jsonStreamSerialization == null)
                        {
                            jsonStreamSerialization = new JsonStreamSerializationProcessor(communicationSettings);
                        }
                        outBytes = jsonStreamSerialization.GetSerializedObject(obj);
                        break;
                }
                // outBytes stays null when the serializer returns null or the mode matches neither
                // case, and then nothing is sent.
                if (outBytes == null)
                {
                    return;
                }
            }
            catch (Exception e)
            {
                // Serialization errors are reported as debug messages, never thrown to the caller.
                OnDebugOccured("Fail to serialize. " + e.Message);
                return;
            }
            try
            {
                Send(outBytes);
            }
            catch ( Exception ex )
            {
                OnDebugOccured("Fail to serialize. " + ex.Message);
            }
        }


        /// <summary>
        /// Connect TcpClient with current Port and Ip, expect exception if not
        /// able to connect.
        /// </summary>
        public void Connect()
        {
            try
            {
                // Linger is turned off, so Close returns at once instead of blocking while unsent
                // data drains.
                clientSocket.LingerState = new LingerOption(false, 0);

                // Turning off Nagle batching makes small writes such as single lines go out
                // without delay.
                clientSocket.NoDelay = true;

                if (communicationSettings.TcpServerSettings.KeepAlive)
                {
                    var s = communicationSettings.TcpServerSettings;
                    // Passes the two interval values from the server settings unchanged.
                    clientSocket.SetKeepAlive(s.KeepAliveInterval, s.KeepAliveFailureInterval);
                }

                // BeginReceive will get one message (arbitrary size) until sender quits or pauses.
                clientSocket.BeginReceive(receiveBuffer, 0, receiveBuffer.Length, SocketFlags.None, OnReceive, null);
            }
            catch (Exception ex)
            {
                OnDebugOccured("Error Connect " + ex.Message);
            }

            // Raised even when setup above threw, so handlers can see Connected on a socket that
            // failed to start receiving.
            OnConnectionStateChanged(enumConnectionState.Connected);
        }

        /// <summary>
        /// Disconnect Tcp Client
        /// </summary>
        /// <param name="announceDisconnect"></param>
        public void Disconnect(bool announceDisconnect)
        {
            try
            {
                // Closing the socket causes the pending receive to complete. That ends the
                // OnReceive loop through its zero-byte or exception path.
                clientSocket.Close();
            }
            catch (Exception ex)
            {
                OnDebugOccured("Error Disconnecting " + ex.Message);
            }
            // Passing false closes the socket without raising Disconnected.
            if (announceDisconnect)
            {
                OnConnectionStateChanged(enumConnectionState.Disconnected);
            }
        }

        #endregion

        /// <summary>
        /// DNS completion callback. On success the host name shows up in Name from then on. On
        /// failure remoteHost stays empty and the error is only reported.
        /// </summary>
        private void OnGetHost(IAsyncResult ar)
        {
            try
            {
                var entry = Dns.EndGetHostEntry(ar);
                this.remoteHost = entry.HostName;
            }
            catch (Exception ex)
            {
                OnDebugOccured("Error OnGetHost " + ex.Message);
            }
        }
    }
}
