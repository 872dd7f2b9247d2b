/*
 * Main quick tag window, bound to a QuickTag_ViewModel. The user can save the settings or run the
 * selected rules. Placing tags hides the window, passes the chosen rule models to the interaction
 * controller, then shows the window again as a modal dialog.
 */
using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.UI.Extensions;
using SelectAllLike.Model;
using Tags.Model;
using BradeLia.XMLSettings;
using System.Linq;
using Tags.UI.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using MessageBox = System.Windows.MessageBox;

namespace Tags.UI
{
    /// <summary>
    /// Interaction logic for QuickTagDlg.xaml
    /// </summary>
    public partial class QuickTagDlg : BIMProWindow
    {
        public QuickTag_ViewModel ViewModel { get; set; }
        private SettingsXML<QuickTagSettings> Settings { get; set; }

        //for XAML interaction
        public IQuickTagInteractionController InteractionModel { get; }
        /// <summary>
        /// Fixed to Collapsed; nothing in this class changes it.
        /// </summary>
        public Visibility InteractionVisibility => Visibility.Collapsed;

        public QuickTagDlg(SettingsXML<QuickTagSettings> settings, QuickTag_ViewModel viewModel)
        {
            Settings = settings;
            ViewModel = viewModel;
            InteractionModel = ViewModel.InteractionModel;
            // DataContext is the view model, not the window, so XAML that uses InteractionModel or
            // InteractionVisibility must bind to the window itself.
            DataContext = viewModel;
            InitializeComponent();
        }

        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btn_SaveAndClose_Click(object sender, RoutedEventArgs e)
        {
            // Writes the settings to XML, then closes; Cancel closes without saving.
            Settings.SerializeToXML();
            this.Close();
        }

        private void btn_PlaceTags_Click(object sender, RoutedEventArgs e)
        {
            var rulesToRun = ViewModel.QuickTagRules
                .Where(rule => rule.IsSelected)
                .Select(rule => rule.Model).ToList();

            if (!rulesToRun.Any())
            {
                MessageBox.Show("Please select rule(s) to run.", "Select Rules",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            
            // The window stays hidden while PlaceTags runs, then reopens modally, and ShowDialog
            // blocks this handler until it closes again.
            Hide();
            InteractionModel.PlaceTags(rulesToRun);
            ShowDialog();
        }
    }
}
