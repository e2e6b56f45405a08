/*
 * Pairs a FiltersTemplate with a selection flag for list binding. Only Selected raises
 * PropertyChanged, and it does so on every set, even when the value is unchanged. Replacing
 * FiltersTemplate sends no notification.
 */
using System.ComponentModel;
using Fenlato.DSO.DotNet.SystemFramework;

namespace DSOGen3.UserControls
{
    public class MeasurementSignalSelectionModel : INotifyPropertyChanged
    {
        private bool _selected;

        public event PropertyChangedEventHandler PropertyChanged;

        public MeasurementSignalSelectionModel(FiltersTemplate ft, bool selected = false)
        {
            FiltersTemplate = ft;
            // This runs the notifying setter, but no handler can be attached yet, so the first
            // notification reaches no one.
            Selected = selected;
        }
        
        public FiltersTemplate FiltersTemplate { get; set; }

        public bool Selected
        {
            get { return _selected; }
            set
            {
                _selected = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("Selected"));
            }
        }
    }
}
