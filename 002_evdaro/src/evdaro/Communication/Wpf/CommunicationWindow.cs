/*
 * Builds a window in code that lists each given port with its connection state. It fills the list
 * once, then subscribes to every port's PortConnectionStateChanged so any change rebuilds the
 * list. It unsubscribes on Closed, so a closed window is no longer refreshed by the ports.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace evdaro.Communication.Wpf
{
    /// <summary>
    /// Lists the ports of a communication with their connection state, kept up to date while the
    /// window is open.
    /// </summary>
    public class CommunicationWindow : Window
    {
        private readonly List<Communication> ports;
        private readonly ListBox list = new ListBox();

        public CommunicationWindow(IEnumerable<Communication> ports, string title)
        {
            // Kept as a list so that the same ports are subscribed and later unsubscribed.
            this.ports = ports.ToList();
            Title = title;
            Width = 400;
            Height = 300;

            var closeButton = new Button { Content = "Close", IsCancel = true, Width = 80, Margin = new Thickness(4), HorizontalAlignment = HorizontalAlignment.Right };
            closeButton.Click += (s, e) => Close();
            // The button is added and docked first, so the list, added last, fills the rest of the
            // DockPanel.
            DockPanel.SetDock(closeButton, Dock.Bottom);
            var panel = new DockPanel();
            panel.Children.Add(closeButton);
            panel.Children.Add(list);
            Content = panel;

            Refresh();
            foreach (var port in this.ports)
                port.PortConnectionStateChanged += Port_PortConnectionStateChanged;
            Closed += (s, e) =>
            {
                foreach (var port in this.ports)
                    port.PortConnectionStateChanged -= Port_PortConnectionStateChanged;
            };
        }

        private void Port_PortConnectionStateChanged(object sender, PortConnectionStateChangedEventArgs e)
        {
            Refresh();
        }

        private void Refresh()
        {
            // Each item reads like "<port>: Connected", and a fresh list replaces ItemsSource.
            list.ItemsSource = ports.Select(port => port + ": " + port.ConnectionState).ToList();
        }
    }
}
