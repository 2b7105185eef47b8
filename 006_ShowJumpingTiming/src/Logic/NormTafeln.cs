using System.Collections.Generic;
using evdaro.ElneLia;

namespace ShowJumping.Timing
{
    /// <summary>
    /// The dongle list of the Daldemex edition: the dongles plugged in, with the licence bits the
    /// encrypted list file gives their serial numbers.
    /// </summary>
    internal class NormTafeln : UsbDongleLogic<ShowjumpingUsbDongle>
    {
        private List<ShowjumpingUsbDongle> keys = new List<ShowjumpingUsbDongle>();

        public NormTafeln(string fileFullPath, string encryptKey) : base(fileFullPath, encryptKey)
        {
        }

        /// <summary>Reads the dongles plugged in now and keeps them for GetUsbKeys.</summary>
        public List<ShowjumpingUsbDongle> returnAllValues()
        {
            keys = GetMatchingDongles();
            return keys;
        }

        public List<ShowjumpingUsbDongle> GetUsbKeys()
        {
            return returnAllValues();
        }
    }
}
