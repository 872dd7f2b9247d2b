using BradeLia.UI.Extensions;
using BradeLia.ViewModels;
using Dimensions;
using Dimensions.Common.Enumerations;
using System.Windows.Media;

namespace Dimensions_Revit.UI
{
    /// <summary>
    /// Base of the dimension rule view models of the settings screen: wraps one rule, and writes
    /// the options shared by every rule straight through to it.
    /// </summary>
    public abstract class IDimensionRule_ViewModel : IViewModel, IBIMProSettingsRuleBase
    {
        internal IDimensionRule DimensionRule { get; set; }

        protected IDimensionRule_ViewModel(IDimensionRule dimensionRule)
        {
            DimensionRule = dimensionRule;
        }

        public BradeLiaDimensions BradeLiaDimension => DimensionRule.BradeLiaDimension;

        public string RuleName => DimensionRule.RuleName;

        string IBIMProSettingsRuleBase.RuleName { get => RuleName; set { } }

        public bool IsSelected
        {
            get => DimensionRule.IsSelected;
            set
            {
                DimensionRule.IsSelected = value;
                SetNotify(value);
            }
        }

        public string DimensionType
        {
            get => DimensionRule.DimensionType;
            set
            {
                DimensionRule.DimensionType = value;
                SetNotify(value);
            }
        }

        public bool HasExpandedCard => DimensionRule.HasExpandedCard;

        public bool HideBelowTextOption => DimensionRule.HideBelowTextOption;

        /// <summary>
        /// A picture of what the rule dimensions; none unless the rule's view model gives one.
        /// </summary>
        public virtual ImageSource PreviewImagePath => null;

        /// <summary>
        /// A copy of the view model over the same rule.
        /// </summary>
        public IBIMProSettingsRuleBase Clone() => (IBIMProSettingsRuleBase)MemberwiseClone();
    }
}
