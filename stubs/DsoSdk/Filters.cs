// Stand-in for the oscilloscope SDK's filter templates and parameters; a filter passes its input through.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;

namespace Fenlato.DSO.DotNet.SystemFramework
{
    public class BaseFilterParams : Bindable
    {
        private Dictionary<string, object> applied;

        public BaseFilterParams()
        {
            Color = Brushes.White;
            applied = Snapshot();
            PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName != nameof(ParamsChanged))
                {
                    ParamsChanged = true;
                }
            };
        }

        public Brush Color { get => Get<Brush>(); set => Set(value); }
        public bool ParamsChanged { get => Get<bool>(); private set => Set(value); }
        internal bool IsDirty { get; set; }

        public static BaseFilterParams CreateInstance(Filter filter, DeviceConfiguration config, int channel)
        {
            switch (filter)
            {
                case Filter.CTLE:
                    return new CtleParams();
                case Filter.FFE:
                    return new FFEParams();
                case Filter.DFE:
                    return new DFEParams();
                default:
                    return new BaseFilterParams();
            }
        }

        public void ApplyChanges()
        {
            applied = Snapshot();
            ParamsChanged = false;
            IsDirty = true;
        }

        public void ResetChanges()
        {
            Restore(applied);
            ParamsChanged = false;
        }

        public void SetDirty()
        {
            IsDirty = true;
        }

        public bool isValid()
        {
            return true;
        }

        public bool preserveNoiseSuccessful()
        {
            return true;
        }
    }

    public class CtleParams : BaseFilterParams
    {
        public CtleType Type { get => Get<CtleType>(); set => Set(value); }
        public double CtleGain { get => Get<double>(); set => Set(value); }
        public int CtleGain2 { get => Get<int>(); set => Set(value); }
        public double CtleZero1 { get => Get<double>(); set => Set(value); }
        public double CtlePole1 { get => Get<double>(); set => Set(value); }
        public double CtleZero2 { get => Get<double>(); set => Set(value); }
        public double CtlePole2 { get => Get<double>(); set => Set(value); }
        public double Amplifier { get => Get<double>(); set => Set(value); }
    }

    public class FFEParams : BaseFilterParams
    {
        public ObservableCollection<double> Taps { get; } = new ObservableCollection<double>();
        public int NumberOfTaps { get => Get(1); set => Set(value); }
        public int MainTap { get => Get<int>(); set => Set(value); }
        public bool ManualTaps { get => Get<bool>(); set => Set(value); }
        public bool UseTDECQEqualizer { get => Get<bool>(); set => Set(value); }
    }

    public class DFEParams : BaseFilterParams
    {
        public ObservableCollection<double> Taps { get; } = new ObservableCollection<double>();
        public int NumberOfTaps { get => Get(1); set => Set(value); }
        public bool IsManual { get => Get<bool>(); set => Set(value); }
    }

    public class FiltersTemplate : Bindable
    {
        private bool isAligned;

        public FiltersTemplate(Filter filter, BaseFilterParams filterParameters, string id)
        {
            FilterType = filter;
            FilterParameters = filterParameters;
            Id = id;
            Name = filter.ToString();
            NeedsPrepare = NeedsSignalToPrepare;
        }

        internal FiltersTemplate(string name, string id)
        {
            FilterParameters = new BaseFilterParams();
            Id = id;
            Name = name;
        }

        public string Id { get; }
        public string Name { get; }
        public string FullPathName => Parent == null ? Name : Parent.FullPathName + "\\" + Name;
        public Filter FilterType { get; }
        public BaseFilterParams FilterParameters { get => Get<BaseFilterParams>(); set => Set(value); }
        public FiltersTemplate Parent { get; private set; }
        public ObservableCollection<FiltersTemplate> Children { get; } = new ObservableCollection<FiltersTemplate>();
        public bool NeedsPrepare { get => Get<bool>(); private set => Set(value); }

        // Equalizer taps are worked out from a captured signal unless they are set by hand.
        public bool NeedsSignalToPrepare => (FilterParameters as FFEParams)?.ManualTaps == false || (FilterParameters as DFEParams)?.IsManual == false;

        public void AddChild(FiltersTemplate child)
        {
            child.Parent = this;
            Children.Add(child);
        }

        public FiltersTemplate FindById(string id)
        {
            return Id == id ? this : Children.Select(c => c.FindById(id)).FirstOrDefault(c => c != null);
        }

        public FiltersTemplate FindRootTemplate()
        {
            return Parent == null ? this : Parent.FindRootTemplate();
        }

        // Taps are not worked out; preparing only clears the pending state.
        public void Prepare(SignalData input)
        {
            FilterParameters.IsDirty = false;
            NeedsPrepare = false;
        }

        public void SetIsAligned(bool aligned)
        {
            isAligned = aligned;
        }

        // A pass-through equalizer: a single 1 at the main tap.
        public void UpdateTaps()
        {
            FFEParams ffe = FilterParameters as FFEParams;
            DFEParams dfe = FilterParameters as DFEParams;
            ObservableCollection<double> taps = ffe?.Taps ?? dfe?.Taps;
            if (taps == null)
            {
                return;
            }
            int count = ffe?.NumberOfTaps ?? dfe.NumberOfTaps;
            int main = ffe?.MainTap ?? -1;
            taps.Clear();
            for (int i = 0; i < count; i++)
            {
                taps.Add(i == main ? 1 : 0);
            }
        }
    }
}
