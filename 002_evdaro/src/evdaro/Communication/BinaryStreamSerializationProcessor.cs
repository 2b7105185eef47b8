using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace evdaro.Communication
{
    /// <summary>
    /// Objects as .NET binary serialization, each message a 4-byte length (little endian)
    /// followed by that many bytes. A message that does not deserialize raises
    /// DeserializationException and the next one is read; a length that cannot be right means the
    /// stream is out of step, and what was received so far is dropped.
    /// </summary>
    public class BinaryStreamSerializationProcessor
    {
        /// <summary>Largest message accepted (64 MB).</summary>
        public const int MaximumMessageLength = 64 * 1024 * 1024;

        private readonly CommunicationSettings settings;
        private readonly MemoryStream received = new MemoryStream();

        public event EventHandler<DeserializationExceptionEventArgs> DeserializationException;

        public BinaryStreamSerializationProcessor(CommunicationSettings settings)
        {
            this.settings = settings;
        }

        public byte[] GetSerializedObject(object obj)
        {
            using (var stream = new MemoryStream())
            {
                stream.Write(new byte[4], 0, 4);
                new BinaryFormatter().Serialize(stream, obj);
                byte[] bytes = stream.ToArray();
                BitConverter.GetBytes(bytes.Length - 4).CopyTo(bytes, 0);
                return bytes;
            }
        }

        public IEnumerable<object> ProcessBytesIn(byte[] bytes, int count)
        {
            received.Position = received.Length;
            received.Write(bytes, 0, count);

            var objects = new List<object>();
            byte[] data = received.GetBuffer();
            int length = (int)received.Length;
            int position = 0;
            while (length - position >= 4)
            {
                int messageLength = BitConverter.ToInt32(data, position);
                if (messageLength <= 0 || messageLength > MaximumMessageLength)
                {
                    OnDeserializationException(new InvalidDataException("Message length " + messageLength + " out of range; received data dropped."));
                    position = length;
                    break;
                }
                if (length - position - 4 < messageLength)
                    break;
                try
                {
                    using (var stream = new MemoryStream(data, position + 4, messageLength, false))
                    {
                        objects.Add(new BinaryFormatter().Deserialize(stream));
                    }
                }
                catch (Exception ex)
                {
                    OnDeserializationException(ex);
                }
                position += 4 + messageLength;
            }

            // Keep the unread rest.
            byte[] rest = new byte[length - position];
            Array.Copy(data, position, rest, 0, rest.Length);
            received.SetLength(0);
            received.Write(rest, 0, rest.Length);
            return objects;
        }

        private void OnDeserializationException(Exception ex)
        {
            DeserializationException?.Invoke(this, new DeserializationExceptionEventArgs { Exception = ex });
        }
    }
}
