/*
 * Renders Scriban templates through ScribanContext to check its custom functions, including their
 * edge cases and how syntax and unknown-function errors are reported. Render lets a test add
 * variables first and fails with the error messages if the template has any.
 */
using System;
using evdaro.Scriban;
using Xunit;

namespace evdaro.Tests.Scriban
{
    public class ScribanTests
    {
        private static string Render(string template, Action<ScribanContext> setup = null)
        {
            var context = new ScribanContext();
            setup?.Invoke(context);
            var t = context.GetTemplate(template);
            // The error messages become the failure text, so a broken template shows why.
            Assert.False(t.HasErrors, t.ErrorMessages);
            return t.Render();
        }

        [Fact]
        public void RendersTemplateWithCustomFunctions()
        {
            string text = Render(
                "{{ TrimPad (string.RemoveAccents rider) 8 }}|{{ FormatRaceResult runtime 'mm:ss.kk' }}|{{ numbers.GetOrdinal rank }}|{{ math.trim 3.789 2 }}|{{ array.count riders }}",
                c =>
                {
                    // RemoveAccents turns "Müller" into "Muller", and TrimPad pads it to 8
                    // characters with '#', giving "Muller##".
                    c.Add("rider", "Müller");
                    // 65.45 s formatted as mm:ss.kk gives 01:05.45.
                    c.Add("runtime", TimeSpan.FromSeconds(65.45));
                    c.Add("rank", 2);
                    c.Add("riders", new[] { new System.Dynamic.ExpandoObject(), new System.Dynamic.ExpandoObject() });
                });
            // math.trim cuts 3.789 to 3.78 rather than rounding it.
            Assert.Equal("Muller##|01:05.45|2nd|3.78|2", text);
        }

        [Fact]
        public void SyntaxAndRuntimeErrorsAreReported()
        {
            var context = new ScribanContext();
            var syntax = context.GetTemplate("{{ if }}");
            Assert.True(syntax.HasErrors);
            Assert.False(string.IsNullOrEmpty(syntax.ErrorMessages));

            // An unknown function is reported when the template is taken, before any rendering.
            var missing = context.GetTemplate("{{ no_such_function 1 }}");
            Assert.True(missing.HasErrors);
            Assert.False(string.IsNullOrEmpty(missing.ErrorMessages));
        }

        /// <summary>
        /// TrimPad also cuts longer text. GetOrdinal gives "" for 0 and "th" for 11, 13 and 112.
        /// math.trim goes toward zero. A comma decimal reads as a point. A negative race result
        /// renders empty, while text renders 00:00. A null timespan counts as zero. Format follows
        /// the culture given. Out-of-range positions give null or only the elements present.
        /// </summary>
        [Theory]
        [InlineData("{{ TrimPad 'abcdefgh' 4 }}", "abcd")]
        [InlineData("{{ numbers.GetOrdinal 0 }}|{{ numbers.GetOrdinal 11 }}|{{ numbers.GetOrdinal 13 }}|{{ numbers.GetOrdinal 21 }}|{{ numbers.GetOrdinal 112 }}", "|11th|13th|21st|112th")]
        [InlineData("{{ math.trim (-3.789) 2 }}|{{ math.trim 7.9 }}|{{ math.trim 5 2 }}", "-3.78|7|5")]
        [InlineData("{{ ToNumber '62,5' }}|{{ ToSeconds '1:02.5' }}", "62.5|62.5")]
        [InlineData("{{ FormatRaceResult 62.5 'mm:ss.kk' }}|{{ FormatRaceResult 3723 'HH:mm:ss' }}|{{ FormatRaceResult 5 'mm:ss' }}", "01:02.50|1:02:03|00:05")]
        [InlineData("{{ FormatRaceResult (-5) 'mm:ss' }}|{{ FormatRaceResult 'abc' 'mm:ss' }}", "|00:00")]
        [InlineData("{{ timespan.FormatRuntime (timespan.ParseRuntime '1:02,5') 2 }}|{{ timespan.add null (timespan.ParseRuntime '0:05.0') }}|{{ timespan.subtract null (timespan.ParseRuntime '0:05.0') }}", "1:02.50|00:00:05|-00:00:05")]
        [InlineData("{{ datetime.format (date.parse '2024-05-01 14:03:09') 'HH:mm:ss' }}|{{ Format 2.5 '0.00' 'en-US' }}|{{ Format 2.5 '0.00' 'de-DE' }}", "14:03:09|2.50|2,50")]
        [InlineData("{{ x = array.GetAtPosition riders 3 }}{{ x == null }}|{{ array.take riders 1 5 | array.size }}", "true|1")]
        public void FunctionEdgeCases(string template, string expected)
        {
            // Every case gets the same two-element riders array, so position 3 is out of range and
            // take 1 5 yields one element.
            Assert.Equal(expected, Render(template, c => c.Add("riders", new[] { new System.Dynamic.ExpandoObject(), new System.Dynamic.ExpandoObject() })));
        }
    }
}
