/*
 * A one-way converter that tells whether a data grid cell, or a VersionedProperty passed directly,
 * holds a changed value. For a cell on a FieldPointViewModel row, the column tag names a public
 * instance property of the row, found by reflection. If that property holds a VersionedProperty,
 * its IsValueChanged flag is the result. Tags that match custom properties report false. Any other
 * value falls through to the VersionedProperty check, and ConvertBack throws.
 */
#region Namespaces
using ObroLix.FieldPoints.PointManager.ViewModels;
using EvteRex.Utilities;
using CydeVio;
using System;
using System.Globalization;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Data;
#endregion

namespace ObroLix.FieldPoints.PointManager.UI
{
    [ValueConversion(typeof(DataGridCell), typeof(bool))]
    public class PropertyValueChangedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            DataGridCell cell = value as DataGridCell;

            if (cell != null)
            {
                var rowData = cell.DataContext as FieldPointViewModel;
                if(rowData != null)
                {
                    // The column tag must equal a property name on the row, because it is used as
                    // the reflection key just below.
                    string identifier = Extensions.GetColumnTag(cell.Column);
                    if (!string.IsNullOrEmpty(identifier))
                    {
                        PropertyInfo cellInfo = rowData.GetType().GetProperty(identifier, BindingFlags.Public | BindingFlags.Instance);
                        if (cellInfo != null)
                        {
                            // A property that is null or not a VersionedProperty yields false.
                            return (cellInfo.GetValue(rowData) as VersionedProperty)?.IsValueChanged ?? false;
                        }
                        else
                        {
                            FieldPointCustomPropertyViewModel vm;
                            // A tag that names neither a property nor a custom property falls
                            // through to the check below, where a cell is never a
                            // VersionedProperty, so the result is still false.
                            if (rowData.CustomProperties.TryGetValue(identifier, out vm))
                            {
                                return false;
                            }
                        }
                    }
                }
            }

            VersionedProperty prop = value as VersionedProperty;

            if (prop != null)
            {
                return prop.IsValueChanged;
            }

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
