/*
 * Connects the ride exchange through the shared Communication base, using the app dispatcher and
 * the RideExchange settings.
 */
using System.Windows;
using evdaro.Communication;
using evdaro.Wpf;
using ShowJumping.Exchange;

namespace ShowJumping.Timing.Communication
{
    public class RideExchange : evdaro.Communication.Communication
    {
        public RideExchange()
            : base(new SynchronizeInvokeWrapper(System.Windows.Application.Current.Dispatcher),
                (System.Windows.Application.Current as App).Settings.RideExchange)
        {
        }
    }
}
