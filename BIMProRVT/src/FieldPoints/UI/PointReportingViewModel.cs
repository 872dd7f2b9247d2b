/*
 * Bundles what the reporting window binds to: the settings view model, form data, controller, a
 * fresh empty filter set, and a DataTable with a DataView over it. FormData is stored through the
 * base class's Get and SetNotify, so replacing it notifies bindings; the other properties are
 * plain. Disposing releases the table and the view.
 */
using BradeLia.ViewModels;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace FieldPoints.UI
{
    public class PointReportingViewModel : IViewModel, IDisposable
    {
        public PointReportingSettingsViewModel SettingsViewModel { get; }
        public ModelPointsFormData FormData
        {
            get { return Get<ModelPointsFormData>(); }
            set { SetNotify(value, default(string), nameof(FormData)); }
        }
        public IPointReportingController Controller { get; }
        public PointReportingFiltersViewModel Filters { get; set; }
        public DataTable DataTable { get; set; }
        public DataView DataView { get; set; }

        public IEnumerable items
        {
            get
            {
                return _items;
            }
            // Replacing the enumerable raises a change notification under the name items.
            set
            {
                _items = value;
                NotifyPropertyChanged(nameof(items));
            }
        }

        public IEnumerable _items = new List<String>()
        {
            "aaaaaaaaa",
            "bbbbbbbbbb",
            "ccccccccc"
        };

        public PointReportingViewModel(PointReportingSettingsViewModel settingsViewModel, ModelPointsFormData formData, IPointReportingController controller)
        {
            SettingsViewModel = settingsViewModel;
            FormData = formData;
            Controller = controller;
            Filters = new PointReportingFiltersViewModel();
            DataTable = new DataTable();
            DataView = new DataView(DataTable);
        }

        public void Dispose()
        {
            // Called by the renumber dialog when it closes.
            DataTable.Dispose();
            DataView.Dispose();
        }
    }
}
