/*
 * Holds settings records for several dimension kinds. Each record fixes which dimension it stands
 * for and whether it uses linear or angular styling, and carries a few boolean or enum options.
 * Every option's initializer, or its absence for false, matches its AttributeDefaultValue, so a
 * new instance already holds the value the attribute reports.
 */
using Autodesk.Revit.DB;
using Dimensions.Common.Attributes;
using Dimensions.Common.Enumerations;
using Dimensions.Common.Interfaces;
using Dimensions.UI;
using Dimensions.Utilities;
using BradeLia.Common.Interfaces;
using BradeLia.UI.Extensions;
 
using System.Windows.Controls;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Dimensions.DimensionRules
{
    /// <summary>
    /// Include45s has no initializer, so it starts false, which matches its attribute. This rule
    /// also reports that it has no expanded card.
    /// </summary>
    public class DimensionRule_Angles : IDimensionRule, IDimensionOptions_Angular
    {
        public override BradeLiaDimensions BradeLiaDimension => BradeLiaDimensions.Angles;
        internal override BradeliaDimensionStyleType BradeliaDimensionStyleType => BradeliaDimensionStyleType.Angular;

        [AttributeDefaultValue(false)]
        public bool Include45s { get; set; }

        public override bool HasExpandedCard => false;
    }

    /// <summary>
    /// Hangers start with below-text on and bearer hangers used as datums. Clevis hangers stay off
    /// until set. Keep each initializer equal to its attribute if you change a default.
    /// </summary>
    public class DimensionRule_Hangers : IDimensionRule, IDimensionOptions_Linear
    {
        public override BradeLiaDimensions BradeLiaDimension => BradeLiaDimensions.Hangers;
        internal override BradeliaDimensionStyleType BradeliaDimensionStyleType => BradeliaDimensionStyleType.Linear;

        [AttributeDefaultValue(true)]
        public bool AddBelowText { get; set; } = true;

        [AttributeDefaultValue(true)]
        public bool UseBearerHangersAsDatums { get; set; } = true;

        [AttributeDefaultValue(false)]
        public bool UseClevisHangersAsDatums { get; set; }
    }

    /// <summary>
    /// Offsets default AddBelowText to false and also report HideBelowTextOption as true. The
    /// option is hidden from the user, so the stored value stays false unless data or code sets it.
    /// </summary>
    public class DimensionRule_Offsets : IDimensionRule, IDimensionOptions_Linear
    {
        public override BradeLiaDimensions BradeLiaDimension => BradeLiaDimensions.Offsets;
        internal override BradeliaDimensionStyleType BradeliaDimensionStyleType => BradeliaDimensionStyleType.Linear;

        [AttributeDefaultValue(false)]
        public bool AddBelowText { get; set; }

        /// <summary>
        /// Together with the false AddBelowText default, this keeps offsets from offering
        /// below-text. HasExpandedCard false means only a collapsed card applies.
        /// </summary>
        public override bool HideBelowTextOption => true;

        public override bool HasExpandedCard => false;
    }

    public class DimensionRule_OLets : IDimensionRule, IDimensionOptions_Linear
    {
        public override BradeLiaDimensions BradeLiaDimension => BradeLiaDimensions.OLets;
        internal override BradeliaDimensionStyleType BradeliaDimensionStyleType => BradeliaDimensionStyleType.Linear;

        #region AddBelowText
        [AttributeDefaultValue(true)]
        public bool AddBelowText { get; set; } = true;

        #endregion

        #region OLeyStraightEndToDimension

        /// <summary>
        /// The dimensioned end of each straight defaults to NearestEnd, both in the attribute and
        /// in the initializer.
        /// </summary>
        [AttributeDefaultValue(DimensionedEndOfStraight.NearestEnd)]
        public DimensionedEndOfStraight StraightEndToDimension { get; set; } = DimensionedEndOfStraight.NearestEnd;

        #endregion
    }

    /// <summary>
    /// Edge-to-edge overall dimensions start with below-text and all three axis flags, X, Y and Z,
    /// set to true.
    /// </summary>
    public class DimensionRule_OverallEdgeToEdge : IDimensionRule, IDimensionOptions_Linear
    {
        public override BradeLiaDimensions BradeLiaDimension => BradeLiaDimensions.OverallEdgeToEdge;
        internal override BradeliaDimensionStyleType BradeliaDimensionStyleType => BradeliaDimensionStyleType.Linear;

        #region AddBelowText
        [AttributeDefaultValue(true)]
        public bool AddBelowText { get; set; } = true;

        #endregion

        #region IncludeX
        [AttributeDefaultValue(true)]
        public bool IncludeX { get; set; } = true;

        #endregion

        #region IncludeY
        [AttributeDefaultValue(true)]
        public bool IncludeY { get; set; } = true;

        #endregion

        #region IncludeZ
        [AttributeDefaultValue(true)]
        public bool IncludeZ { get; set; } = true;

        #endregion
    }
}
