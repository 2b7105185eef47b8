using System;
using System.Windows;
using System.Xml.Serialization;

namespace evdaro.Settings
{
    /// <summary>
    /// Program settings kept in an XML file: the saving and loading of
    /// <see cref="evdaro.Application.XmlSettings"/>, under the name the programs use.
    /// </summary>
    [Serializable]
    public class XMLSettings : evdaro.Application.XmlSettings
    {
        /// <summary>
        /// Loads the settings from the file; a missing or unreadable file gives the defaults. The
        /// start arguments are not read.
        /// </summary>
        public static T LoadFromFile<T>(string filename, StartupEventArgs e, XmlAttributeOverrides overrides) where T : XMLSettings
        {
            return LoadFromFile<T>(filename, overrides);
        }
    }
}
