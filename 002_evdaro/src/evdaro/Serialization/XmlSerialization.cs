using System.IO;
using System.Xml.Serialization;

namespace evdaro.Serialization
{
    /// <summary>
    /// Writes objects to XML files and reads them back (XmlSerializer).
    /// </summary>
    public static class XmlSerialization
    {
        /// <summary>Writes the object, as its runtime type, to the file.</summary>
        public static void ToXml(object obj, string filename)
        {
            var serializer = new XmlSerializer(obj.GetType());
            using (var stream = File.Create(filename))
                serializer.Serialize(stream, obj);
        }

        public static T FromXml<T>(string filename)
        {
            var serializer = new XmlSerializer(typeof(T));
            using (var stream = File.OpenRead(filename))
                return (T)serializer.Deserialize(stream);
        }
    }
}
