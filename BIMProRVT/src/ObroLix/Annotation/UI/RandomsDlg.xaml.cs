/*
 * Presents the randoms rules for editing and leaves the user's choice in Save and Run for whoever
 * opened the window. Each of the three buttons sets both flags and closes. The constructor adds a
 * starting rule when none exist, and selecting a rule in the list asks the data model to show that
 * rule's end-prep side.
 */
using ObroLix.Annotation.DataModel;
using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.UI.Extensions;
using BradeLia.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BradeLia.UI;
using System.Windows.Threading;

namespace ObroLix.Annotation.UI
{
    /// <summary>
    /// Interaction logic for RandomsDlg.xaml
    /// </summary>
    public partial class RandomsDlg : BIMProWindow,
                                      IBIMProSettingsListBoxOperator
    {
        public IRandomsDataModel DataModel;
        /// <summary>
        /// Exposes the rules' base collection to the settings list box through the
        /// IBIMProSettingsListBoxOperator interface.
        /// </summary>
        public ObservableCollection<IBIMProSettingsRuleBase> SettingsItemsSource => 
            DataModel.Rules.BaseCollection;
        public bool Run { get; set; }
        public bool Save { get; set; }

        public void AddSettingsItem()
        {
            // The rule is numbered after the current count, so with 3 rules the name is " New
            // Randoms Rule 4", leading space included.
            string newRuleName = " New Randoms Rule " 
                + $"{DataModel.Rules.Count() + 1}";

            // New rules start on the custom end-prep option, with the first custom end prep and
            // length. The data model guarantees those lists are non-empty.
            RandomsRule newRule = new RandomsRule()
            { 
                RuleName = newRuleName, 
                EndPrepsOption = EndPrepsReadingOptions.UseCustomEndPrep,
                CustomEndPrep = DataModel.CustomEndPreps.FirstOrDefault(),
                CustomLength = DataModel.CustomLengths.FirstOrDefault()
            };

            DataModel.Rules.Add(newRule);
        }

        #region Constructor
        public RandomsDlg(IRandomsDataModel dataModel)
        {
            DataModel = dataModel;

            // This makes sure the list opens with at least one rule. DataContext is set before
            // InitializeComponent, so the bindings find the model when the XAML loads.
            if (!DataModel.Rules.Any(x => x != null))
            {
                AddSettingsItem();
            }

            this.DataContext = DataModel;

            InitializeComponent();
        }

        #endregion

        #region Events

        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            Save = false;
            Run = false;

            this.Close();
        }

        private void btn_SaveAndClose_Click(object sender, RoutedEventArgs e)
        {
            Save = true;
            Run = false;

            this.Close();
        }



        private void btn_SaveAndRun_Click(object sender, RoutedEventArgs e)
        {
            // When the list is empty, All also returns true, so that case gets the same prompt.
            // Yes saves without running; No leaves the window open with both flags unchanged.
            if (DataModel.Rules.All(x => x.IsSelected == false))
            {
                MessageBoxResult result = MessageBox.Show("No rules selected. Close Anyway?", "No rules selected.", 
                    MessageBoxButton.YesNo, MessageBoxImage.Asterisk);

                if (result == MessageBoxResult.Yes) 
                {
                    this.btn_SaveAndClose_Click(sender, e);
                }

                return;
            }

            Save = true;
            Run = true;

            this.Close();
        }



        private void randoms_SettingsListBox_SelectedRulesChanged(object sender,
            BIMProSettingsListBox.SelectedRulesChangedEventArgs e)
        {
            // Only a rule becoming selected triggers the display, not a deselection. The
            // null-conditional also covers a null event argument.
            if (e?.Rule is RandomsRule rule && rule.IsSelected)
            {
                DataModel.DisplaySelectedEndPrepSide(rule.VectorDirection);
            }
        }


        #endregion

    }
}
