/*
 * Hosts the editing window for hanger attachment rules, built on the generic settings window. The
 * window lists and edits the Rules collection of the AttachmentSettings it is given. Adding an
 * item appends a rule with a generated name to that same collection.
 */
using ObroLix.Hangers.DataModel;
using ObroLix.Hangers.UI;
using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.UI.Extensions;
using BradeLia.ViewModels;
using System.Windows;

namespace ObroLix.Hangers.UI
{
    public class HangerAttachmentRulesDlg : BIMProSettingsWindow<AttachmentRule>
    {

        public override ObservableCollectionWithBase<AttachmentRule, IBIMProSettingsRuleBase> SettingsItemsSource => this.DataModel.Rules;
        public override void AddSettingsItem()
        {
            // The base class supplies a name derived from this prefix.
            var newRuleName = GetNextAvailableName("New Attachment Rule");
            DataModel.Rules.Add(new AttachmentRule(newRuleName));
        }

        public AttachmentSettings DataModel { get; set; }

        // Constructor to accept the settings
        public HangerAttachmentRulesDlg(AttachmentSettings dataModel)
        {
            this.DataModel = dataModel;
            this.DataContext = DataModel;
        }

        public override string Title => "Hanger Attachment Placement Settings";



        public override double Width => 800;
        public override double Height => 400;
        public override bool DragDropEnabled => true;

    }
}
