/*
 * Plain data holders: UsbDongle pairs a serial with a key bitmask and is the base for the dongle
 * logic's T, UsbDevice holds a serial read from the registry, and FileDongle holds one decrypted
 * file line.
 */
using System.Windows.Input;

namespace evdaro.ElneLia
{
    public class UsbDongle
    {
        public string SerialNumber { get; set; }
        public int Key { get; set; }
        public override string ToString()
        {
            // Formats as serial, arrow, key, e.g. "ABC1 -> 5".
            return SerialNumber + " -> " + Key.ToString();
        }
    }

    internal class UsbDevice
    {
        public string DisplayName { get; set; }
        public string SerialNumber { get; set; }

        public override string ToString()
        {
            return SerialNumber;
        }


    }
    class FileDongle
    {
        public string Serialnumber { get; set; }

        public int Key { get; set; }
    }




}
