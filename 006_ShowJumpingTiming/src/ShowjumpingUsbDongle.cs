/*
 * Reads the dongle's raw Key as ShowjumpingKeys flags and splits it into the single enum values it
 * contains, which LicensesString joins with commas.
 */
using evdaro.ElneLia;
using System.Collections.Generic;

namespace ShowJumping.Timing
{
    /// <summary>
    /// USB dongle carrying the Show Jumping licence keys
    /// </summary>
    public class ShowjumpingUsbDongle : UsbDongle
    {
        /// <summary>
        /// The licence keys stored on the dongle
        /// </summary>
        public ShowjumpingKeys ShowjumpingKeys
        {
            get
            {
                return (ShowjumpingKeys)Key;
            }
        }

        public List<ShowjumpingKeys> GetSingleShowjumpingKey()
        {
            List<ShowjumpingKeys> test = new List<ShowjumpingKeys>();

            foreach (int i in System.Enum.GetValues(typeof(ShowjumpingKeys)))
            {
                // A value passes when all of its bits are set in Key; a zero value would always
                // pass.
                if ((Key & i) == i)
                {
                    test.Add((ShowjumpingKeys)i);
                }
            }

            return test;
        }

        public string LicensesString
        {
            get
            {
                List<ShowjumpingKeys> test = GetSingleShowjumpingKey();

                if (test.Count > 1)
                {
                    // With more than one match the first entry is dropped, since Enum.GetValues
                    // sorts by magnitude and a zero value would come first.
                    test.RemoveAt(0);
                }

                return string.Join(", ", test);
            }
        }
    }
}
