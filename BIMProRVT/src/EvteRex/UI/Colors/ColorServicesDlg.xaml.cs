/*
 * Code-behind for a colour dialog that binds to a ColorServices_ViewModel and hands the user's
 * choices to an IColorController. Row buttons route to a fresh ColorUIEvents helper. Apply and OK
 * copy only the rows marked IsSelected into the controller's ColorSelections and then call
 * ApplyColor. Save and Cancel only close with a result.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using static BradeLia.UI.Extensions.WPFExtensions;
using BIMProWindow = ObroLix.BRADELIA.WPF.Controls.BIMProWindow;
using ColorServices_ViewModel = EvteRex.DataModels.Colors.ColorServices_ViewModel;
using IColorController = EvteRex.DataModels.Colors.IColorController;

namespace EvteRex.UI.Colors
{
    /// <summary>
    /// Interaction logic for ColorServicesDlg.xaml
    /// </summary>
    public sealed partial class ColorServicesDlg : BIMProWindow
    {
        public ColorServices_ViewModel ViewModel { get; set; }
        public IColorController ColorController { get; set; }
        public ColorUIEvents Events
        {
            // A new helper is built on every access from the current ViewModel and
            // ColorController, so reassigning either takes effect on the next click.
            get { return new ColorUIEvents(ViewModel, ColorController); }
        }
        public ColorServicesDlg(ColorServices_ViewModel viewModel, IColorController colorController)
        {
            ColorController = colorController;
            ViewModel = viewModel;
            // The data context and merged dictionary are set before InitializeComponent, so they
            // are in place when the XAML loads.
            this.DataContext = ViewModel;
            this.MergeBradeLiaResourceDictionary();
            InitializeComponent();
        }

        private void color_btn_Click(object sender, RoutedEventArgs e) => Events.ColorSelection(sender, e);
        private void transparency_btn_Click(object sender, RoutedEventArgs e) => Events.TransparencyValue(sender, e);
        /// <summary>
        /// Applies the colours as OK does, but keeps the dialog open.
        /// </summary>
        private void applyColorsToView_btn_Click(object sender, RoutedEventArgs e)
        {
            // Replaces the controller's list with only the selected rows; unselected rows are not
            // passed.
            ColorController.ColorSelections = ViewModel.ColorSelections.Select(x => x.ColorSelection).Where(x => x.IsSelected).ToList();
            ColorController.ApplyColor();
        }
        private void okay_btn_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
            // Close runs first, so the colours are applied after the window has started closing.
            // The handler still finishes this step.
            ColorController.ColorSelections = ViewModel.ColorSelections.Select(x => x.ColorSelection).Where(x => x.IsSelected).ToList();
            ColorController.ApplyColor();
        }
        private void cancel_btn_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
        private void save_btn_Click(object sender, RoutedEventArgs e)
        {
            // Closes with a true result but passes nothing to the controller.
            DialogResult = true;
            Close();
        }
    }
}
