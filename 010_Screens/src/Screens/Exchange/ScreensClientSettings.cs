/*
 * Connection settings for ScreenClient. By default there is one TCP client port to localhost on
 * 6610, and OnlySingleLayoutVisible is true, which ScreensClientLayout.Show uses when no choice is
 * given.
 */
using System.ComponentModel;
using evdaro.Assorted;
using evdaro.Communication;
using evdaro.Settings;

namespace Screens.Exchange
{
    [TypeConverter(typeof(evdaro.Settings.ExpandableConverter<ScreensClientSettings>))]
    public class ScreensClientSettings
    {
        public ScreensClientSettings()
        {
            Ports = new CommunicationSettings[]
            {
                CommunicationSettings.CreateTcpClient("localhost", 6610, true),
            };
        }

        public CommunicationSettings[] Ports { get; set; }

        public bool OnlySingleLayoutVisible { get; set; } = true;
    }
}
