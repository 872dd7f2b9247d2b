/*
 * Code-behind for a spool colour dialog bound to a ColorSpools_ViewModel. It works like the
 * services dialog, with two differences. Every row is passed to the controller, with no selection
 * filter, and pressing Enter does the same as OK. Row buttons go through a fresh ColorUIEvents
 * helper that updates the matching view-model entry.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static BradeLia.UI.Extensions.WPFExtensions;
using BIMProWindow = ObroLix.BRADELIA.WPF.Controls.BIMProWindow;
using ColorSelection_ViewModel = EvteRex.DataModels.Colors.ColorSelection_ViewModel;
using ColorSpools_ViewModel = EvteRex.DataModels.Colors.ColorSpools_ViewModel;
using IColorController = EvteRex.DataModels.Colors.IColorController;

namespace EvteRex.UI.Colors
{
    /// <summary>
    /// Interaction logic for ColorSpoolsDlg.xaml
    /// </summary>
    public sealed partial class ColorSpoolsDlg : BIMProWindow
    {
        public ColorSpools_ViewModel ViewModel { get; set; }
        public IColorController ColorController { get; set; }
        public ColorUIEvents Events
        {
            get { return new ColorUIEvents(ViewModel, ColorController); }
        }
        public ColorSpoolsDlg(ColorSpools_ViewModel viewModel, IColorController colorController)
        {
            ColorController = colorController;
            ViewModel = viewModel;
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
            // All rows are passed, unlike the services dialog, which filters on IsSelected.
            ColorController.ColorSelections = ViewModel.ColorSelections.Select(x => x.ColorSelection).ToList();
            ColorController.ApplyColor();
        }
        private void okay_btn_Click(object sender, RoutedEventArgs e)
        {
            okayClickEvent();
        }
        private void cancel_btn_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
        private void save_btn_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter runs the same steps as OK. Other keys are left to default handling.
            if (e.Key == Key.Return)
            {
                okayClickEvent();
            }
        }

        /// <summary>
        /// Shared by the OK button and Enter. The result is set and the window closed before the
        /// full list is handed to the controller and applied.
        /// </summary>
        private void okayClickEvent()
        {
            DialogResult = true;
            Close();
            ColorController.ColorSelections = ViewModel.ColorSelections.Select(x => x.ColorSelection).ToList();
            ColorController.ApplyColor();
        }
    }
}
