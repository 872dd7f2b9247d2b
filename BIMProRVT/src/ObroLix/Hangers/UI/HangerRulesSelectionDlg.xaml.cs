using ObroLix.Hangers.DataModel;
using ObroLix.BRADELIA.WPF.Controls;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace ObroLix.Hangers.UI
{
    public partial class HangerRulesSelectionDlg : BIMProWindow
    {
        /// <summary>
        /// Bound to the list box through DataContext = this.
        /// </summary>
        public List<HangerPlacementRule> ValidRules { get; set; }
        internal HangerPlacementRule SelectedRule { get; set; }

        internal IHangerPlacementDataModel HangerDataModel { get; set; }

        public HangerRulesSelectionDlg(IHangerPlacementDataModel hangerDataModel, List<HangerPlacementRule> hangerRules)
        {
            InitializeComponent();
            HangerDataModel = hangerDataModel;
            ValidRules = hangerRules;
            // The window's DataContext is itself, so XAML binds to ValidRules.
            HangerRulesSelectionWindow.DataContext = this;
            // The first rule starts selected, the rule Place Hangers takes unless another is picked.
            listBox_Settings.SelectedIndex = 0;
        }

        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Tells the caller not to place hangers after the window closes.
            HangerDataModel.PlaceHangers = false;

            this.Close();
        }

        private void btn_PlaceHanger_Click(object sender, RoutedEventArgs e)
        {
            HangerDataModel.PlaceHangers = true;

            // SelectedRule stays null only if the user clears the selection, even though
            // PlaceHangers is true.
            SelectedRule = listBox_Settings.SelectedItems.OfType<HangerPlacementRule>().FirstOrDefault();

            // Rules are saved before closing, so edits made in this session are kept.
            HangerDataModel.SerializeRulesToSettings();

            this.Close();
        }
    }
}
