using BradeLia.ViewModels;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ObroLix.DrawingAndProductivity.DataModel
{
    /// <summary>
    /// The Group Similar dialog's model: the fields of the items to number, checked where the
    /// settings already group by them. Items whose checked fields hold the same values get one
    /// number.
    /// </summary>
    public class GroupingFieldsDataModel : IViewModel
    {
        private readonly ItemNumberingSettings _settings;

        public List<string> Sources { get; }

        public List<FilterFieldWithSource> FilterFields { get; }

        /// <summary>
        /// The parameters object is NumberItemsDataModel.GetParamsObject: the sources, the fields
        /// and the fabrication dimension names ("A, B"); with dimensions the fields end with the
        /// all-dimensions entry.
        /// </summary>
        public GroupingFieldsDataModel(ArrayList paramsObject, ItemNumberingSettings settings)
        {
            _settings = settings;
            Sources = paramsObject[0] as List<string> ?? new List<string>();
            var fields = paramsObject[1] as List<FilterFieldWithSource> ?? new List<FilterFieldWithSource>();
            var dimensions = paramsObject[2] as string;

            FilterFields = fields.Select(p => new FilterFieldWithSource(p.Name, settings.Fields.Contains(p), p.Source)).ToList();
            if (!string.IsNullOrEmpty(dimensions))
            {
                var dimensionField = new FilterFieldWithSource(Revit_Core.Data.NumberItems.FabricationDimensions, false, dimensions);
                dimensionField.IsChecked = settings.Fields.Any(p => p.Name == dimensionField.Name);
                FilterFields.Add(dimensionField);
            }
        }

        public void DeselectAll()
        {
            FilterFields.ForEach(p => p.IsChecked = false);
        }

        /// <summary>
        /// The checked fields become the settings' grouping fields.
        /// </summary>
        public void SaveFields()
        {
            _settings.Fields = FilterFields.Where(p => p.IsChecked).ToList();
        }
    }
}
