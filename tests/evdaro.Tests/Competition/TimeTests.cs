/*
 * Tests the Time value, which counts ten-thousandths of a second (1:05.37 is 65.37 s, so 653700).
 * The tests cover parsing text, adding and subtracting, comparing, rounding to a precision and
 * formatting back to text. The casts at the end show that a Precision value is the number of
 * digits after the decimal point.
 */
using evdaro.Competition;
using Xunit;

namespace evdaro.Tests.Competition
{
    public class TimeTests
    {
        [Fact]
        public void ParsesComputesRoundsAndFormats()
        {
            // 65.37 s × 10000 = 653700; the static Parse with the same text and hundredths gives
            // the same raw number.
            var time = new Time("1:05.37", false);
            Assert.Equal(653700, time.Value);
            Assert.Equal(653700, Time.Parse("1:05.37", false, Precision.p1_100));

            // 2.5 s adds 25000 units, giving 678700; subtracting in the other order gives a
            // negative Value, -25000.
            var sum = time + new Time("2.5", false);
            Assert.Equal(678700, sum.Value);
            Assert.Equal(25000, sum.Subtract(time).Value);
            Assert.Equal(-25000, (time - sum).Value);
            Assert.True(sum > time);
            Assert.True(time < sum);

            var rounded = new Time(653750);
            // At hundredths one step is 100 units, so 653750 lies exactly halfway and Round
            // carries it up to 653800.
            rounded.Round(RoundingMode.Round, Precision.p1_100);
            Assert.Equal(653800, rounded.Value);

            Assert.Equal("1:05.37", time.ToString(Precision.p1_100, false));
            // At tenths, RoundingMode.Round turns .37 into .4; the hundredths form above keeps .37
            // as it is.
            Assert.Equal("1:05.4", time.ToString(Precision.p1_10, false, RoundingMode.Round));
            Assert.Equal("1:05.37", time.ToRuntime(Precision.p1_100));
            Assert.Equal("65.37", time.ToSecondsString(Precision.p1_100));
            Assert.Equal(2, (int)Precision.p1_100);
            Assert.Equal(4, (int)Precision.p1_10000);
        }

        /// <summary>
        /// Trim and RoundDown drop the units below hundredths. Round goes away from zero at the
        /// half, so -12350 becomes -12400. RoundUp moves toward the larger value, so -12301 becomes
        /// -12300, and an exact step is left unchanged.
        /// </summary>
        [Theory]
        [InlineData(RoundingMode.Trim, 12345, 12300)]
        [InlineData(RoundingMode.RoundDown, 12399, 12300)]
        [InlineData(RoundingMode.Round, 12350, 12400)]
        [InlineData(RoundingMode.Round, 12349, 12300)]
        [InlineData(RoundingMode.RoundUp, 12301, 12400)]
        [InlineData(RoundingMode.RoundUp, 12300, 12300)]
        [InlineData(RoundingMode.Round, -12350, -12400)]
        [InlineData(RoundingMode.RoundUp, -12301, -12300)]
        public void RoundsEachModeAtTheBoundary(RoundingMode mode, int value, int expected)
        {
            var time = new Time(value);
            time.Round(mode, Precision.p1_100);
            Assert.Equal(expected, time.Value);
        }

        [Fact]
        public void NegativeAndOverAnHourValues()
        {
            var negative = new Time("-1:30.5", false);
            // -(90.5 × 10000) = -905000; formatting at hundredths pads the fraction to .50.
            Assert.Equal(-905000, negative.Value);
            Assert.Equal("-1:30.50", negative.ToString(Precision.p1_100, false));

            // 1 h 2 min 3.4 s is 3723.4 s; the hour field is kept when formatting.
            var overAnHour = new Time("1:02:03.4", true);
            Assert.Equal(1, overAnHour.Hours);
            Assert.Equal("1:02:03.40", overAnHour.ToString(Precision.p1_100, false));
            // the packed form HHMMSSff at hundredths
            Assert.Equal(overAnHour.Value, Time.Parse("1020340", false, Precision.p1_100));
        }

        [Fact]
        public void InvalidTextCountsAsZeroForItsField()
        {
            Assert.Equal(0, new Time("abc", false).Value);
            Assert.Equal(0, new Time(null, false).Value);
            // The unreadable minutes field counts as 0 and the seconds field as 5 s, which gives
            // 50000; text that cannot be read at all, or null, gives 0.
            Assert.Equal(50000, new Time("x:5.", false).Value);
        }
    }
}
