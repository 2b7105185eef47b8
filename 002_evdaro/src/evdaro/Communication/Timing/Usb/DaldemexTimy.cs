using System;
using System.ComponentModel;
using System.Xml.Serialization;
using evdaro.Assorted;

namespace evdaro.Communication.Timing.Usb
{
    /// <summary>
    /// The Daldemex Timy on USB. The device shows up as a serial port (CDC) of its own; it sends
    /// the same lines as the serial timing port and takes the same commands. Disabled until
    /// switched on in the settings.
    /// </summary>
    [Serializable]
    public class DaldemexTimyUsbSettings : TimingSettings
    {
        public DaldemexTimyUsbSettings()
        {
            Device = Devices.DaldemexTimy;
            Enabled = false;
        }
    }

    public class DataReceivedEventArgs : EventArgs
    {
        public string Data { get; set; }
    }

    public class DeviceChangedEventArgs : EventArgs
    {
        public bool Connected { get; set; }
    }

    public class DaldemexTimy
    {
        private readonly Timing port;
        private readonly ISynchronizeInvoke invoke;

        public event EventHandler<DataReceivedEventArgs> LineReceived;
        public event EventHandler<DeviceChangedEventArgs> DeviceConnectionStateChanged;

        /// <param name="start">Opens the device at once (when enabled).</param>
        public DaldemexTimy(ISynchronizeInvoke invoke, DaldemexTimyUsbSettings settings, bool start)
        {
            this.invoke = invoke;
            Settings = settings;
            port = new Timing(invoke, settings);
            port.LineReceived += (sender, e) => Events.OnEvent(LineReceived, this, new DataReceivedEventArgs { Data = e.Line }, invoke);
            port.PortConnectionStateChanged += (sender, e) =>
            {
                if (e.ConnectionState == enumConnectionState.Disconnected || e.ConnectionState == enumConnectionState.Communicating || e.ConnectionState == enumConnectionState.Connected)
                    Events.OnEvent(DeviceConnectionStateChanged, this, new DeviceChangedEventArgs { Connected = port.IsConnected }, invoke);
            };
            if (start)
                Start();
        }

        public DaldemexTimyUsbSettings Settings { get; private set; }

        public TimingEvents TimingEvents
        {
            get { return port.TimingEvents; }
        }

        /// <summary>The port the device is reached through (for the status bar and the log).</summary>
        public Communication Port
        {
            get { return port; }
        }

        public int CountConnectedDevices
        {
            get { return port.IsConnected ? 1 : 0; }
        }

        public void Start()
        {
            port.Connect();
        }

        public void Stop()
        {
            port.Disconnect();
        }

        public void SendCommand(string command)
        {
            port.SendEncapsulated(command);
        }

        public void PrintLine(string line)
        {
            port.PrintLine(line);
        }
    }
}
