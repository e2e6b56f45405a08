/*
 * Pins Common's number helpers to worked cases.
 */
using DSOGen3;
using Xunit;

namespace DSOGen3.Tests
{
    // The number rules the horizontal settings and the input-frequency boxes use.
    public class CommonNumberRulesTests
    {
        [Theory]
        [InlineData(5, 4)]
        [InlineData(6, 8)]
        [InlineData(-3, 1)]
        public void AccumulatedWaveformsGoToTheNearestPowerOfTwo(int value, int expected)
        {
            Assert.Equal(expected, Common.ToNearestPowerOfTwo(value));
        }

        /// <summary>
        /// 13/8 = 1.625 rounds to 2, giving 16; 11.9/8 = 1.4875 rounds to 1, giving 8; 3/8 = 0.375
        /// would round to 0, but the result is 8.
        /// </summary>
        [Theory]
        [InlineData(8, 13, 16)]
        [InlineData(8, 11.9, 8)]
        [InlineData(8, 3, 8)]
        public void SampleCountsRoundToAMultipleOfThePatternAndNeverToZero(int multipleOf, double value, int expected)
        {
            Assert.Equal(expected, Common.RoundValue(multipleOf, value));
        }

        /// <summary>
        /// The divisor 50 is 53.125 × 1000 / 1062.5, and reading the text back must give 1062.5
        /// exactly.
        /// </summary>
        [Fact]
        public void InputFrequencyTextRoundTrips()
        {
            string text = Common.ConvertInputFreqToString(1062.5, 53.125);

            Assert.Equal("Rate/50", text);
            Assert.Equal(1062.5, Common.GetInputFreqFromString(text, 53.125));
        }
    }
}
