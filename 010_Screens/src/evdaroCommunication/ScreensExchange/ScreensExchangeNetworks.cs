namespace evdaroCommunication.ScreensExchange
{
    /// <summary>
    /// The screens networks the timing program keeps (App.Screens); it holds nothing yet, the
    /// videowall connects through ScreenClient.
    /// </summary>
    public class ScreensExchangeNetworks
    {
    }

    /// <summary>
    /// Connection state of the screens networks (App.ScreensNetworkStatus).
    /// </summary>
    public class NetworkStatus
    {
    }
}
