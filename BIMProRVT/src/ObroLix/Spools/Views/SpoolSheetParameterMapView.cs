/*
 * Wraps a ParameterMap for data binding. Each property reads and writes the wrapped map directly
 * and raises PropertyChanged with its own name, so no values are copied. GetParameterMap returns
 * that same map, so edits made through the view show up for anyone holding it.
 */
using System.ComponentModel;

using ObroLix.HELPERS;
using System;

namespace ObroLix.Spools.Views {
    // The view wraps the Model (ParameterMap) and exposes the right values for binding.
    class SpoolSheetParameterMapView : INotifyPropertyChanged, IComparable<SpoolSheetParameterMapView> {
        private ParameterMap _parameterMap;

        public event PropertyChangedEventHandler PropertyChanged;

        public string BimProName {
            get { return _parameterMap.BIMProName; }
            set { _parameterMap.BIMProName = value; onChanged(nameof(BimProName)); }
        }

        public string BimProSource {
            get { return _parameterMap.BIMProSource; }
            set { _parameterMap.BIMProSource = value; onChanged(nameof(BimProSource)); }
        }

        public int CompareTo(SpoolSheetParameterMapView other) {
            // Sorting is by BimProName using string.CompareTo, which is culture-sensitive; a null
            // name on this instance throws.
            return BimProName.CompareTo(other.BimProName);
        }

        public ParameterMap GetParameterMap() { return _parameterMap; }

        private void onChanged(string prop) { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop)); }

        public string ParameterName {
            // The getter shows "<None>" for null, empty or whitespace names, and the setter stores
            // whatever it receives unchanged.
            get { return string.IsNullOrWhiteSpace(_parameterMap.ParameterName) ? "<None>" : _parameterMap.ParameterName; }
            set { _parameterMap.ParameterName = value; onChanged(nameof(ParameterName)); }
        }

        public SpoolSheetParameterMapView(ParameterMap parameterMap) { _parameterMap = parameterMap; }
    }
}
