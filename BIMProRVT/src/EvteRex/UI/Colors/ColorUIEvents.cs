using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BradeLia.UI.Extensions;
using ColorSelection_ViewModel = EvteRex.DataModels.Colors.ColorSelection_ViewModel;
using IColorController = EvteRex.DataModels.Colors.IColorController;
using IColorViewModel = EvteRex.DataModels.Colors.IColorViewModel;

namespace EvteRex.UI.Colors
{
    /// <summary>
    /// Handles per-row colour and transparency buttons in a DataGrid. Each handler walks up from
    /// the clicked button to its DataGridRow and reads the row's ColorSelection_ViewModel. It then
    /// finds the entry with the same Identifier in the dialog view model and updates it with a
    /// value from the controller. A non-button sender, no enclosing row or a null data context ends
    /// the handler quietly.
    /// </summary>
    public class ColorUIEvents
    {
        internal IColorViewModel ViewModel { get; set; }
        internal IColorController ColorController { get; set; }

        internal ColorUIEvents(IColorViewModel viewModel, IColorController colorController)
        {
            ColorController = colorController;
            ViewModel = viewModel;
        }

        internal void ColorSelection(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            if (button == null)
                return;

            var row = XamlExtensions.TryFindAncestor<DataGridRow>(button);
            if (row == null)
                return;

            // A hard cast, so a row bound to any other type throws here.
            var selectedViewModel = (ColorSelection_ViewModel)row.DataContext;
            if (selectedViewModel == null)
                return;

            // The entry is looked up by Identifier, so the change lands on the view model's own
            // list item rather than only on the row's instance.
            var match = ViewModel.ColorSelections.FirstOrDefault(x => x.Identifier.Equals(selectedViewModel.Identifier));
            // The controller returns the chosen colour for the current selection, and it is stored
            // on the entry.
            var color = ColorController.GetSelectedColor(match.ColorSelection);
            match.ColorValue = color;
        }

        internal void TransparencyValue(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            if (button == null)
                return;

            var row = XamlExtensions.TryFindAncestor<DataGridRow>(button);
            if (row == null)
                return;

            var selectedViewModel = (ColorSelection_ViewModel)row.DataContext;
            if (selectedViewModel == null)
                return;

            var match = ViewModel.ColorSelections.FirstOrDefault(x => x.Identifier.Equals(selectedViewModel.Identifier));
            if (match == null)
                return;

            // The current transparency goes to the controller, and its returned value replaces it.
            match.Transparency = ColorController.GetTransparencyValue(match.Transparency);
        }
    }
}
