using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;

namespace evdaro.Communication
{
    /// <summary>
    /// Objects as JSON with their .NET type names ($type). Each message is sent as one line
    /// (line begin + JSON + line end); on receipt a message is a whole JSON object or array,
    /// found by its brackets, so text between messages and line breaks inside one do not matter.
    /// Each received message passes the _convertJsonActions in turn before it is read. A message
    /// that does not read raises DeserializationException and the next one is read.
    /// </summary>
    public class JsonStreamSerializationProcessor
    {
        /// <summary>Fixes applied to every received JSON text, shared by all ports.</summary>
        public static List<Func<string, string>> _convertJsonActions = new List<Func<string, string>>();

        private static readonly JsonSerializerSettings jsonSettings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto
        };

        private readonly CommunicationSettings settings;
        private readonly Decoder decoder;
        private readonly StringBuilder buffer = new StringBuilder();
        // Scan state of the message being read, kept between reads.
        private int depth;
        private bool inString;
        private bool escaped;
        private int scanned;

        public event EventHandler<DeserializationExceptionEventArgs> DeserializationException;

        public JsonStreamSerializationProcessor(CommunicationSettings settings)
        {
            this.settings = settings;
            decoder = settings.encodingParsed.GetDecoder();
        }

        public byte[] GetSerializedObject(object obj)
        {
            string json = JsonConvert.SerializeObject(obj, typeof(object), jsonSettings);
            return settings.encodingParsed.GetBytes(settings.lineBeginParsed + json + settings.lineEndParsed);
        }

        public IEnumerable<object> GetMessageObjects(byte[] bytes, int count)
        {
            var chars = new char[decoder.GetCharCount(bytes, 0, count)];
            decoder.GetChars(bytes, 0, count, chars, 0);
            buffer.Append(chars);

            var objects = new List<object>();
            while (scanned < buffer.Length)
            {
                char c = buffer[scanned];
                if (depth == 0)
                {
                    // Outside a message: skip up to its first bracket.
                    if (c == '{' || c == '[')
                    {
                        buffer.Remove(0, scanned);
                        scanned = 0;
                        depth = 1;
                    }
                    scanned++;
                    continue;
                }
                scanned++;
                if (inString)
                {
                    if (escaped)
                        escaped = false;
                    else if (c == '\\')
                        escaped = true;
                    else if (c == '"')
                        inString = false;
                }
                else if (c == '"')
                    inString = true;
                else if (c == '{' || c == '[')
                    depth++;
                else if ((c == '}' || c == ']') && --depth == 0)
                {
                    string json = buffer.ToString(0, scanned);
                    buffer.Remove(0, scanned);
                    scanned = 0;
                    try
                    {
                        foreach (var convert in _convertJsonActions)
                            json = convert(json);
                        objects.Add(JsonConvert.DeserializeObject(json, typeof(object), jsonSettings));
                    }
                    catch (Exception ex)
                    {
                        DeserializationException?.Invoke(this, new DeserializationExceptionEventArgs { Exception = ex });
                    }
                }
            }
            if (depth == 0)
            {
                buffer.Clear();
                scanned = 0;
            }
            return objects;
        }
    }
}
