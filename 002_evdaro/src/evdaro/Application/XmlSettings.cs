/*
 * Base for settings objects that are read from and written to XML files with XmlSerializer. The
 * runtime type is used, so properties of derived classes are written too. LoadFromFile records the
 * file name and attribute overrides on the object it returns, and Save writes back to that file
 * with the same overrides. SaveToFile writes to another path without changing the recorded name.
 * An object created with new has no file name, so Save on it fails inside SaveToFile's error
 * handling.
 */
using evdaro.Settings;
using System;
using System.Windows;
using System.Xml.Serialization;

namespace evdaro.Application
{
    [Serializable]
    public class XmlSettings : BindableBase
    {
        private string filename;
        private XmlAttributeOverrides overrides;

        /// <summary>
        /// The file the settings were loaded from and are saved to.
        /// </summary>
        [XmlIgnore]
        public string SettingsFilename => filename;

        public void Save()
        {
            SaveToFile(filename);
        }

        /// <summary>
        /// Errors are rethrown only when a debugger is attached; otherwise a Windows Forms message
        /// box shows them and the caller carries on.
        /// </summary>
        public void SaveToFile(string filename)
        {
            try
            {
                var sw = new System.IO.StreamWriter(filename);
                // The overrides recorded at load are used again, so elements are written under the
                // same names they were read from.
                var xmlSerializer = new System.Xml.Serialization.XmlSerializer(GetType(), overrides);
                xmlSerializer.Serialize(sw, this);
                sw.Close();
            }
            catch (Exception e)
            {
                if (System.Diagnostics.Debugger.IsAttached)
                    throw e;
                System.Windows.Forms.MessageBox.Show("Error on serializing settings: \n" + e.Message);
            }
        }

        public static T LoadFromFile<T>(string filename) where T : XmlSettings
        {
            return LoadFromFile<T>(filename, null);
        }

        /// <summary>
        /// Loads the settings with these serialization overrides (kept for saving); a missing or
        /// unreadable file gives new settings with their defaults.
        /// </summary>
        public static T LoadFromFile<T>(string filename, XmlAttributeOverrides overrides) where T : XmlSettings
        {
            T settingsObj;
            System.IO.StreamReader sr = null;
            try
            {
                sr = new System.IO.StreamReader(filename);
                var xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(T), overrides);
                settingsObj = (T)xmlSerializer.Deserialize(sr);

            }
            catch (Exception)
            {
                // Any failure, such as a missing file, bad XML or the wrong root element, yields a
                // new T from its parameterless constructor; Activator throws if T has none.
                settingsObj = (T)Activator.CreateInstance(typeof(T));
            }
            finally
            {
                if (sr != null)
                    sr.Close();
            }

            // Set on both paths, so defaults created after a failed read still save to the
            // requested file and create it.
            settingsObj.filename = filename;
            settingsObj.overrides = overrides;
            return settingsObj;
        }
    }
}
