/*
 * Hosts the data mapper settings window, which edits the data mapper rules of one shared model
 * and, through a separate operator, its automation rules. The constructor prepares the model
 * before the view binds: it reconciles settings with properties, builds sorted distinct filter
 * lists of source and target names, and attaches the type-to-component mapping to the rules. The
 * buttons only set the Save and Run flags and close, and the caller reads those flags afterwards.
 * Disposing the window also disposes the automation rule operator.
 */
using ObroLix.DrawingAndProductivity.DataModel;
using ObroLix.HELPERS.Views;
using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.Net.Utilities;
using BradeLia.UI.Extensions;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using static ObroLix.BRADELIA.WPF.Controls.ArrowGrid;

namespace ObroLix.DrawingAndProductivity.UI
{
    /// <summary>
    /// Interaction logic for DataMapperSettingsDlg.xaml
    /// </summary>
    public partial class DataMapperSettingsDlg : BIMProWindow, IBIMProSettingsListBoxOperator
    {
        public ObservableCollection<IBIMProSettingsRuleBase> SettingsItemsSource
        {
            get { return DataModel.DataMapperRules.BaseCollection; }
        }

        public DataMapperDataModel DataModel;
        public AutomationRuleOperator AutomationRuleOperator { get; set; }
        /// <summary>
        /// Run and Save form the window's result: cancel leaves both false, save-and-close sets
        /// only Save, and save-and-run sets both.
        /// </summary>
        public bool Run { get; set; }
        public bool Save { get; set; }

        public DataMapperSettingsDlg(DataMapperDataModel dataModel)
        {
            DataModel = dataModel;
            AutomationRuleOperator = new AutomationRuleOperator(dataModel);

            // All model preparation happens before DataContext and InitializeComponent, so the
            // XAML bindings see the filled filter lists when they first load.
            DataModel.ReconcileSettingsAndProperties();

            // Each filter list holds every Source value once, sorted; for example, sources B, A, B
            // give A, B.
            DataModel.FilterSourceItems = DataModel.AllSourceItems.Select(x => x.Source).Distinct().ToList();
            DataModel.FilterSourceItems.Sort();

            DataModel.FilterTargetItems = DataModel.AllTargetItems.Select(x => x.Source).Distinct().ToList();
            DataModel.FilterTargetItems.Sort();

            DataModel.AddMapTypeToComponentMappingToRules();

            DataContext = dataModel;

            InitializeComponent();
        }

        public void AddSettingsItem()
        {
            // The new name is derived from the existing rule names, using the given base name and
            // a space as separator.
            var newRuleName = DataModel.DataMapperRules.Select(x => x.RuleName).GetNextAvailableName("New Data Mapper Rule", " ");

            // Each new rule gets its own collections copied from the model's full source and
            // target lists, so adding or removing items in one rule's lists leaves the model's
            // lists unchanged; the mapping is assigned directly from the model.
            DataModel.DataMapperRules.Add(new DataMapperRule() 
            { 
                RuleName = newRuleName,
                AvailableSourceItems = new System.Collections.ObjectModel.ObservableCollection<PropertyOrTextView>(DataModel.AllSourceItems),
                AvailableTargetItems = new System.Collections.ObjectModel.ObservableCollection<PropertyView>(DataModel.AllTargetItems),
                MapTypeToComponentMapping = DataModel.MapTypeToComponentMapping
            });
        }

        public override void Dispose()
        {
            base.Dispose();
            AutomationRuleOperator.Dispose();
        }

        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            Save = false;
            Run = false;
            Close();
        }

        private void btn_SaveAndClose_Click(object sender, RoutedEventArgs e)
        {
            Save = true;
            Run = false;
            Close();
        }

        private void btn_SaveAndRun_Click(object sender, RoutedEventArgs e)
        {
            // With no rule selected there is nothing to run: answering Yes saves and closes
            // instead, and answering No keeps the window open.
            if (!DataModel.DataMapperRules.Where(x => x.IsSelected).Any())
            {
                if (MessageBox.Show("No rules selected. Close Anyway?", "No rules selected.", MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
                    btn_SaveAndClose_Click(sender, e);
                return;
            }

            Save = true;
            Run = true;
            Close();
        }

        private void dataMapper_SettingsListBox_PreviewDeletion(object sender, PreviewRulesDeletedEventArgs e)
        {
            //Check automation rules for rules
            if (e.RulesToBeDeleted.Any() && DataModel.AutomationRules.Any())
            {
                // Only automation rules that point at a data mapper rule, meaning their ID is not
                // empty, are counted.
                var automationRuleIds = DataModel.AutomationRules.Select(x => x.DataMapperRuleID).Where(x => x != Guid.Empty);
                if (automationRuleIds?.Any() != true)
                    return;
                // Deleted items that are not DataMapperRule become null from the as-cast and are
                // dropped by the null check; a match needs a non-empty ID that some automation
                // rule refers to.
                var rulesInUse = e.RulesToBeDeleted.Select(x => x as DataMapperRule).Where(x => x?.ID != null && x?.ID != Guid.Empty && automationRuleIds.Contains(x.ID));
                if (rulesInUse != null && rulesInUse.Any())
                {
                    // Answering No sets Handled on the preview event, while answering Yes leaves
                    // it unset.
                    if (MessageBox.Show("WARNING: The following rule(s) are being used in Automation:(" + string.Join(",\n", rulesInUse.Select(x => x.RuleName)) + ").\n\nDelete Anyway?", "WARNING: Rules in Automation", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                        e.Handled = true;
                }
            }
        }

        private void window_Closed(object sender, EventArgs e)
        {
            // Disposes the window, and with it the automation rule operator, once the window has
            // closed.
            Dispose();
        }
    }
}
