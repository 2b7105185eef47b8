using evdaro.Settings;
using System;
using System.Windows;

namespace evdaro.Application
{
    [Serializable]
    public class XmlSettings : BindableBase
    {
        private string filename;


        public void Save()
        {
            SaveToFile(filename);
        }

        public void SaveToFile(string filename)
        {
            try
            {
                var sw = new System.IO.StreamWriter(filename);
                var xmlSerializer = new System.Xml.Serialization.XmlSerializer(GetType());
                xmlSerializer.Serialize(sw, this);
                sw.Close();
            }
            catch (Exception e)
            {
                if (System.Diagnostics.Debugger.IsAttached)
                    throw e;
                MessageBox.Show("Error on serializing settings: \n" + e.Message);
            }
        }

        public static T LoadFromFile<T>(string filename) where T : XmlSettings
        {
            T settingsObj;
            System.IO.StreamReader sr = null;
            try
            {
                sr = new System.IO.StreamReader(filename);
                var xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(T));
                settingsObj = (T)xmlSerializer.Deserialize(sr);

            }
            catch (Exception)
            {
                settingsObj = (T)Activator.CreateInstance(typeof(T));
            }
            finally
            {
                if (sr != null)
                    sr.Close();
            }

            settingsObj.filename = filename;
            return settingsObj;
        }
    }
}
