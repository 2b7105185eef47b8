/*
 * Connects a serial timing device and a USB Timy device to the WPF application. It subscribes to
 * both devices' events and uses start impulses and heartbeats to keep the local clock in step with
 * device time. Channel, bib-staged and seconds-or-points events are raised again through a
 * dispatcher-backed ISynchronizeInvoke. D-Line display lines are queued per device and sent by a
 * background loop one at a time, each waiting for a status answer or a resend interval. Requests
 * to enable D-Line forwarding start a timeout, and if no answer arrives in time, a warning is
 * logged and shown in a message box.
 */
using evdaro.Application;
using evdaro.Assorted;
using evdaro.Communication;
using evdaro.Communication.Timing;
using evdaro.Communication.Timing.Usb;
using evdaro.Competition;
using evdaro.Logging;
using evdaro.Wpf;
using ShowJumping.Exchange.Localization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Threading;
using Application = System.Windows.Application;
using MessageBox = System.Windows.Forms.MessageBox;



namespace ShowJumping.Timing.Communication
{
    public class Timing : BindableBase
    {
        private evdaro.Communication.Timing.Timing _timingPort;
        private DaldemexTimy _timyUsb;
        private bool _enableStartFinish;
        private App _app;
        private ISynchronizeInvoke _synchronizeInvoke;
        /// <summary>
        /// When true, the next heartbeat sets the clock without checking the sync interval or the
        /// maximum difference. Only ResetToIdle sets it; ProcessHeartbeat clears it after a
        /// renewal.
        /// </summary>
        internal bool IsInSync;
        /// <summary>
        /// Starts true so that the first heartbeat which passes the checks initializes the clock.
        /// After that it stays false for the life of the object.
        /// </summary>
        internal bool WasInSync;
        /// <summary>
        /// Starts at DateTime.MinValue, so the elapsed time since the last sync is huge at first
        /// and passes any positive interval.
        /// </summary>
        internal DateTime LastSync;
        /// <summary>
        /// Time of the pending serial enable request. It is null when no answer is awaited and is
        /// cleared by the status answer or by the timeout warning.
        /// </summary>
        private DateTime? _lastDlineRequestSerial;
        private DateTime? _lastDlineRequestUsb;

        private BibStagedEventHandler _bibStaged;
        private EventHandler<ChannelEventArgs> _channel;
        private EventHandler<SecondsOrPointsEventArgs> _secondsOrPoints;

        /// <summary>
        /// Set by the serial line handler when a status answer arrives. It lets ConnectDline send
        /// the next queued line without waiting for the resend interval.
        /// </summary>
        private bool _dlineAnswerReceived;
        /// <summary>
        /// Pending serial D-Line lines in send order. Replacement by identifier keeps at most one
        /// line starting with '0', one starting with '1' and one other, so it never holds more than
        /// three.
        /// </summary>
        private List<string> _dlineRequests;
        private bool _dlineUsbAnswerReceived;
        private List<string> _dlineRequestsUsb;
        /// <summary>
        /// Starts at DateTime.MinValue, so the first queued line is sent on the loop's first pass.
        /// </summary>
        private DateTime _lastDlineSentSerial;
        private DateTime _lastDlineSentUsb;
        public evdaro.Communication.Timing.Timing TimingPort
        {
            get { return _timingPort; }
            set { _timingPort = value; }
        }

        public DaldemexTimy TimyUsb
        {
            get { return _timyUsb; }
            set { _timyUsb = value; }
        }

        public bool EnableStartFinish
        {
            get { return _enableStartFinish; }
            set
            {
                _enableStartFinish = value;
                OnPropertyChanged(nameof(EnableStartFinish));
            }
        }

        public Timing()
        {
            WasInSync = true;
            LastSync = DateTime.MinValue;
            _dlineRequests = new List<string>();
            _dlineRequestsUsb = new List<string>();
            _lastDlineSentSerial = DateTime.MinValue;
            _lastDlineSentUsb = DateTime.MinValue;
            _app = Application.Current as App;
            // In Daldemex builds, a configured device that is not a Daldemex device is replaced
            // with Duatron before the timing port is created from these settings.
            if (_app.Settings.IsDaldemexVersion)
            {
                if (!_app.Settings.Timing.IsDaldemexDevice)
                {
                    _app.Settings.Timing.Device =
                        evdaro.Communication.Timing.Devices.Duatron;
                }
            }

            // Wraps the dispatcher that is current at construction, so forwarded events reach
            // subscribers on the WPF UI thread.
            _synchronizeInvoke =
                new SynchronizeInvokeWrapper(Application.Current.Dispatcher);

            TimingPort = new evdaro.Communication.Timing.Timing(_app.Settings.Timing);
            TimingPort.TimingEvents.Channel += Timing_Channel;
            TimingPort.TimingEvents.BibStaged += Timing_BibStaged;
            TimingPort.TimingEvents.Heartbeat += Timing_Heartbeat;
            TimingPort.PortConnectionStateChanged += TimingPort_PortConnectionStateChanged;
            TimingPort.TimingEvents.SecondsOrPointsReceived += TimingPort_TimingEvents_SecondsOrPointsReceived;
            TimingPort.LineReceived += SerialPort_DataReceived;

            TimyUsb = new DaldemexTimy(null, _app.Settings.TimyUsb, true);
            TimyUsb.TimingEvents.Channel += Timing_Channel;
            TimyUsb.TimingEvents.Heartbeat += Timing_Heartbeat;
            TimyUsb.LineReceived += TimyUsb_DataReceived;
            TimyUsb.DeviceConnectionStateChanged += TimyUsb_DeviceConnectionStateChanged;

            // A background thread does not keep the process alive at exit. It runs the D-Line send
            // and timeout loop for the whole lifetime of the program.
            new Thread(ConnectLines)
            {
                IsBackground = true
            }.Start();
        }

        private void Timing_Channel(object sender, ChannelEventArgs e)
        {
            // Competition start impulses (with SyncClockAllInputs every impulse) also carry device
            // time and are used like a heartbeat before being forwarded.
            if ((e.ChannelType == ChannelTypes.Competition1Start)
                || (e.ChannelType == ChannelTypes.Competition2Start)
                || SyncClockAllInputs)
            {
                ProcessHeartbeat(e.Time);
            }
            // The clock is adjusted before the impulse is forwarded, so subscribers already see
            // the synchronized clock.
            Events.OnEvent(_channel, sender, e, _synchronizeInvoke);
        }

        private void Timing_Heartbeat(object sender, HeartbeatEventArgs e)
        {
            ProcessHeartbeat(e.Heartbeat);
        }

        /// <summary>
        /// Decides whether device time should overwrite the local clock. If no reset is pending,
        /// the sync interval must be positive and must have elapsed: with 10 minutes and a last
        /// sync at 09:00, a heartbeat at 09:07 is ignored and one at 09:10 goes on. The first
        /// accepted heartbeat initializes the clock, and one after ResetToIdle renews it. Otherwise
        /// the clock is set only if the difference stays below the configured maximum.
        /// </summary>
        private void ProcessHeartbeat(Time time)
        {
            if (!IsInSync)
            {
                // With an interval of zero or less and no pending reset, no heartbeat sets the
                // clock, not even the first one.
                if (!(App.Instance.Settings.SyncIntervalMinutes > 0))
                {
                    return;
                }
                TimeSpan timespan = DateTime.Now.Subtract(LastSync);
                if (!(timespan.TotalMinutes
                    >= App.Instance.Settings.SyncIntervalMinutes))
                {
                    return;
                }
            }

            Time difference = Clock.GetTimeDifferenceToCurrentTime(time);
            if (WasInSync)
            {
                Clock.Set(time);
                App.Instance.Log.Log(
                    string.Format(Strings.SyncInitialized0, DateTime.Now,
                        time.ToString(
                            Precision.p1_1, true)));
                WasInSync = false;
            }
            else
            {
                if (IsInSync)
                {
                    Clock.Set(time);
                    App.Instance.Log.Log(
                        string.Format(Strings.SyncRenewed10, DateTime.Now,
                            time.ToString(
                                Precision.p1_1, true)));
                    IsInSync = false;
                }
                else
                {
                    // Example: with a maximum of 2 s and a difference of 3.5 s, only a warning is
                    // logged. Because LastSync is not updated, every later heartbeat passes the
                    // interval check again and is compared anew.
                    if (App.Instance.Settings.SyncDifferenceMaximumSecondsDiff
                        > 0m
                        && Math.Abs(difference.TotalSeconds)
                        >= App.Instance.Settings
                            .SyncDifferenceMaximumSecondsDiff)
                    {
                        App.Instance.Log
                            .Log(
                                LogTypes.Warning,
                                string.Format(Strings.InSyncNoClockAdjustment01,
                                    App.Instance.Settings.SyncIntervalMinutes,
                                    DateTime.Now, time.ToString(Precision.p1_1, true)));
                        return;
                    }
                    Clock.Set(time);
                    App.Instance.Log
                        .LogLine(
                            string.Format(Strings.InSyncClockAdjustment010,
                                App.Instance.Settings.SyncIntervalMinutes,
                                DateTime.Now, time.ToString(Precision.p1_1, true)));
                }
            }
            // Reached only when the clock was set, so the next interval is counted from this
            // accepted sync.
            LastSync = DateTime.Now;
        }

        public void Connect()
        {
            TimingPort.Connect();
        }

        public void Disconnect()
        {
            TimingPort.Disconnect();
        }

        private void SerialPort_DataReceived(
            object sender, LineReceivedEventArgs e)
        {
            // Both status answers unblock the next queued serial line. Only the Daldemex answer
            // also ends the pending enable request, which stops its timeout warning.
            if (e.Line.StartsWith(Strings.DuatronStatusAnswerForDline))
            {
                _dlineAnswerReceived = true;
            }
            else
            {
                if (e.Line.StartsWith(Strings.DaldemexStatusAnswerForDline))
                {
                    _lastDlineRequestSerial = null;
                    App.Instance.Log.Log(Strings
                        .AnswerForEnablingDlineForwarding);
                    _dlineAnswerReceived = true;
                }
            }
        }

        private void TimyUsb_DataReceived(object sender, DataReceivedEventArgs e)
        {
            if (e.Data.StartsWith(Strings.DuatronStatusAnswerForDline))
            {
                _dlineUsbAnswerReceived = true;
            }
            else
            {
                if (e.Data.StartsWith(Strings.DaldemexStatusAnswerForDline))
                {
                    _lastDlineRequestUsb = null;
                    App.Instance.Log.Log(Strings
                        .AnswerForEnablingDlineForwardingOnUsb);
                    _dlineUsbAnswerReceived = true;
                }
            }
        }

        /// <summary>
        /// A null argument means the state is unknown, so the number of connected devices decides
        /// whether the enable request is sent.
        /// </summary>
        private void TimyUsb_DeviceConnectionStateChanged(
            object sender, DeviceChangedEventArgs e)
        {
            App.Instance.Log.Log(Strings.DaldemexUSBChanged +
                                 (e != null && e.Connected
                                     ? Strings.ConnectedEvent
                                     : Strings.DisconnectedEvent));
            if (e != null
                ? e.Connected
                : TimyUsb.CountConnectedDevices >= 1)
            {
                SynchronizeDevice();
            }
        }

        /// <summary>
        /// Sends the USB enable request only when USB forwarding is configured and at least one
        /// device is connected. It records the send time so the send loop can warn if no answer
        /// comes.
        /// </summary>
        internal void SynchronizeDevice()
        {
            if (App.Instance.Settings.SendDLineDataToTimyUsb)
            {
                DaldemexTimy usbDevice = TimyUsb;
                if (usbDevice != null && usbDevice.CountConnectedDevices > 0)
                {
                    _lastDlineRequestUsb = DateTime.Now;
                    TimyUsb.SendCommand("17B");
                    App.Instance.Log.Log("Request Dline Status via USB.");
                }
            }
        }

        /// <summary>
        /// Returns at once. A thread-pool task waits 30 seconds and then sends the USB enable
        /// request.
        /// </summary>
        internal void SynchronizeTiming()
        {
            Task.Run(new Action(SynchronizeDeviceDelayed));
        }

        private void TimingPort_PortConnectionStateChanged(
            object sender, PortConnectionStateChangedEventArgs e)
        {
            // The enable request goes out automatically only for a Timy device on the serial port,
            // and only when the port reports Connected.
            if (App.Instance.Settings.SendDLineDataToTiming)
            {
                if (App.Instance.Settings.Timing.IsDaldemexTimyDevice)
                {
                    // The request is sent when the port reports Connected.
                    if (e.ConnectionState == enumConnectionState.Connected)
                    {
                        SynchronizeSerialTim();
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the connect handler, this does not check the device type; it only needs serial
        /// forwarding to be configured. Sending starts the answer timeout checked by the send loop.
        /// </summary>
        internal void SynchronizeSerialTim()
        {
            if (App.Instance.Settings.SendDLineDataToTiming)
            {
                _lastDlineRequestSerial = DateTime.Now;
                TimingPort.SendEncapsulated("DSET E0011");
            }
        }


        /// <summary>
        /// Subscribing and unsubscribing use a compare-and-exchange loop. If another thread changed
        /// the delegate between the read and the exchange, the combine or remove is repeated on the
        /// new value, so concurrent changes are not lost.
        /// </summary>
        public event BibStagedEventHandler BibStaged
        {
            add
            {
                BibStagedEventHandler prev, curr;

                do
                {
                    prev = _bibStaged;
                    curr = (BibStagedEventHandler)Delegate.Combine(prev, value);
                } while (Interlocked.CompareExchange(
                    ref _bibStaged, curr, prev) != prev);
            }
            remove
            {
                BibStagedEventHandler prev, curr;

                do
                {
                    prev = _bibStaged;
                    curr = (BibStagedEventHandler)Delegate.Remove(prev, value);
                } while (Interlocked.CompareExchange(
                    ref _bibStaged, curr, prev) != prev
                );
            }
        }

        /// <summary>
        /// Calls the bib-staged subscribers through the dispatcher wrapper directly, with this
        /// object as the sender in place of the device.
        /// </summary>
        private void Timing_BibStaged(object sender, int bib, StageTypes type)
        {
            _synchronizeInvoke.Invoke(_bibStaged, new object[] { this, bib, type });
        }

        public event EventHandler<ChannelEventArgs> Channel
        {
            add
            {
                EventHandler<ChannelEventArgs> prev, curr;

                do
                {
                    prev = _channel;
                    curr = (EventHandler<ChannelEventArgs>)Delegate.Combine(
                        prev, value);
                } while (Interlocked.CompareExchange(
                    ref _channel, curr, prev) != prev);
            }
            remove
            {
                EventHandler<ChannelEventArgs> prev, curr;

                do
                {
                    prev = _channel;
                    curr = (EventHandler<ChannelEventArgs>)Delegate.Remove(
                        prev, value);
                } while (Interlocked.CompareExchange(
                    ref _channel, curr, prev) != prev);
            }
        }

        public event EventHandler<SecondsOrPointsEventArgs> SecondsOrPoints
        {
            add
            {
                EventHandler<SecondsOrPointsEventArgs>
                    prev, curr;

                do
                {
                    prev = _secondsOrPoints;
                    curr = (EventHandler<SecondsOrPointsEventArgs>)
                        Delegate.Combine(prev, value);
                } while (Interlocked.CompareExchange(
                    ref _secondsOrPoints, curr, prev) != prev);
            }
            remove
            {
                EventHandler<SecondsOrPointsEventArgs>
                    prev, curr;

                do
                {
                    prev = _secondsOrPoints;
                    curr = (EventHandler<SecondsOrPointsEventArgs>)
                        Delegate.Remove(prev, value);
                } while (Interlocked.CompareExchange(
                    ref _secondsOrPoints, curr, prev) != prev);
            }
        }

        private void TimingPort_TimingEvents_SecondsOrPointsReceived(
            object sender, SecondsOrPointsEventArgs e)
        {
            Events.OnEvent(
                _secondsOrPoints, sender, e, _synchronizeInvoke);
        }

        /// <summary>
        /// Queues the same line for each target that is ready. Serial needs D-Line forwarding, a
        /// Timy device and an open port. USB needs forwarding enabled and at least one connected
        /// device, and its copy gets a line break added. A target that is not ready does not
        /// receive the line.
        /// </summary>
        internal void SendDlineRequest(string dlineRequest)
        {
            if (App.Instance.Settings.SendDLineDataToTiming &&
                App.Instance.Settings.Timing.IsDaldemexTimyDevice &&
                TimingPort.IsConnected)
            {
                AddTimeStampToDlineRequests(_dlineRequests, dlineRequest);
            }

            if (App.Instance.Settings.SendDLineDataToTimyUsb
                && TimyUsb.CountConnectedDevices > 0)
            {
                AddTimeStampToDlineRequests(_dlineRequestsUsb,
                    dlineRequest + System.Environment.NewLine);
            }
        }

        /// <summary>
        /// No timestamp is added. A queued line with the same identifier is overwritten in place
        /// and keeps its position; otherwise the line is appended. Example: with ["0abc","1xyz"]
        /// queued, "0def" gives ["0def","1xyz"], "Hello" is appended, and a later "World" replaces
        /// "Hello".
        /// </summary>
        private static void AddTimeStampToDlineRequests(
            List<string> dlineRequests, string dlineRequest)
        {
            lock (dlineRequests)
            {
                int index = dlineRequests.FindIndex(
                    delegate (string request)
                    {
                        return (GetDlineRequestIdentifier(request)
                                == GetDlineRequestIdentifier(dlineRequest));
                    });
                if (index >= 0)
                {
                    dlineRequests[index] = dlineRequest;
                }
                else
                {
                    dlineRequests.Add(dlineRequest);
                }
            }
        }

        /// <summary>
        /// Lines starting with '0' or '1' are identified by that character. Every other line,
        /// including null or empty ones, shares (char)0, so such lines replace one another in the
        /// queue.
        /// </summary>
        private static char GetDlineRequestIdentifier(string request)
        {
            if (!string.IsNullOrEmpty(request))
            {
                if (request[0] == '0' || request[0] == '1')
                {
                    return request[0];
                }
            }
            return
                (char)0;
        }

        /// <summary>
        /// Removes and returns the oldest queued line, or null if the queue is empty. It takes the
        /// same lock as the enqueue, so producers and the send loop do not corrupt the list.
        /// </summary>
        private static string GetNextDlineRequest(List<string> dlineRequests)
        {
            lock (dlineRequests)
            {
                if (dlineRequests.Count == 0)
                {
                    return null;
                }
                string request = dlineRequests[0];
                dlineRequests.RemoveAt(0);
                return request;
            }
        }

        /// <summary>
        /// Every pass sends at most one serial and one USB line, then checks the enable-request
        /// timeouts and sleeps 20 ms. An abort of the thread ends the loop; any other exception is
        /// ignored and the loop continues.
        /// </summary>
        private void ConnectLines()
        {
            while (true)
            {
                try
                {
                    ConnectDline();
                    IfNotAnsweredDisableDlineForwarding();
                    Thread.Sleep(20);
                }
                catch (ThreadAbortException)
                {
                    break;
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Once Times.DlineRequestTimeOut seconds pass without an answer, a warning is logged and
        /// shown on the UI thread. Dispatcher.Invoke waits for the modal box to close, so the send
        /// loop pauses until the user dismisses it. Clearing the timestamp makes each request warn
        /// only once.
        /// </summary>
        private void IfNotAnsweredDisableDlineForwarding()
        {
            if (_lastDlineRequestSerial != null)
            {
                TimeSpan span = DateTime.Now.Subtract((DateTime)_lastDlineRequestSerial);
                if (span.TotalSeconds > Times.DlineRequestTimeOut)
                {
                    string message = Strings.NoAnswerForEnablingDlineForwarding;
                    App.Instance.Log.Log(
                        LogTypes.Warning, message);
                    App.Current.Dispatcher.Invoke(() =>
                        MessageBox.Show(message,
                            Strings.Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning)
                    );
                    _lastDlineRequestSerial = null;
                }
            }
            if (_lastDlineRequestUsb != null)
            {
                TimeSpan span = DateTime.Now.Subtract((DateTime)_lastDlineRequestUsb);
                if (span.TotalSeconds > Times.DlineRequestTimeOut)
                {
                    string outh = Strings.NoAnswerForEnablingDlineForwardingOnUsb;
                    App.Instance.Log.Log(
                        LogTypes.Warning, outh);
                    App.Current.Dispatcher.Invoke(() =>
                        MessageBox.Show(outh,
                            Strings.Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning)
                    );
                    _lastDlineRequestUsb = null;
                }
            }
        }

        /// <summary>
        /// The next line goes out only after the previous one was answered or after the reconnect
        /// seconds have passed since the last send. Clearing the answer flag makes the following
        /// line wait again. If the queue is empty, the flag stays as it is, so a new line is sent
        /// on the next pass.
        /// </summary>
        private void ConnectDline()
        {
            string request = null;
            if (_dlineAnswerReceived
                || DateTime.Now.Subtract(_lastDlineSentSerial).TotalSeconds >= Times.SerialDlineReconnectSeconds)
            {
                request = GetNextDlineRequest(_dlineRequests);
                if (request != null)
                {
                    TimingPort.SendEncapsulated("DSET E3322" + request);
                    _dlineAnswerReceived = false;
                    _lastDlineSentSerial = DateTime.Now;
                }
            }
            request = null;
            if (_dlineUsbAnswerReceived
                || DateTime.Now.Subtract(_lastDlineSentUsb).TotalSeconds >= Times.UsbDlineReconnectSeconds)
            {
                request = GetNextDlineRequest(_dlineRequestsUsb);
                if (request != null)
                {
                    TimyUsb.SendCommand("DSET E3322" + request);
                    _dlineUsbAnswerReceived = false;
                    _lastDlineSentUsb = DateTime.Now;
                }
            }
        }

        /// <summary>Every impulse, not only a competition start, also sets the clock.</summary>
        public bool SyncClockAllInputs { get; set; }

        /// <summary>
        /// After the program's start: asks the devices to forward D-Line text (serial at once,
        /// USB after the delay of SynchronizeTiming).
        /// </summary>
        public void Initialize()
        {
            SynchronizeSerialTim();
            SynchronizeTiming();
        }

        /// <summary>
        /// A competition was (re)loaded: the queued D-Line lines of the previous one are dropped
        /// and the clock is set again by the next heartbeat.
        /// </summary>
        public void ResetToIdle()
        {
            lock (_dlineRequests)
                _dlineRequests.Clear();
            lock (_dlineRequestsUsb)
                _dlineRequestsUsb.Clear();
            // After this, the next heartbeat sets the clock even if the interval has not elapsed
            // or the difference exceeds the maximum.
            IsInSync = true;
        }

        /// <summary>Queues a D-Line line for the timing devices; the send loop sends it.</summary>
        public void SendToUsbOnThread(string dlineRequest)
        {
            SendDlineRequest(dlineRequest);
        }

        /// <summary>
        /// Sends the serial enable request on demand. Like the one sent on connect, it starts the
        /// answer timeout.
        /// </summary>
        public void StartDLineTransferToTiming()
        {
            SynchronizeSerialTim();
        }

        /// <summary>
        /// Sends the USB enable request at once, without the 30-second delay that SynchronizeTiming
        /// adds.
        /// </summary>
        public void StartDLineTransferToTimyUsb()
        {
            SynchronizeDevice();
        }

        /// <summary>Queues the D-Line brightness command for the timing devices.</summary>
        public void BrightnessQ(string brightnessCommand)
        {
            SendDlineRequest(brightnessCommand);
        }

        /// <summary>
        /// Runs on a thread-pool thread, which the 30-second sleep blocks before the USB enable
        /// request is sent.
        /// </summary>
        private void SynchronizeDeviceDelayed()
        {
            Thread.Sleep(1000 * 30);
            SynchronizeDevice();
        }
    }
}
