/*
 * Keeps running statistics over an observable list of measurement items. A handler on the list's
 * CollectionChanged event recomputes Min, Max, StDev and Avg after each change. The
 * MeasurementItems setter moves that handler to any replacement list.
 */
using System.Linq;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using Fenlato.DSO.DotNet.SystemFramework;
using System;

namespace DSOGen3.Measurements
{
    public class MeasurementItemData
    {
        private double _stDev = 0;
        private double _avg = 0;

        private ObservableCollection<MeasurementItem> _measurementItems = new ObservableCollection<MeasurementItem>();

        /// <summary>
        /// Extreme starting values, also restored when the list empties; they stay in place until
        /// the first item arrives.
        /// </summary>
        private double _min = double.MaxValue;
        private double _max = double.MinValue;

        public MeasurementItemData()
        {
            _measurementItems.CollectionChanged += MeasurementItems_CollectionChanged;
        }

        private double Average()
        {
            // Sums every entry of every item's DisplayValue but divides by the item count; items
            // [2] and [4] give 6 / 2 = 3.
            return (_measurementItems.SelectMany((v) => v.DisplayValue).Sum() / _measurementItems.Count);
        }

        private double StandardDeviation()
        {
            var mean = Average();
            double sumOfSquaresOfDifferences = 0;
            foreach (MeasurementItem val in _measurementItems)
            {
                // Only the first DisplayValue entry of each item is used, and the sum is divided
                // by N, not N - 1; for [2] and [4] with mean 3 this gives sqrt(2 / 2) = 1.
                sumOfSquaresOfDifferences += Math.Pow((mean - val.DisplayValue[0]), 2);
            }

            return Math.Sqrt((sumOfSquaresOfDifferences / _measurementItems.Count));
        }

        /// <summary>
        /// Runs on every collection change and reads only the last item, so Min and Max assume
        /// items are appended at the end. Removals do not recompute them; emptying the collection
        /// resets every statistic to its starting value.
        /// </summary>
        private void MeasurementItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_measurementItems.Count == 0)
            {
                Min = double.MaxValue;
                Max = double.MinValue;
                StDev = 0;
                Avg = 0;
                return;
            }
            // Min and Max read the last entry of the last item's DisplayValue, while the other
            // statistics read the first or all entries.
            Min = _measurementItems.Count == 1 ? (_measurementItems.Last<MeasurementItem>().DisplayValue).Last() : Math.Min(Min, (_measurementItems.Last<MeasurementItem>().DisplayValue).Last());
            Max = _measurementItems.Count == 1 ? (_measurementItems.Last<MeasurementItem>().DisplayValue).Last() : Math.Max(Max, (_measurementItems.Last<MeasurementItem>().DisplayValue).Last());
            // A single item yields -1 for StDev and Avg instead of a computed value.
            StDev = _measurementItems.Count == 1 ? -1 : StandardDeviation();
            Avg = _measurementItems.Count == 1 ? -1 : Average();
        }

        public double Max
        {
            get { return _max; }
            set { _max = value; }
        }

        public double Min
        {
            get { return _min; }
            set { _min = value; }
        }

        public double StDev
        {
            get { return _stDev; }
            set { _stDev = value; }
        }
        public double Avg
        {
            get { return _avg; }
            set { _avg = value; }
        }

        public ObservableCollection<MeasurementItem> MeasurementItems
        {
            get { return _measurementItems; }
            set
            {
                // The change handler moves to the new collection, so its items feed the statistics.
                _measurementItems.CollectionChanged -= MeasurementItems_CollectionChanged;
                // Assigning raises no CollectionChanged, so the statistics keep their old values
                // until the new list changes.
                _measurementItems = value;
                _measurementItems.CollectionChanged += MeasurementItems_CollectionChanged;
            }
        }
    }
}
