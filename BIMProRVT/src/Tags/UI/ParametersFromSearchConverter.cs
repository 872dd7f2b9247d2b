/*
 * A one-way WPF multi-binding converter that turns a search view model and an interaction
 * controller into the parameters the controller reports for that search. values[0] must be a
 * Search_ViewModel and values[1] an IQuickTagInteractionController.
 */
using Autodesk.Revit.DB;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Views;
using Tags.Model;
using SelectAllLike.ViewModel;
using System;
using System.Windows;
using System.Windows.Data;
using UserControl = System.Windows.Controls.UserControl;

namespace Tags.UI
{
    public class ParametersFromSearchConverter:IMultiValueConverter
    {
        public object ConvertFromSearch(SelectAllLike.Model.Search search, IQuickTagInteractionController interactionModel)
        {
            return interactionModel.GetParametersBySearch(search);
        }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var search = values[0] as Search_ViewModel;
            var interactionModel = values[1] as IQuickTagInteractionController;
            if (search == null || interactionModel == null)
            {
                // UnsetValue makes WPF use the binding's fallback or default value while either
                // input is missing or of another type.
                return DependencyProperty.UnsetValue;
            }
            return ConvertFromSearch(search.Settings, interactionModel);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
