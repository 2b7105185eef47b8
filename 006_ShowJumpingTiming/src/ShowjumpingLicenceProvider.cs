using evdaro.ElneLia;
using ShowJumping.Exchange;
using ShowJumping.Exchange.Localization;
using ShowJumping.Timing;
using System.Collections.Generic;
using System.Timers;
using Action = System.Action;

/// <summary>
/// The Show Jumping licence provider class
/// </summary>
internal class ShowjumpingLicenceProvider : DaldemexLicenceProvider<ShowjumpingUsbDongle>
{
    #region Attributes

    private App app;

    #endregion

    #region Constructors

    /// <summary>
    /// Constructs a new instance of the Showjumping Licence Provider class
    /// </summary>
    /// <param name="_DaldemexVendorId">The Daldemex USB VendorID</param>
    /// <param name="_ShowjumpingProdId">The Showjumping SSA Product ID</param>
    public ShowjumpingLicenceProvider(string _DaldemexVendorId, string _ShowjumpingProdId) : base(_DaldemexVendorId, _ShowjumpingProdId)
    {
        app = System.Windows.Application.Current as App;

        // The timer is kept only by this local and by its Elapsed subscription. Every 5000 ms it
        // re-reads the dongle, so plugging the dongle in or pulling it out shows up within about
        // five seconds.
        Timer tmr = new Timer();
        tmr.Interval = 5000;
        tmr.Elapsed += tmr_Elapsed;
        tmr.Start();
    }

    /// <summary>
    /// Is constantly called and checks whether the dongle is plugged in.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void tmr_Elapsed(object sender, ElapsedEventArgs e)
    {
        // Elapsed runs on a thread-pool thread, not the UI thread.
        CheckLicences();
    }

    #endregion

    #region public Methods

    /// <summary>
    /// Checks whether a flag within the provided licences is enabled or not
    /// </summary>
    /// <param name="key">The key that is checked</param>
    /// <returns>True or false</returns>
    public bool LicenceIsEnabled(ShowjumpingKeys key)
    {
        // The enum value is passed on as its integer flag value.
        return LicenceIsEnabled((int)key);
    }

    internal void CheckLicences()
    {
        ShowjumpingKeys ShowjumpingLicenceKey = GetShowjumpingLicenceKey();

        // A combined key of zero means no licence flag was found, and that counts as having no
        // dongle.
        bool UsbPlugged = ShowjumpingLicenceKey != 0;

        // The menu item and the App flags belong to the UI thread, so they are set through the
        // dispatcher. Invoke blocks the timer thread until the update is done.
        app.Dispatcher.Invoke(
            new Action(() =>
            {
                string Text = UsbPlugged ? Localization.GetText("UsbLicenceMenuItem") + "(" + GetAvailableLicences + ")" : Localization.GetText("UsbLicenceNotPluggedMenuItem");

                // The timer can fire before the main window exists. In that case only the App
                // flags are updated.
                if (app.MainWindow != null)
                {
                    (app.MainWindow as MainWindow).DaldemexLicenseMenuItem.Background = UsbPlugged ? new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightGreen) : new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Salmon);

                    (app.MainWindow as MainWindow).DaldemexLicenseMenuItem.Header = Text;
                }

                // app.al stays true when there is no dongle, or when the dongle lacks the
                // Algemeeting flag.
                app.al = UsbPlugged ? (ShowjumpingLicenceKey & ShowjumpingKeys.Algemeeting) == 0 : true;

                app.HasInfosystemLicense = UsbPlugged ? (ShowjumpingLicenceKey & ShowjumpingKeys.InfoSystem) == ShowjumpingKeys.InfoSystem : false;
            }
        ));
    }

    public ShowjumpingKeys GetShowjumpingLicenceKey()
    {
        ShowjumpingKeys ReturnValue = (ShowjumpingKeys)0;

        // Every enum value whose licence is enabled is ORed in. A zero-valued member adds nothing.
        foreach (ShowjumpingKeys Key in System.Enum.GetValues(typeof(ShowjumpingKeys))) // Check alle überhaupt aktivierbaren keys
        {
            if (LicenceIsEnabled(Key)) // Wenn die Licence vorhanden ist
            {
                ReturnValue |= Key; // Füge die Licence hinzu!
            }
        }

        return ReturnValue;
    }

    internal List<ShowjumpingKeys> GetSingleShowjumpingKey()
    {
        ShowjumpingKeys Key = GetShowjumpingLicenceKey();

        List<ShowjumpingKeys> test = new List<ShowjumpingKeys>();

        foreach (ShowjumpingKeys i in System.Enum.GetValues(typeof(ShowjumpingKeys)))
        {
            // A member passes only when all of its bits are set in the key. A zero-valued member
            // always passes.
            if ((Key & i) == i)
            {
                test.Add(i);
            }
        }

        return test;
    }

    public string GetAvailableLicences
    {
        get
        {
            List<ShowjumpingKeys> test = GetSingleShowjumpingKey();

            // When there is more than one entry, the first one is dropped. Enum.GetValues orders
            // values by magnitude, so a zero-valued member would sit at index 0.
            if (test.Count > 1)
            {
                test.RemoveAt(0);
            }

            return string.Join(", ", test);
        }
    }

    #endregion
}
