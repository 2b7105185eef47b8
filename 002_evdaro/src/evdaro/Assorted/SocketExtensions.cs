using System;
using System.Net.Sockets;

namespace evdaro.Assorted
{
    public static class SocketExtensions
    {
        /// <summary>
        /// Turns TCP keep-alive on: the first probe after keepAliveTime ms of silence, then one
        /// every keepAliveInterval ms until the peer answers or the connection is dropped.
        /// </summary>
        public static void SetKeepAlive(this Socket socket, ulong keepAliveTime, ulong keepAliveInterval)
        {
            socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);

            // tcp_keepalive { u_long onoff; u_long keepalivetime; u_long keepaliveinterval; }
            byte[] values = new byte[12];
            BitConverter.GetBytes(1u).CopyTo(values, 0);
            BitConverter.GetBytes((uint)keepAliveTime).CopyTo(values, 4);
            BitConverter.GetBytes((uint)keepAliveInterval).CopyTo(values, 8);
            try
            {
                socket.IOControl(IOControlCode.KeepAliveValues, values, null);
            }
            catch (Exception ex) when (ex is PlatformNotSupportedException || ex is NotSupportedException || ex is SocketException)
            {
                // Outside Windows the system's keep-alive times stay in force.
            }
        }
    }
}
