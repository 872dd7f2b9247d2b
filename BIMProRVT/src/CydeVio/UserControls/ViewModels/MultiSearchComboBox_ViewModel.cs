/*
 * Backs a searchable multi-select combo box. The view reads FilterValue, which narrows SourceItems
 * by a case-insensitive substring match of SearchValue against each item's Name or Prefix.
 * UpdateItems sets each item's Selected flag by whether the given selection contains it, then
 * stores that selection, which rebuilds LabelValue. ResetSelection and SelectAll change only the
 * Selected flags and refresh FilterValue.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.ViewModels;
using CydeVio.UserControls.MultiSearchComboBoxItems;
using BradeLia.Net.Extensions.Primitives;

namespace CydeVio.UserControls.ViewModels
{
    public class MultiSearchComboBox_ViewModel : IViewModel
    {
        public IEnumerable<MultiSearchComboBoxItem> FilterValue
        {
            get
            {
                if (!string.IsNullOrEmpty(SearchValue) && !string.IsNullOrEmpty(SearchValue))
                    return SourceItems.Where(e => e.Name.ToLower().Contains(SearchValue.ToLower()) || e.Prefix.ToLower().Contains(SearchValue.ToLower())).ToList();
                else
                {
                    // With no search text, the source collection itself is handed back unfiltered.
                    return SourceItems;
                }
            }
        }

        public List<MultiSearchComboBoxItem> SelectedElements
        {
            get { return Get<List<MultiSearchComboBoxItem>>(); }
            set
            {
                SetNotify(value);
                // Each entry shows its Prefix when that is non-empty and its Name otherwise, so
                // Prefix "W1" and Name "Door" with an empty Prefix give "W1, Door".
                LabelValue = string.Join(", ", value.Select(e => string.IsNullOrEmpty(e.Prefix) ? e.Name : e.Prefix));
            }
        }
        
        public string LabelValue
        {
            get { return Get<string>(); }
            set { SetNotify(value, nameof(FilterValue)); }
        }

        public string SearchValue
        {
            get { return Get<string>(); }
            set { SetNotify(value, nameof(FilterValue)); }
        }

        public void UpdateLabelValue()
        {
            LabelValue = string.Join(", ", SelectedElements.Select(e => string.IsNullOrEmpty(e.Prefix) ? e.Name : e.Prefix));
        }
        
        public void ResetSelection()
        {
            // SelectedElements and LabelValue stay unchanged here, so they can disagree with the
            // flags until UpdateItems runs.
            SourceItems.ForEach(i => i.Selected = false);
            NotifyPropertyChanged(nameof(FilterValue));
        }

        public void SelectAll()
        {
            SourceItems.ForEach(i => i.Selected = true);
            NotifyPropertyChanged(nameof(FilterValue));
        }

        public IEnumerable<MultiSearchComboBoxItem> SourceItems { get; set; } = new ObservableCollection<MultiSearchComboBoxItem>();
        public MultiSearchComboBox_ViewModel()
        {
        }
        
        public void UpdateItems(List<MultiSearchComboBoxItem> data, ObservableCollection<MultiSearchComboBoxItem> selectedData)
        {
          
            foreach (var d in data)
            {
                    // Contains uses the item type's equality, so selected items must compare equal
                    // to their source items.
                    d.Selected = selectedData.Contains(d);
            }
            SourceItems = data.ToList();
            SelectedElements = selectedData.ToList();
            NotifyPropertyChanged(nameof(FilterValue));
        }
        
        
        public void UpdateItems(ObservableCollection<MultiSearchComboBoxItem> selectedData)
        {

            // This overload keeps the current SourceItems and only re-marks them.
            foreach (var d in SourceItems)
            {
                    d.Selected = selectedData.Contains(d);
            }

            SelectedElements = selectedData.ToList();
            NotifyPropertyChanged(nameof(FilterValue));
        }
    }
}
