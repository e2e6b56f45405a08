// Stand-in for the oscilloscope SDK's change notification: a property store that raises PropertyChanged.
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Fenlato.DSO.DotNet.SystemFramework
{
    public abstract class Bindable : INotifyPropertyChanged
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public event PropertyChangedEventHandler PropertyChanged;

        protected T Get<T>(T fallback = default, [CallerMemberName] string name = null)
        {
            object value;
            lock (values)
            {
                return values.TryGetValue(name, out value) ? (T)value : fallback;
            }
        }

        protected void Set<T>(T value, [CallerMemberName] string name = null)
        {
            lock (values)
            {
                values[name] = value;
            }
            Raise(name);
        }

        protected Dictionary<string, object> Snapshot()
        {
            lock (values)
            {
                return new Dictionary<string, object>(values);
            }
        }

        protected void Restore(Dictionary<string, object> snapshot)
        {
            List<string> names;
            lock (values)
            {
                names = values.Keys.Union(snapshot.Keys).ToList();
                values.Clear();
                foreach (KeyValuePair<string, object> value in snapshot)
                {
                    values[value.Key] = value.Value;
                }
            }
            foreach (string name in names)
            {
                Raise(name);
            }
        }

        protected void Raise(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
