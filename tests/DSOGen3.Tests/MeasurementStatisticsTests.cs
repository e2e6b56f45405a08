/*
 * Feeds worked readings into the measurement statistics and checks min, max, mean, population
 * deviation, their reset on clearing, and which field the average uses.
 */
using System;
using DSOGen3.Measurements;
using DSOGen3.Sections;
using Fenlato.DSO.DotNet.SystemFramework;
using Xunit;

namespace DSOGen3.Tests
{
    // The measurement table's running statistics, fed as ApplyMeasurement feeds them: each new
    // result is a MeasurementItemTypeValue whose copy is added to the stored entry's ValuesHistory.
    public class MeasurementStatisticsTests
    {
        private static void Feed(SignalMeasurement signalMeasurement, double displayValue)
        {
            var itemValue = new MeasurementItemTypeValue()
            {
                Value = displayValue,
                DisplayValue = displayValue,
                Max = displayValue,
                Min = displayValue,
                StandardDeviation = displayValue,
                Average = displayValue
            };
            // The first reading becomes the stored entry under the default key; later readings
            // reach it only as copies appended to its history.
            if (!signalMeasurement.Values.ContainsKey(default))
            {
                signalMeasurement.Values.Add(default, itemValue);
            }
            signalMeasurement.Values[default].ValuesHistory.Add(new MeasurementItemTypeValue(itemValue));
        }

        [Fact]
        public void RunningMinMaxAverageAndPopulationDeviation()
        {
            var signalMeasurement = new SignalMeasurement();
            Feed(signalMeasurement, 2);
            // Later feeds are checked on this same object, so its statistics must update in place.
            MeasurementItemTypeValue stored = signalMeasurement.Values[default];
            // With one reading the deviation is -1, not 0.
            Assert.Equal((2.0, 2.0, 2.0, -1.0), (stored.Min, stored.Max, stored.Average, stored.StandardDeviation));

            Feed(signalMeasurement, 1);
            Feed(signalMeasurement, 3);
            Assert.Equal((1.0, 3.0, 2.0), (stored.Min, stored.Max, stored.Average));
            // Readings 2, 1 and 3 have mean 2 and squared deviations 0, 1 and 1, so the population
            // deviation is sqrt(2/3) ≈ 0.8165, checked to 12 decimals.
            Assert.Equal(Math.Sqrt(2.0 / 3.0), stored.StandardDeviation, 12);
        }

        [Fact]
        public void EmptyingTheItemsResetsTheStatistics()
        {
            var data = new MeasurementItemData();
            data.MeasurementItems.Add(new MeasurementItem() { DisplayValue = new[] { 2.0 } });
            data.MeasurementItems.Add(new MeasurementItem() { DisplayValue = new[] { 4.0 } });
            data.MeasurementItems.Clear();
            // Clearing puts Min and Max back to double.MaxValue and double.MinValue, not to the
            // values of the removed items.
            Assert.Equal((double.MaxValue, double.MinValue), (data.Min, data.Max));
        }

        [Fact]
        public void AverageOfOneReadingIsItsDisplayValue()
        {
            var itemValue = new MeasurementItemTypeValue() { Value = 0.002, DisplayValue = 2 };
            itemValue.ValuesHistory.Add(new MeasurementItemTypeValue(itemValue));
            // The average follows DisplayValue, 2, not the raw Value of 0.002.
            Assert.Equal(2.0, itemValue.Average);
        }
    }
}
