/*
 * Edits the application settings through a window bound to ap.Settings and applies some changes
 * once the window closes. Before the window is built, the constructor limits the offered timing
 * devices to one of two lists, chosen by the version flag in settings. Window_Loaded snapshots the
 * two D-line forwarding flags. Window_Closing compares them with the new values and starts a
 * transfer only for a flag that went from off to on. Window_Closed then starts or stops the USB
 * timing link from its Enabled setting and reconnects timing. Sound-file buttons each pick a .wav
 * path through a shared dialog helper.
 */
using evdaro.Communication.Timing;
using evdaro.Communication.Timing.Usb;
using ShowJumping.Exchange.Localization;
using ShowJumping.Timing.Usb;
using evdaro.UserInterface;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ShowJumping.Timing.Windows
{
    /// <summary>
    /// Interaktionslogik für ShowjumpingSettingsWindow.xaml
    /// </summary>
    public partial class ShowjumpingSettingsWindow : System.Windows.Window
    {
        private App ap;

        /// <summary>
        /// Snapshots taken in Window_Loaded and compared in Window_Closing.
        /// </summary>
        private bool _oldSendDLineToTimyUsbEnabled;
        private bool _oldSendDLineToTimingEnabled;

        public ShowjumpingSettingsWindow()
        {
            ap = System.Windows.Application.Current as App;
            if (ap == null)
                return;

            if (ap.Settings.IsDaldemexVersion)
            {
                // Only this branch offers DaldemexRtm17; DaldemexTiming3LightBarrier is offered only in
                // the other branch.
                SupportedTimingDeviceFacade.GlobalSupportedDevices = new System.Collections.Generic.List<Devices>
                {
                    Devices.DaldemexRtm17,
                    Devices.DaldemexTimy,
                    Devices.DaldemexTimy2,
                    Devices.DaldemexTimy2SerialPort,
                    Devices.NotDefinedForSerialPortCommunicationDevice,
                    Devices.None
                };
            }
            else
            {
                // Three entries appear in both lists, DaldemexTimy, DaldemexTimy2 and
                // DaldemexTimy2SerialPort, along with the serial-port placeholder and None.
                SupportedTimingDeviceFacade.GlobalSupportedDevices = new System.Collections.Generic.List<Devices>
                {
                    Devices.DaldemexTimy,
                    Devices.DaldemexTimy2,
                    Devices.DaldemexTimy2SerialPort,
                    Devices.NotDefinedForSerialPortCommunicationDevice,
                    Devices.DaldemexTiming3LightBarrier,
                    Devices.None
                };
            }

            // The global device list and the DataContext are both assigned ahead of
            // InitializeComponent, so they are already in place while the XAML controls are built.
            DataContext = ap.Settings;

            InitializeComponent();
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The ACT label and control are shown only for the DALDEMEX version and always share
            // visibility.
            ActLabel.Visibility =
                ap.Settings.IsDaldemexVersion
                ? System.Windows.Visibility.Visible
                : System.Windows.Visibility.Collapsed;
            ActControl.Visibility = ActLabel.Visibility;

            _oldSendDLineToTimyUsbEnabled = ap.Settings.SendDLineDataToTimyUsb;
            _oldSendDLineToTimingEnabled = ap.Settings.SendDLineDataToTiming;
        }
        private void Window_Closed(object sender, EventArgs e)
        {
            // Runs after Window_Closing, so the device state follows whatever was saved in the
            // dialog, and Connect is called whatever the Enabled value is.
            if  (ap.Timing.TimyUsb.Settings.Enabled)
            {
                ap.Timing.TimyUsb.Start();
            }
            else
            {
                ap.Timing.TimyUsb.Stop();
            }
            ap.Timing.Connect();
        }
        private void ClubCountryCodeLabel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Opens a modal editor on the same Settings object, limited to the "ClubCountry"
            // entry.
            var pw = new GenericSettingsWindow(Strings.Settings, ap.Settings, "ClubCountry");
            pw.ShowDialog();
        }
        private void ActControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            new EditSettings(ap.Settings.ActDisplay).ShowDialog();
        }
        private void ResetNotFoundTrail_Click(object sender, RoutedEventArgs e)
        {
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Only the change from off to on starts a transfer. For example, old false and new
            // true calls StartDLineTransferToTiming. Old true leaves things untouched even if the
            // flag was turned off, and old false with new false does nothing.
            if (_oldSendDLineToTimingEnabled
                || ap.Settings.SendDLineDataToTiming == false)
            {
            }
            else
            {
                ap.Timing.StartDLineTransferToTiming();
            }
            // The same off-to-on rule, applied to the USB D-line transfer.
            if (_oldSendDLineToTimyUsbEnabled
                || ap.Settings.SendDLineDataToTimyUsb == false)
            {

            }
            else
            {
                ap.Timing.StartDLineTransferToTimyUsb();
            }
        }
        /// <summary>
        /// Set sound files 
        /// </summary>
        private void SetIdealTimeChangedSoundFile(object sender, RoutedEventArgs e)
        {
            // The setting keeps its old path when the dialog is cancelled. The change notification
            // is raised here so bound controls show the path.
            ap.Settings.IdealTimeWarningSoundFile = OpenFileDialog(ap.Settings.IdealTimeWarningSoundFile);
            ap.Settings.OnPropertyChanged(nameof(ap.Settings.IdealTimeWarningSoundFile));
        }

        private void SetCountDownSoundFile(object sender, RoutedEventArgs e)
        {
            ap.Settings.CountdownStartedSoundFile = OpenFileDialog(ap.Settings.CountdownStartedSoundFile);
            ap.Settings.OnPropertyChanged(nameof(ap.Settings.CountdownStartedSoundFile));
        }

        private void SetStartSoundFile(object sender, RoutedEventArgs e)
        {
            ap.Settings.StartedSoundFile = OpenFileDialog(ap.Settings.StartedSoundFile);
            ap.Settings.OnPropertyChanged(nameof(ap.Settings.StartedSoundFile));
        }

        private void SetHaltSoundFile(object sender, RoutedEventArgs e)
        {
            ap.Settings.PauseSoundFile = OpenFileDialog(ap.Settings.PauseSoundFile);
            ap.Settings.OnPropertyChanged(nameof(ap.Settings.PauseSoundFile));
        }

        private void SetStartupSoundFile(object sender, RoutedEventArgs e)
        {
            ap.Settings.ResumeSoundFile = OpenFileDialog(ap.Settings.ResumeSoundFile);
            ap.Settings.OnPropertyChanged(nameof(ap.Settings.ResumeSoundFile));
        }

        private void SetFinishSoundFile(object sender, RoutedEventArgs e)
        {
            ap.Settings.FinishSoundFile = OpenFileDialog(ap.Settings.FinishSoundFile);
            ap.Settings.OnPropertyChanged(nameof(ap.Settings.FinishSoundFile));
        }
        private void SetCountdownWarningsoundFile(object sender, RoutedEventArgs e)
        {
            ap.Settings.CountdownWarningSoundFile = OpenFileDialog(ap.Settings.CountdownWarningSoundFile);
            ap.Settings.OnPropertyChanged(nameof(ap.Settings.CountdownWarningSoundFile));
        }
        private void SetTimeAllowedSoundFile(object sender, RoutedEventArgs e)
        {
            ap.Settings.TimeAllowedWarningSoundFile = OpenFileDialog(ap.Settings.TimeAllowedWarningSoundFile);
            ap.Settings.OnPropertyChanged(nameof(ap.Settings.TimeAllowedWarningSoundFile));
        }
        private void SetTimeLimitSoundFile(object sender, RoutedEventArgs e)
        {
            ap.Settings.TimeLimitWarningSoundFile = OpenFileDialog(ap.Settings.TimeLimitWarningSoundFile);
            ap.Settings.OnPropertyChanged(nameof(ap.Settings.TimeLimitWarningSoundFile));
        }
        /// <summary>
        /// Returns the chosen file, or the passed-in path unchanged when the dialog is cancelled.
        /// The dialog opens in the folder of the current path, with that path preselected.
        /// </summary>
        private string OpenFileDialog(string defaultWavFilename)
        {
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog
            {
                InitialDirectory = System.IO.Path.GetDirectoryName(defaultWavFilename),
                FileName = defaultWavFilename,
                Filter = "Wave Files (*.wav)|*.wav"
            };
            if (openFileDialog.ShowDialog() == true)
                return openFileDialog.FileName;
            else
                return defaultWavFilename;
        }

        // Timing device selection changed.
        private void TimingSettingsControl_DeviceChanged(object sender, TimingSettingsDeviceChangedEventArgs e)
        {
            // D-line forwarding to timing can only be toggled while the selected device is an DALDEMEX
            // Timy.
            SendDLineToTimingCheckBox.IsEnabled = ap.Settings.Timing.IsDaldemexTimyDevice;
        }
    }
}
