/*
 * Exposes a DimensionRule_OverallEdgeToEdge to WPF binding. Each bool property reads straight from
 * the wrapped rule. On set, it writes the value into the rule and then passes it to SetNotify, so
 * the rule object holds the state and the view model keeps no copy.
 */
using Dimensions.DimensionRules;

namespace Dimensions_Revit.UI
{
    public class DimensionRule_OverallEdgeToEdge_ViewModel : IDimensionRule_ViewModel
    {
        internal DimensionRule_OverallEdgeToEdge DimensionRule
        {
            // The as-cast yields null when the base holds a rule of another type. The constructor
            // accepts only DimensionRule_OverallEdgeToEdge, so a rule passed in there matches.
            get => base.DimensionRule as DimensionRule_OverallEdgeToEdge;
            set => base.DimensionRule = value;
        }

        public bool AddBelowText
        {
            get => DimensionRule.AddBelowText;
            set
            {
                DimensionRule.AddBelowText = value;
                SetNotify(value);
            }
        }
        
        public bool IncludeX
        {
            get => DimensionRule.IncludeX;
            set
            {
                DimensionRule.IncludeX = value;
                SetNotify(value);
            }
        }
        
        public bool IncludeY
        {
            get => DimensionRule.IncludeY;
            set
            {
                DimensionRule.IncludeY = value;
                SetNotify(value);
            }
        }
        
        public bool IncludeZ
        {
            get => DimensionRule.IncludeZ;
            set
            {
                DimensionRule.IncludeZ = value;
                SetNotify(value);
            }
        }

        public DimensionRule_OverallEdgeToEdge_ViewModel(DimensionRule_OverallEdgeToEdge dimensionRule)
            : base(dimensionRule)
        {
        }
    }
}
