/*
 * A settings window for quick dimensioning. It shows the data model's rules in an observable
 * collection and binds the data model as its DataContext.
 */
using Dimensions.Common.Interfaces;
using Dimensions.UI;
using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.UI.Extensions;
using BradeLia.ViewModels;
using Newtonsoft.Json;
using System.Windows;
using System.Windows.Controls;


namespace Dimensions.UI.Windows
{
    public class RunQuickDimensionDlg : BIMProSettingsWindow<IDimensionRule_4_4_2_2>
    {
        #region " BradeLiaSettingsWindow Implementation "

        public override string Title => "Quick Dimension Settings";

        public override string Header => "Quick Dimension";

        public override string Description => "Speed up dimensioning for selected elements with a more efficient workflow.";

        public override double Width => 850d;

        public override ObservableCollectionWithBase<IDimensionRule_4_4_2_2, IBIMProSettingsRuleBase> SettingsItemsSource { get; }

        /// <summary>
        /// This property has no setter and is never assigned, so it stays false.
        /// </summary>
        public override bool AddRemoveEnabled { get; }


        #endregion

        public IDimensionDataModel_4_4_2_2 DimensionDataModel { get; set; }


        public RunQuickDimensionDlg(IDimensionDataModel_4_4_2_2 dataModel)
        {
            #region standard setup

            this.DimensionDataModel = dataModel;
            // Built once from the model's Rules in the constructor. The property has no setter, so
            // it cannot be swapped later.
            SettingsItemsSource = DimensionDataModel.Rules.ToObservableCollectionWithBase<IDimensionRule_4_4_2_2, IBIMProSettingsRuleBase>();
            this.DataContext = DimensionDataModel;
            #endregion
        }

        public override void AddSettingsItem()
        {
            // Adds a new DimensionRule_Straights_4_4_2_2 with its default values to the model's
            // Rules, not to SettingsItemsSource.
            DimensionDataModel.Rules.Add(new Dimensions.DimensionRules.DimensionRule_Straights_4_4_2_2());
        }

    }
}
