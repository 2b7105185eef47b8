using System.Reflection;

namespace SoftwareUpdate
{
    /// <summary>
    /// Defines the type of software version.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public enum SoftwareTypes
    {
        /// <summary>
        /// The software version is a standard version.
        /// </summary>
        Standard,

        /// <summary>
        /// The software version is a Beta version.
        /// </summary>
        Beta
    }
}
