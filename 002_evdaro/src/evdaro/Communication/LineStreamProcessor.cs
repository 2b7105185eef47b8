using System;
using System.Collections.Generic;
using System.Text;

namespace evdaro.Communication
{
    /// <summary>
    /// Cuts a byte stream into text lines: the bytes are decoded with the settings' encoding (a
    /// character split over two reads is kept for the next), a line starts after the line begin
    /// (text before it is dropped; with no line begin every character belongs to a line) and ends
    /// before the line end. With no line end, whatever a read brings is one line.
    /// </summary>
    public class LineStreamProcessor
    {
        private readonly CommunicationSettings settings;
        private readonly Decoder decoder;
        private string buffer = "";

        public LineStreamProcessor(CommunicationSettings settings)
        {
            this.settings = settings;
            decoder = settings.encodingParsed.GetDecoder();
        }

        public IEnumerable<LineReceivedEventArgs> Process(byte[] bytes, int count)
        {
            var chars = new char[decoder.GetCharCount(bytes, 0, count)];
            decoder.GetChars(bytes, 0, count, chars, 0);
            buffer += new string(chars);

            string begin = settings.lineBeginParsed;
            string end = settings.lineEndParsed;
            var lines = new List<LineReceivedEventArgs>();
            while (buffer.Length > 0)
            {
                int start = 0;
                if (begin.Length > 0)
                {
                    int b = buffer.IndexOf(begin, StringComparison.Ordinal);
                    if (b < 0)
                    {
                        // Keep only what may be the first part of a line begin.
                        if (buffer.Length >= begin.Length)
                            buffer = buffer.Substring(buffer.Length - (begin.Length - 1));
                        break;
                    }
                    buffer = buffer.Substring(b);
                    start = begin.Length;
                }
                if (end.Length == 0)
                {
                    if (buffer.Length > start)
                        lines.Add(new LineReceivedEventArgs { Line = buffer.Substring(start) });
                    buffer = "";
                    break;
                }
                int e = buffer.IndexOf(end, start, StringComparison.Ordinal);
                if (e < 0)
                    break;
                lines.Add(new LineReceivedEventArgs { Line = buffer.Substring(start, e - start) });
                buffer = buffer.Substring(e + end.Length);
            }
            return lines;
        }
    }
}
