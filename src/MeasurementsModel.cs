/*
 * Keeps the measurements shown for one model in an observable collection that starts empty, plus a
 * static list of selected measurement controls.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DSOGen3.Sections;

namespace DSOGen3
{
    public class MeasurementsModel
    {
        private ObservableCollection<MeasurementDetailModel> _displayedMeasurements;
        public ObservableCollection<MeasurementDetailModel> DisplayedMeasurements
        {
            get
            {
                return _displayedMeasurements;
            }
            set
            {
                _displayedMeasurements = value;
            }
        }

        public MeasurementsModel()
        {
            DisplayedMeasurements = new ObservableCollection<MeasurementDetailModel>();
        }

        /// <summary>
        /// Static, so the list is shared by every MeasurementsModel and is not reset when a new one
        /// is created.
        /// </summary>
        public static List<UCMeasurement> SelectedMeasurements = new List<UCMeasurement>();
    }
}
