using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace evdaro.Communication.Wpf
{
    /// <summary>
    /// Shows a communication's connection state on a status-bar element: its text turns green
    /// while connected or communicating (serial and UDP ports) and red otherwise, and follows
    /// PortConnectionStateChanged.
    /// </summary>
    public class StatusBarItem
    {
        private readonly FrameworkElement control;

        public StatusBarItem(Communication communication, FrameworkElement control)
        {
            this.control = control;
            Show(communication.IsConnected);
            communication.PortConnectionStateChanged += (sender, e) =>
                Show(e.ConnectionState == enumConnectionState.Connected || e.ConnectionState == enumConnectionState.Communicating);
        }

        /// <summary>For several ports: green while any port is connected or communicating.</summary>
        public StatusBarItem(MultipleCommunication<Communication, CommunicationSettings> communication, FrameworkElement control)
        {
            this.control = control;
            Show(communication.Ports.Any(port => port.IsConnected));
            communication.PortConnectionStateChanged += (sender, e) =>
                Show(communication.Ports.Any(port => port.IsConnected));
        }

        private void Show(bool connected)
        {
            control.SetValue(TextElement.ForegroundProperty, connected ? Brushes.Green : Brushes.Red);
        }
    }
}
