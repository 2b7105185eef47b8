/*
 * Maps the product list XML. Each Product element's attributes fill an OnlineVersion, with nested
 * OlderVersion entries, and the comparison methods rank an entry against the installed version.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SoftwareUpdate
{
    public class OnlineVersions
    {
        public List<OnlineVersion> Products { get; set; }

    }

    [XmlType("Product")]
    public class OnlineVersion
    {
        [XmlAttribute]
        public string ProductId { get; set; }

        [XmlAttribute("Version")]
        public string VersionString { get; set; }

        /// <summary>
        /// Parsed anew on every read, so a missing or malformed Version attribute throws here,
        /// including while the list is being sorted.
        /// </summary>
        public System.Version Version
        {
            get
            {
                return new System.Version(VersionString);
            }
        }

        [XmlAttribute]
        public SoftwareTypes Type { get; set; }

        [XmlAttribute]
        public string ChangelogUrl { get; set; }

        [XmlAttribute]
        public string Url { get; set; }

        public List<OlderVersion> OlderVersions { get; set; }

        /// <summary>
        /// Uses System.Version ordering by component, so 1.10 is newer than 1.9, and a null current
        /// version counts as older than any entry.
        /// </summary>
        internal bool IsNewerThan(System.Version currentVersion)
        {
            return Version > currentVersion;
        }

        internal bool IsOlderThan(System.Version currentVersion)
        {
            return Version < currentVersion;
        }
    }

    [XmlType("OlderVersion")]
    public class OlderVersion
    {
        [XmlAttribute("Version")]
        public string VersionString { get; set; }

        public System.Version Version
        {
            get
            {
                return new System.Version(VersionString);
            }
        }

        [XmlAttribute]
        public string Url { get; set; }
    }
}
