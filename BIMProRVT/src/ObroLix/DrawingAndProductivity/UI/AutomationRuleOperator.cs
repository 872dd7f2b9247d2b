/*
 * Supplies a settings list box with the automation rules of a shared data model: the box reads the
 * rules' base collection and asks for new default rules to be appended, and disposing drops the
 * reference to the model.
 */
using ObroLix.DrawingAndProductivity.DataModel;
using BradeLia.Net.Utilities;
using BradeLia.UI.Extensions;
using System;
using System.Collections.ObjectModel;

namespace ObroLix.DrawingAndProductivity.UI
{
    public class AutomationRuleOperator : IBIMProSettingsListBoxOperator, IDisposable
    {
        public DataMapperDataModel DataModel;
        public ObservableCollection<IBIMProSettingsRuleBase> SettingsItemsSource
        {
            get { return DataModel.AutomationRules.BaseCollection; }
        }

        public AutomationRuleOperator(DataMapperDataModel dataModel)
        {
            DataModel = dataModel;
        }

        public void AddSettingsItem()
        {
            DataModel.AutomationRules.Add(new DataMapperAutomationRule());
        }

        public void Dispose()
        {
            DataModel = null;
        }
    }
}
