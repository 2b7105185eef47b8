/*
 * Holds the product id, the product list URL and the minimum interval between automatic checks,
 * with factory methods for preset storage locations.
 */
using System;
using System.Reflection;

namespace SoftwareUpdate
{
    [Serializable, Obfuscation(Exclude = true)]
    public class SoftwareUpdateServiceSettings
    {
        public string ProductId { get; set; }
        /// <summary>
        /// Used by the parameterless constructor; the productId constructor replaces it with a
        /// remote URL.
        /// </summary>
        public string ProductStorageUrl { get; set; } = "http://localhost/SoftwareUpdateService.xml";
        /// <summary>
        /// Compared with the time since the last check recorded in the registry, with seven days as
        /// the default.
        /// </summary>
        public TimeSpan AutomaticallyCheckForUpdates { get; set; } = TimeSpan.FromDays(7);

        public SoftwareUpdateServiceSettings()
        {
        }
        public SoftwareUpdateServiceSettings(string productId)
        {
            ProductId = productId;
            ProductStorageUrl = "https://downloads.vendor-one.example/download/download.xml";
        }

        /// <summary>
        /// Sets the same URL the productId constructor already set, so the result equals that
        /// constructor's output.
        /// </summary>
        public static SoftwareUpdateServiceSettings ForDaldemex(string productId)
        {
            var ret = new SoftwareUpdateServiceSettings(productId)
            {
                ProductStorageUrl = "https://downloads.vendor-one.example/download/download.xml"
            };
            return ret;
        }

        public static SoftwareUpdateServiceSettings ForEvdaro(string productId)
        {
            var ret = new SoftwareUpdateServiceSettings(productId)
            {
                ProductStorageUrl = "https://downloads.vendor-two.example/download.xml"
            };
            return ret;
        }

        /// <summary>
        /// The only preset that shortens the check interval, here to one day.
        /// </summary>
        public static SoftwareUpdateServiceSettings ForEvdaroAppService(string productId)
        {
            var ret = new SoftwareUpdateServiceSettings(productId)
            {
                ProductStorageUrl = "https://app.vendor-two.example/api/softwareupdateservice/xml2",
                AutomaticallyCheckForUpdates = TimeSpan.FromDays(1)
            };
            return ret;
        }
    }
}
