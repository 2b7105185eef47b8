/*
 * Decides at construction whether this computer runs as a demo or as a registered installation,
 * and limits running time in demo mode. The constructor sets the type to Demo, then raises it to
 * RegisteredComputer when the machine fingerprint is in a fixed list. Only when the type stays
 * Demo does a five-second timer start, whose ticks count toward a forced exit. SetLicence applies
 * the current type to the licence menu item and the two licence flags on the App, and it needs the
 * main window to be a MainWindow.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using System.Windows;
using System.Windows.Media;
using Action = System.Action;
using MessageBox = System.Windows.MessageBox;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxImage = System.Windows.MessageBoxImage;

namespace ShowJumping.Timing.Logic
{
    /// <summary>
    /// Licence provider for the ShowJumping application.
    /// </summary>
    internal class ShowJumpingLicenceProvider
    {
        #region private properties

        private readonly App app;
        /// <summary>
        /// The shown code only ever sets Demo or RegisteredComputer, so Dongle can only arrive
        /// through the LicenseType setter.
        /// </summary>
        private LicenseTypes licenseType;
        /// <summary>
        /// One tick is 5 s, so 3 ticks make 15 s and 300 ticks make 1500 s (25 minutes).
        /// </summary>
        private int warningMsgCounter;
        /// <summary>
        /// Cached so the fingerprint is read at most once per instance.
        /// </summary>
        private string fingerPrint;

        #endregion

        #region public properties

        internal LicenseTypes LicenseType
        {
            get =>
                licenseType;
            set =>
                licenseType = value;
        }

        #endregion

        #region Constructors 

        internal ShowJumpingLicenceProvider()
        {
            app = System.Windows.Application.Current as App;

            // Must run before the Demo test below, which reads the type it sets.
            CheckLicenseType();

            if (LicenseType == LicenseTypes.Demo)
            {
                Timer tmr = new Timer();
                tmr.Interval = 5000;
                tmr.Elapsed += tmr_Elapsed;
                tmr.Start();
                // The timer is already running, so ticks are counted while this box blocks the
                // constructor.
                MessageBox.Show("Demo version", "Licence", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Is constantly called while running as demo; warns the user and ends the demo after a while.
        /// </summary>
        /// <param name="sender"></param>
        private void tmr_Elapsed(object sender, ElapsedEventArgs e)
        {
            if ((LicenseType == LicenseTypes.Demo))
            {
                warningMsgCounter += 1;

                // At tick 300 the process ends, so the warning below is not shown for that tick.
                if ((warningMsgCounter >= 300))
                {
                    ExitApp();
                }
                // Warns on every third tick, which is every 15 s.
                if (((warningMsgCounter % 3) == 0))
                {
                    MessageBox.Show("Demo version - limited running time", "Licence", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
            {
                // Leaving Demo clears the count, so returning to Demo starts the 300-tick
                // allowance again.
                warningMsgCounter = 0;
            }
        }

        private static void ExitApp()
        {
            // Ends the whole process with exit code 0, directly from the timer's thread.
            System.Environment.Exit(0);
        }

        /// <summary>
        /// Determines the license type. 
        /// </summary>
        private void CheckLicenseType()
        {
            // Demo is the default, and only a fingerprint match changes it.
            LicenseType = (LicenseTypes) LicenseTypes.Demo;

            SetLicenceByComputerFingerprint();
        }


        /// <summary>
        /// The license is bound to the fingerprint of the computer it was installed to. 
        /// Check whether this computer has been registered.
        /// </summary>
        private void SetLicenceByComputerFingerprint()
        {
            if (fingerPrint == null)
            {
                fingerPrint = evdaro.Assorted.Environment.GetFingerprint();
            }

            List<string> registeredHashes = new List<string>
                {
                    "761170a0c23e53a81b8bcfe0df20c549", "768e8fac4549041ecbb17b5418cbd2c7",
                    "825b41320c62bd33be3de82129e767d2", "761ef487e1cce4c6acaae743e19889b9",
                    "6eec7f49bb7a5cda3fa3e3cba28b684d", "6e7bafbd416e3fedf465c7151f286441",
                    "7150ac024e2c95dff5d7dd6539aaed95", "6fe3f3b4c43633d1ba89ebddf4a709f2",
                    "75b6031f0d07f2fe10220c77a3667f1d", "75e158df61c3292b35a5435f935cd393"
                };

            // List.Contains does an exact, case-sensitive string comparison; with no match the
            // type stays Demo.
            if (registeredHashes.Contains(fingerPrint))
            {
                LicenseType = LicenseTypes.RegisteredComputer;
            }
        }

        /// <summary>
        /// Sets the licence.
        /// </summary>
        internal void SetLicence()
        {
            // The default case leaves the menu item and the App flags unchanged.
            switch (LicenseType)
            {

                case LicenseTypes.Demo:
                    ((app.MainWindow) as MainWindow).CyreniaAtLicenseMenuItem.Background =
                        new SolidColorBrush(Colors.Salmon);
                    ((app.MainWindow) as MainWindow).CyreniaAtLicenseMenuItem.Header = "Demo";
                    // Demo clears the info-system flag and sets al to true, and both licensed
                    // cases do the opposite.
                    app.HasInfosystemLicense = false;
                    app.al = true;
                    break;

                case LicenseTypes.RegisteredComputer:
                    ((app.MainWindow) as MainWindow).CyreniaAtLicenseMenuItem.Background =
                        new SolidColorBrush(Colors.LightGreen);
                    ((app.MainWindow) as MainWindow).CyreniaAtLicenseMenuItem.Header = "DaldemexMeeting";
                    app.HasInfosystemLicense = true;
                    app.al = false;
                    break;

                case LicenseTypes.Dongle:
                    ((app.MainWindow) as MainWindow).CyreniaAtLicenseMenuItem.Background =
                        new SolidColorBrush(Colors.LightGreen);
                    ((app.MainWindow) as MainWindow).CyreniaAtLicenseMenuItem.Header = "DaldemexMeeting";
                    app.HasInfosystemLicense = true;
                    app.al = false;
                    break;
                default:
                    break;
            }
        }

        #endregion
    }
}
