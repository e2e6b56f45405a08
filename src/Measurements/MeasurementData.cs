/*
 * Holds the graphic items to draw alongside a dictionary of per-type measurement data; both are
 * plain read/write properties with no checks.
 */
using Fenlato.DSO.DotNet.SystemFramework;
using System.Collections.Generic;

namespace DSOGen3.Measurements
{
    public class MeasurementData
    {
        private MeasurementGraphicItem[] _graphics;

        /// <summary>
        /// Starts empty, so lookups and adds work before any assignment.
        /// </summary>
        private Dictionary<MeasurementItemType, MeasurementItemData> _measurementsValues = new Dictionary<MeasurementItemType, MeasurementItemData>();

        public MeasurementGraphicItem[] Graphics
        {
            get { return _graphics; }
            set { _graphics = value; }
        }

        public Dictionary<MeasurementItemType, MeasurementItemData> MeasurementsValues
        {

            get { return _measurementsValues; }
            set { _measurementsValues = value; }
        }

    }
}
