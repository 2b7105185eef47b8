using System.Collections.Generic;
using System.IO;

namespace evdaro.ElneLia
{
    /// <summary>
    /// Licence bits from the Daldemex USB dongles of one product: the dongles plugged in, with the
    /// bits the key file (Documents\ShowJumping Timing\SJTUSBDongles.txt, encrypted with the
    /// product id) assigns to their serial numbers. No dongle, or no key file, enables nothing.
    /// </summary>
    internal class DaldemexLicenceProvider<T> where T : UsbDongle, new()
    {
        private readonly UsbDongleLogic<T> dongleLogic;

        public DaldemexLicenceProvider(string vendorId, string productId)
        {
            VendorId = vendorId;
            ProductId = productId;
            string keyFile = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "ShowJumping Timing", "SJTUSBDongles.txt");
            dongleLogic = new UsbDongleLogic<T>(keyFile, productId);
        }

        public string VendorId { get; private set; }

        public string ProductId { get; private set; }

        /// <summary>Whether one dongle carries every bit of the key; a key of 0 enables nothing.</summary>
        public bool LicenceIsEnabled(int key)
        {
            return key != 0 && dongleLogic.Validate(key);
        }

        public List<T> GetDongles()
        {
            return dongleLogic.GetMatchingDongles();
        }
    }
}
