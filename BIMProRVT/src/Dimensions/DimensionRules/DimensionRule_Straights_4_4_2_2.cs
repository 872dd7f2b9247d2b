/*
 * Describes the straights dimension rule. It reports the Straights kind and linear style and keeps
 * one option, AddBelowText, through Get and SetNotify. It offers only a collapsed card, since it
 * implements IBIMProSettingsRule rather than the expandable interface.
 */
using Dimensions.Common.Enumerations;
using Dimensions.Common.Interfaces;
using Dimensions.UI;
using BradeLia.UI.Extensions;
using System.Windows.Controls;
using System.Xml.Serialization;

namespace Dimensions.DimensionRules
{
    /// <summary>
    /// Serialized under the unsuffixed name DimensionRule_Straights.
    /// </summary>
    [XmlType("DimensionRule_Straights")]
    public class DimensionRule_Straights_4_4_2_2 : IDimensionRule_4_4_2_2, IDimensionOptions_Linear, IBIMProSettingsRule
    {
        #region IDimensionOptions_Linear implementations

        public override BradeLiaDimensions BradeLiaDimension { get => BradeLiaDimensions.Straights; }
        internal override BradeliaDimensionStyleType BradeliaDimensionStyleType { get => BradeliaDimensionStyleType.Linear; }
        public bool AddBelowText { get => this.Get(nameof(AddBelowText), null, true); set => SetNotify(value); }
        #endregion IDimensionOptions_Linear implementations

        #region IBIMProSettingsRule_Collapsed implementations

        public UserControl GetCollapsedCard()
        {
            return new DimensionRule_Collapsed_Linear();
        }
        #endregion IBIMProSettingsRule_Collapsed implementations
        #region ICloneable implementations
        
        /// <summary>
        /// CloneFields is given this concrete type, so the clone is a
        /// DimensionRule_Straights_4_4_2_2 returned as IBIMProSettingsRuleBase.
        /// </summary>
        public override IBIMProSettingsRuleBase Clone()
        {
            return CloneFields<DimensionRule_Straights_4_4_2_2>();
        }
        #endregion ICloneable implementations
    }
}
