using System.Linq;
using System.Text;
using evdaro.Communication;
using Xunit;

namespace evdaro.Tests.Communication
{
    public class FramingTests
    {
        /// <summary>
        /// The processor keeps unfinished bytes between calls, so successive calls continue one
        /// stream.
        /// </summary>
        private static string[] Lines(LineStreamProcessor processor, byte[] bytes)
        {
            return processor.Process(bytes, bytes.Length).Select(l => l.Line).ToArray();
        }

        [Fact]
        public void LinesAreCutAtLineEndAcrossAndWithinReads()
        {
            var settings = new CommunicationSettings();
            var processor = new LineStreamProcessor(settings);
            // The default line end is CRLF, and "thr" is held back until its end arrives.
            Assert.Equal(new[] { "one", "two" }, Lines(processor, Encoding.UTF8.GetBytes("one\r\ntwo\r\nthr")));
            // A lone CR is not a line end, so "three" is still pending.
            Assert.Empty(Lines(processor, Encoding.UTF8.GetBytes("ee\r")));
            // The LF completes "three", and the following CRLF gives an empty line.
            Assert.Equal(new[] { "three", "" }, Lines(processor, Encoding.UTF8.GetBytes("\n\r\n")));
        }

        [Fact]
        public void TextBeforeLineBeginIsDroppedAndABeginSplitOverReadsIsFound()
        {
            var settings = new CommunicationSettings { LineBegin = "<ESC>B", LineEnd = "<CR>" };
            var processor = new LineStreamProcessor(settings);
            // "noise" comes before any line begin and is dropped. The ESC is kept because it may
            // start the begin marker.
            Assert.Empty(Lines(processor, Encoding.ASCII.GetBytes("noise\u001b")));
            // The "B" completes the begin marker split over the two reads. "junk" lies between a
            // line end and the next begin, so it is dropped.
            Assert.Equal(new[] { "12.34", "x" }, Lines(processor, Encoding.ASCII.GetBytes("B12.34\rjunk\u001bBx\r")));
        }

        [Fact]
        public void ACharacterSplitOverTwoReadsIsDecodedWhole()
        {
            var processor = new LineStreamProcessor(new CommunicationSettings());
            byte[] bytes = Encoding.UTF8.GetBytes("Zürich\r\n");
            // "ü" takes two bytes in UTF-8, so these two bytes are "Z" and half of "ü"; nothing
            // may be decoded yet.
            Assert.Empty(Lines(processor, bytes.Take(2).ToArray()));
            Assert.Equal(new[] { "Zürich" }, Lines(processor, bytes.Skip(2).ToArray()));
        }

        [Fact]
        public void WithoutLineEndEachReadIsALine()
        {
            // With an empty LineEnd, each read is returned as one line as it stands.
            var processor = new LineStreamProcessor(new CommunicationSettings { LineEnd = "" });
            Assert.Equal(new[] { "C0 12:00:01.123" }, Lines(processor, Encoding.UTF8.GetBytes("C0 12:00:01.123")));
        }

        [Fact]
        public void JsonMessagesAreFoundByTheirBracketsWhateverTheReads()
        {
            var settings = new CommunicationSettings();
            var processor = new JsonStreamSerializationProcessor(settings);
            // Brackets and a quote inside a string value must not be counted as message brackets.
            byte[] one = processor.GetSerializedObject(new Packet { Text = "a}\"{", Number = 1 });
            byte[] two = processor.GetSerializedObject(new Packet { Text = "b", Number = 2 });
            byte[] all = one.Concat(two).ToArray();

            // Five bytes do not complete a message; the rest, fed in the next call, yields both
            // messages.
            Assert.Empty(processor.GetMessageObjects(all, 5));
            var objects = processor.GetMessageObjects(all.Skip(5).ToArray(), all.Length - 5).Cast<Packet>().ToList();
            Assert.Equal(new[] { "a}\"{", "b" }, objects.Select(p => p.Text));
        }

        [Fact]
        public void BinaryMessageSplitOverReadsAndAnImpossibleLengthDropsTheStream()
        {
            var settings = new CommunicationSettings();
            var processor = new BinaryStreamSerializationProcessor(settings);
            int errors = 0;
            processor.DeserializationException += (o, e) => errors++;
            byte[] message = processor.GetSerializedObject(new Packet { Text = "split" });

            // The message arrives as 3 bytes, then 10, then the remaining bytes from offset 13 on.
            Assert.Empty(processor.ProcessBytesIn(message, 3));
            Assert.Empty(processor.ProcessBytesIn(message.Skip(3).ToArray(), 10));
            Assert.Equal("split", ((Packet)processor.ProcessBytesIn(message.Skip(13).ToArray(), message.Length - 13).Single()).Text);

            Assert.Empty(processor.ProcessBytesIn(new byte[] { 0xff, 0xff, 0xff, 0xff, 1, 2 }, 6));
            // These bytes cannot form a valid message, so nothing is returned and exactly one
            // error is raised.
            Assert.Equal(1, errors);
            // A whole message parses afterwards, so the bad bytes were discarded rather than kept
            // in the buffer.
            Assert.Single(processor.ProcessBytesIn(message, message.Length));
        }

        [Fact]
        public void ControlCharacterNamesAreParsed()
        {
            var settings = new CommunicationSettings { LineBegin = "<STX>", LineEnd = "<CR><LF>" };
            Assert.Equal("\u0002", settings.lineBeginParsed);
            Assert.Equal("\r\n", settings.lineEndParsed);
            // Names that are not known, such as <X>, are kept as written.
            Assert.Equal("<X>\u0004", CommunicationSettings.ParseControlCharacters("<X><EOT>"));
        }
    }
}
