/*
 * These rule types keep the plain rule names in XML: XmlType drops the _4_4_2_2 suffix, so
 * XmlSerializer writes and reads names such as DimensionRule_Offsets. Their options are read
 * through Get with a fallback and written through SetNotify, or SetNotifyValidate for the layout
 * rule. Options that choose a preview image also hand PreviewImagePath to SetNotify, and
 * PreviewImagePath turns the current options into an embedded bitmap. Each type supplies card
 * controls for the settings UI and a Clone built on CloneFields of its own class.
 * DimensionExtensions maps dimension enum values to factories for the unsuffixed rule types.
 */
using Dimensions.Common.Attributes;
using Dimensions.Common.Enumerations;
using Dimensions.Common.Interfaces;
using Dimensions.UI;
using Newtonsoft.Json;
using BradeLia.UI.Extensions;
using System;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Serialization;

namespace Dimensions.DimensionRules
{
#pragma warning disable 612, 618, 1591
    /// <summary>
    /// XmlType replaces the class name in XML with DimensionRule_Offsets. Renaming the class leaves
    /// the XML name alone, but changing this string changes what XmlSerializer writes and expects.
    /// </summary>
    [XmlType("DimensionRule_Offsets")]
    public class DimensionRule_Offsets_4_4_2_2 : IDimensionRule_4_4_2_2, IDimensionOptions_Linear, IBIMProSettingsRule
    {
        public override BradeLiaDimensions BradeLiaDimension => BradeLiaDimensions.Offsets;

        internal override BradeliaDimensionStyleType BradeliaDimensionStyleType => BradeliaDimensionStyleType.Linear;

        [AttributeDefaultValue(false)]
        public bool AddBelowText { get; set; }

        public override bool HideBelowTextOption => true;

        /// <summary>
        /// Offsets implement IBIMProSettingsRule rather than the expandable interface, so only this
        /// collapsed linear card is offered. Each call builds a new control.
        /// </summary>
        public UserControl GetCollapsedCard() =>
            new DimensionRule_Collapsed_Linear();

        /// <summary>
        /// Each Clone in this file passes its own class to CloneFields, so the copy is typed by the
        /// class being cloned. Add the same line with the right class to any new rule type.
        /// </summary>
        public override IBIMProSettingsRuleBase Clone() =>
            CloneFields<DimensionRule_Offsets_4_4_2_2>();
    }

    [XmlType("DimensionRule_OLets")]
    public class DimensionRule_OLets_4_4_2_2 : IDimensionRule_4_4_2_2, IDimensionOptions_Linear, IBIMProSettingsRuleExpandable
    {
        public override BradeLiaDimensions BradeLiaDimension => BradeLiaDimensions.OLets;
        internal override BradeliaDimensionStyleType BradeliaDimensionStyleType => BradeliaDimensionStyleType.Linear;

        [AttributeDefaultValue(true)]
        public bool AddBelowText
        {
            // In every getter here, the third argument to Get equals the property's
            // AttributeDefaultValue. Change both together, or an unset value will disagree with
            // the declared default.
            get => Get(nameof(AddBelowText), null, true);
            set => SetNotify(value);
        }

        #region OLeyStraightEndToDimension

        [AttributeDefaultValue(DimensionedEndOfStraight.NearestEnd)]
        public DimensionedEndOfStraight StraightEndToDimension 
        { 
            get => Get(nameof(StraightEndToDimension), null, DimensionedEndOfStraight.NearestEnd);
            // The preview getter below reads StraightEndToDimension, so the setter hands
            // PreviewImagePath to SetNotify as well, letting the change also cover the derived
            // image.
            set => SetNotify(value, nameof(PreviewImagePath));
        }

        public override ImageSource PreviewImagePath
        {
            get
            {
                // Each listed end option picks its own embedded bitmap. Any other value of the
                // enum reaches default and yields null, so anything showing this preview must cope
                // with no image.
                switch (StraightEndToDimension)
                {
                    case DimensionedEndOfStraight.SameEnd:
                        return EmbeddedResource.QuickDimension_OLets_SameEnd.BitmapImage;
                    case DimensionedEndOfStraight.BothEnds:
                        return EmbeddedResource.QuickDimension_OLets_BothEnds.BitmapImage;
                    case DimensionedEndOfStraight.NearestEnd:
                        return EmbeddedResource.QuickDimension_OLets_NearestEnd.BitmapImage;
                    default:
                        return null;
                }
            }
        }

        #endregion

        /// <summary>
        /// JsonIgnore and XmlIgnore keep this edit flag out of both JSON and XML. It is UI state
        /// only, and a reloaded rule reads the false fallback.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        [AttributeDefaultValue(false)]
        public bool IsBeingEdited
        {
            get => Get(nameof(IsBeingEdited), null, false);
            set => SetNotify(value);
        }

        public UserControl GetCollapsedCard() =>
            new DimensionRule_Collapsed_Linear();

        /// <summary>
        /// The expanded card wraps a fresh OLetOptions control in the shared linear expanded
        /// layout. Every call creates both controls anew.
        /// </summary>
        public UserControl GetExpandedCard() =>
            new DimensionRule_Expanded_Linear(new UI.DimensionBuilderOptions.OLetOptions());

        public override IBIMProSettingsRuleBase Clone() =>
            CloneFields<DimensionRule_OLets_4_4_2_2>();
    }

    [XmlType("DimensionRule_OverallRun")]
    public class DimensionRule_OverallRun_4_4_2_2 : IDimensionRule_4_4_2_2, IDimensionOptions_Linear, IBIMProSettingsRuleExpandable
    {
        /// <summary>
        /// Note the enum value is OverallRuns, plural, while the XML name is
        /// DimensionRule_OverallRun, singular.
        /// </summary>
        public override BradeLiaDimensions BradeLiaDimension => BradeLiaDimensions.OverallRuns;

        internal override BradeliaDimensionStyleType BradeliaDimensionStyleType => BradeliaDimensionStyleType.Linear;

        #region AddBelowText
        [AttributeDefaultValue(true)]
        public bool AddBelowText
        {
            get => Get(nameof(AddBelowText), null, true);
            set => SetNotify(value);
        }

        #endregion

        #region BreakAtTeesAndWyes

        [AttributeDefaultValue(true)]
        public bool BreakAtTeesAndWyes 
        {
            get => Get(nameof(BreakAtTeesAndWyes), null, true);
            // BreakAtTeesAndWyes, IncludeFittingToFitting and IncludeSuperSet each name
            // PreviewImagePath in their setters, because the preview is chosen from all three.
            // AddBelowText does not affect the image, so it names nothing extra.
            set => SetNotify(value, nameof(PreviewImagePath));
        }

        #endregion

        #region IncludeFittingToFitting

        [AttributeDefaultValue(true)]
        public bool IncludeFittingToFitting
        {
            get => Get(nameof(IncludeFittingToFitting), null, true);
            set => SetNotify(value, nameof(PreviewImagePath));
        }

        #endregion

        #region IncludeSuperSet

        [AttributeDefaultValue(false)]
        public bool IncludeSuperSet
        {
            get => Get(nameof(IncludeSuperSet), null, false);
            set => SetNotify(value, nameof(PreviewImagePath));
        }

        #endregion

        public override ImageSource PreviewImagePath
        {
            get
            {
                // The branches test the eight true/false combinations of the three toggles in
                // turn. For example, fitting-to-fitting true, break-at-tees false and superset
                // true fails the first five tests and returns the FittingToFitting_SuperSet image.
                if (IncludeFittingToFitting == false && BreakAtTeesAndWyes == false && IncludeSuperSet == false)
                {
                    return EmbeddedResource.QuickDimension_OverallRun_None.BitmapImage;
                }
                if (IncludeFittingToFitting == true && BreakAtTeesAndWyes == false && IncludeSuperSet == false)
                {
                    return EmbeddedResource.QuickDimension_OverallRun_FittingToFitting.BitmapImage;
                }
                if (IncludeFittingToFitting == false && BreakAtTeesAndWyes == true && IncludeSuperSet == false)
                {
                    return EmbeddedResource.QuickDimension_OverallRun_BreakAtTeesAndWyes.BitmapImage;
                }
                if (IncludeFittingToFitting == false && BreakAtTeesAndWyes == false && IncludeSuperSet == true)
                {
                    return EmbeddedResource.QuickDimension_OverallRun_SuperSet.BitmapImage;
                }
                // The defaults, true for fitting-to-fitting and break-at-tees with superset false,
                // land on this branch. A new rule therefore shows the
                // FittingToFitting_BreakAtTeesAndWyes preview.
                if (IncludeFittingToFitting == true && BreakAtTeesAndWyes == true && IncludeSuperSet == false)
                {
                    return EmbeddedResource.QuickDimension_OverallRun_FittingToFitting_BreakAtTeesAndWyes.BitmapImage;
                }
                if (IncludeFittingToFitting == true && BreakAtTeesAndWyes == false && IncludeSuperSet == true)
                {
                    return EmbeddedResource.QuickDimension_OverallRun_FittingToFitting_SuperSet.BitmapImage;
                }
                if (IncludeFittingToFitting == false && BreakAtTeesAndWyes == true && IncludeSuperSet == true)
                {
                    return EmbeddedResource.QuickDimension_OverallRun_BreakAtTeesAndWyes_SuperSet.BitmapImage;
                }
                if (IncludeFittingToFitting == true && BreakAtTeesAndWyes == true && IncludeSuperSet == true)
                {
                    return EmbeddedResource.QuickDimension_OverallRun_All.BitmapImage;
                }

                return null;
            }
        }

        [JsonIgnore]
        [XmlIgnore]
        [AttributeDefaultValue(false)]
        public bool IsBeingEdited
        {
            get => Get(nameof(IsBeingEdited), null, false);
            set => SetNotify(value);
        }

        public UserControl GetCollapsedCard() =>
            new DimensionRule_Collapsed_Linear();

        /// <summary>
        /// Overall runs pair the linear expanded layout with the OverallRuns options control.
        /// </summary>
        public UserControl GetExpandedCard() =>
            new DimensionRule_Expanded_Linear(new UI.DimensionBuilderOptions.OverallRuns());

        public override IBIMProSettingsRuleBase Clone() =>
            CloneFields<DimensionRule_OverallRun_4_4_2_2>();
    }

    /// <summary>
    /// Edge-to-edge has no PreviewImagePath override, so its setters name only the property itself.
    /// Its axis flags and below-text all default to true.
    /// </summary>
    [XmlType("DimensionRule_OverallEdgeToEdge")]
    public class DimensionRule_OverallEdgeToEdge_4_4_2_2 : IDimensionRule_4_4_2_2, IDimensionOptions_Linear, IBIMProSettingsRuleExpandable
    {
        public override BradeLiaDimensions BradeLiaDimension => BradeLiaDimensions.OverallEdgeToEdge;

        internal override BradeliaDimensionStyleType BradeliaDimensionStyleType => BradeliaDimensionStyleType.Linear;

        #region AddBelowText
        [AttributeDefaultValue(true)]
        public bool AddBelowText
        {
            get => Get(nameof(AddBelowText), null, true);
            set => SetNotify(value);
        }

        #endregion

        #region IncludeX
        [AttributeDefaultValue(true)]
        public bool IncludeX
        {
            get => Get(nameof(IncludeX), null, true);
            set => SetNotify(value);
        }

        #endregion

        #region IncludeY
        [AttributeDefaultValue(true)]
        public bool IncludeY
        {
            get => Get(nameof(IncludeY), null, true);
            set => SetNotify(value);
        }

        #endregion

        #region IncludeZ
        [AttributeDefaultValue(true)]
        public bool IncludeZ
        {
            get => Get(nameof(IncludeZ), null, true);
            set => SetNotify(value);
        }

        #endregion

        [JsonIgnore]
        [XmlIgnore]
        [AttributeDefaultValue(false)]
        public bool IsBeingEdited
        {
            get => Get(nameof(IsBeingEdited), null, false);
            set => SetNotify(value);
        }

        public UserControl GetCollapsedCard() =>
            new DimensionRule_Collapsed_Linear();

        /// <summary>
        /// The edge-to-edge expanded card uses the OverallSpool options control inside the linear
        /// layout.
        /// </summary>
        public UserControl GetExpandedCard() =>
            new DimensionRule_Expanded_Linear(new UI.DimensionBuilderOptions.OverallSpool());

        public override IBIMProSettingsRuleBase Clone() =>
            CloneFields<DimensionRule_OverallEdgeToEdge_4_4_2_2>();
    }

    [XmlType("DimensionRule_RollingOffsets")]
    public class DimensionRule_RollingOffsets_4_4_2_2 : IDimensionRule_4_4_2_2, IDimensionOptions_Linear, IBIMProSettingsRuleExpandable
    {
        public override BradeLiaDimensions BradeLiaDimension => BradeLiaDimensions.RollingOffsets;
        internal override BradeliaDimensionStyleType BradeliaDimensionStyleType => BradeliaDimensionStyleType.Linear;

        [AttributeDefaultValue(true)]
        public bool AddBelowText 
        {
            get => Get(nameof(AddBelowText), null, true);
            set => SetNotify(value);
        }

        #region DimensionStyle
        /// <summary>
        /// The property name CoodinateSystem is what nameof passes to Get, and it is also the name
        /// JSON and XML serialization use for it. Renaming it changes both.
        /// </summary>
        [AttributeDefaultValue(CoodinateSystems.LongestStraight)]
        public CoodinateSystems CoodinateSystem 
        { 
            get => Get(nameof(CoodinateSystem), null, CoodinateSystems.LongestStraight);
            // Changing the coordinate system also hands PreviewImagePath to SetNotify, since the
            // preview depends on it.
            set => SetNotify(value, nameof(PreviewImagePath));
        }

        public override ImageSource PreviewImagePath
        {
            get
            {
                // Unlike OLets, an unlisted coordinate system falls back to the LongestStraight
                // image rather than null, so no case here returns null directly.
                switch (CoodinateSystem)
                {
                    case CoodinateSystems.LongestStraight:
                        return EmbeddedResource.QuickDimension_RollingOffset_LongestStraight.BitmapImage;
                    case CoodinateSystems.ProjectCoordinates:
                        return EmbeddedResource.QuickDimension_RollingOffset_Project.BitmapImage;
                    default:
                        return EmbeddedResource.QuickDimension_RollingOffset_LongestStraight.BitmapImage;
                }
            }
        }

        #endregion

        [JsonIgnore]
        [XmlIgnore]
        [AttributeDefaultValue(false)]
        public bool IsBeingEdited
        {
            get => Get(nameof(IsBeingEdited), null, false);
            set => SetNotify(value);
        }

        public UserControl GetCollapsedCard() =>
            new DimensionRule_Collapsed_Linear();

        public UserControl GetExpandedCard() =>
            new DimensionRule_Expanded_Linear(new UI.DimensionBuilderOptions.RollingOffsets());

        public override IBIMProSettingsRuleBase Clone() =>
            CloneFields<DimensionRule_RollingOffsets_4_4_2_2>();
    }

    /// <summary>
    /// Angles and Rotations differ only in their dimension enum value. Both have an angular
    /// collapsed card, Include45s off by default, and no expanded card.
    /// </summary>
    [XmlType("DimensionRule_Angles")]
    public class DimensionRule_Angles_4_4_2_2 : IDimensionRule_4_4_2_2, IDimensionOptions_Angular, IBIMProSettingsRule
    {
        public override BradeLiaDimensions BradeLiaDimension => BradeLiaDimensions.Angles;
        internal override BradeliaDimensionStyleType BradeliaDimensionStyleType => BradeliaDimensionStyleType.Angular;

        [AttributeDefaultValue(false)]
        public bool Include45s
        {
            get => Get(nameof(Include45s), null, false);
            set => SetNotify(value);
        }

        public UserControl GetCollapsedCard() =>
            new DimensionRule_Collapsed_Angular();

        public override IBIMProSettingsRuleBase Clone() =>
            CloneFields<DimensionRule_Angles_4_4_2_2>();
    }

    [XmlType("DimensionRule_Rotations")]
    public class DimensionRule_Rotations_4_4_2_2 : IDimensionRule_4_4_2_2, IDimensionOptions_Angular, IBIMProSettingsRule
    {
        public override BradeLiaDimensions BradeLiaDimension => BradeLiaDimensions.Rotations;
        internal override BradeliaDimensionStyleType BradeliaDimensionStyleType => BradeliaDimensionStyleType.Angular;

        [AttributeDefaultValue(false)]
        public bool Include45s
        {
            get => Get(nameof(Include45s), null, false);
            set => SetNotify(value);
        }

        public UserControl GetCollapsedCard() =>
            new DimensionRule_Collapsed_Angular();

        public override IBIMProSettingsRuleBase Clone() =>
            CloneFields<DimensionRule_Rotations_4_4_2_2>();
    }

    /// <summary>
    /// Grid-to-grid has no preview or expanded card. Its DimensionStyle starts at None, and the
    /// validation below never looks at DimensionStyle, so None does not block a valid rule.
    /// </summary>
    [XmlType("DimensionRule_GridToGrid")]
    public class DimensionRule_GridToGrid_4_4_2_2 : IDimensionRule_4_4_2_2, IBIMProSettingsRule
    {
        #region DimensionStyle
        [AttributeDefaultValue(Common.Enumerations.DimensionStyleOptions.None)]
        public Common.Enumerations.DimensionStyleOptions DimensionStyle 
        { 
            get => Get(nameof(DimensionStyle), null, Common.Enumerations.DimensionStyleOptions.None);
            set => SetNotify(value);
        }

        #endregion

        public override BradeLiaDimensions BradeLiaDimension => BradeLiaDimensions.GridToGrid;
        internal override BradeliaDimensionStyleType BradeliaDimensionStyleType => BradeliaDimensionStyleType.Linear;

        public override IBIMProSettingsRuleBase Clone() =>
            CloneFields<DimensionRule_GridToGrid_4_4_2_2>();

        /// <summary>
        /// Validation starts from failure: box height 32, invalid, red. Each check either sets a
        /// message and returns, or lets the next check run. Only a rule that passes every check
        /// clears Status, shrinks the box to 0 and turns black.
        /// </summary>
        public virtual void ComputeIsValidRule()
        {
            WarningBoxHeight = 32;

            IsValidRule = false;
            StatusColor = System.Windows.Media.Brushes.Red;

            // IsNullOrWhiteSpace treats null, empty and blank names alike, so a DimensionType of
            // only spaces stops here with the red message.
            if (string.IsNullOrWhiteSpace(DimensionType))
            {
                Status = $@"Select a valid ""Dimension Type"".";
                return;
            }

            // A named type absent from the model is a soft failure. IsValidRule becomes true and
            // the color turns DarkGoldenrod, while the box keeps its 32 height so the warning
            // stays visible.
            if (DimensionTypeExistsInModel == false)
            {
                Status = $@"Dimension Type: ""{DimensionType}"" does not exist in this model. The default Dimension Type will be used.";
                IsValidRule = true;
                StatusColor = System.Windows.Media.Brushes.DarkGoldenrod;
                return;
            }

            Status = "";
            WarningBoxHeight = 0;

            IsValidRule = true;
            StatusColor = System.Windows.Media.Brushes.Black;
        }

        public UserControl GetCollapsedCard() =>
            new DimensionRule_Collapsed_Linear();
    }

    [XmlType("DimensionRule_Layout")]
    public class DimensionRule_Layout_4_4_2_2 : IDimensionRule_4_4_2_2, IBIMProSettingsRule
    {
        #region MeasureFrom
        /// <summary>
        /// MeasureFrom is the only setter here routed through SetNotifyValidate. ComputeIsValidRule
        /// rejects its None default, so a new layout rule fails validation until a reference is
        /// chosen.
        /// </summary>
        [AttributeDefaultValue(MeasurementReferenceOptions.None)]
        public MeasurementReferenceOptions MeasureFrom 
        { 
            get => Get(nameof(MeasureFrom), null, MeasurementReferenceOptions.None);
            set => SetNotifyValidate(value);
        }

        #endregion

        public override BradeLiaDimensions BradeLiaDimension => BradeLiaDimensions.Layout;
        internal override BradeliaDimensionStyleType BradeliaDimensionStyleType => BradeliaDimensionStyleType.Linear;

        public virtual void ComputeIsValidRule()
        {
            WarningBoxHeight = 32;

            IsValidRule = false;
            StatusColor = System.Windows.Media.Brushes.Red;

            // MeasureFrom is checked before DimensionType. With MeasureFrom None and a blank type,
            // only the Measure From message shows; choosing a reference then reveals the Dimension
            // Type message.
            if (MeasureFrom == MeasurementReferenceOptions.None)
            {
                Status = $@"Select a valid ""Measure From"" value.";
                return;
            }

            if (string.IsNullOrWhiteSpace(DimensionType))
            {
                Status = $@"Select a valid ""Dimension Type"".";
                return;
            }

            // As with grid-to-grid, a missing model type still counts as valid, with a warning
            // color and a message saying the default type is used.
            if (DimensionTypeExistsInModel == false)
            {
                Status = $@"Dimension Type: ""{DimensionType}"" does not exist in this model. The default Dimension Type will be used.";
                IsValidRule = true;
                StatusColor = System.Windows.Media.Brushes.DarkGoldenrod;
                return;
            }

            Status = "";
            WarningBoxHeight = 0;

            IsValidRule = true;
            StatusColor = System.Windows.Media.Brushes.Black;
        }

        public UserControl GetCollapsedCard() =>
            new DimensionRule_Collapsed_Linear();

        public override IBIMProSettingsRuleBase Clone() =>
            CloneFields<DimensionRule_Layout_4_4_2_2>();
    }

    static class DimensionExtensions
    {
        /// <summary>
        /// The map holds factories, not instances, so each lookup and invoke yields a new rule and
        /// callers never share state through it. It builds the unsuffixed rule types, not the
        /// _4_4_2_2 ones above. ReadOnlyDictionary permits no additions, and indexing a value that
        /// is not listed throws KeyNotFoundException, so use TryGetValue when the value may be
        /// absent.
        /// </summary>
        public static readonly ReadOnlyDictionary<BradeLiaDimensions, Func<IDimensionRule>> DimensionRuleMap = new
            ReadOnlyDictionary<BradeLiaDimensions, Func<IDimensionRule>>(
            new System.Collections.Generic.Dictionary<BradeLiaDimensions, Func<IDimensionRule>>()
            {
                { BradeLiaDimensions.GridToGrid, () => new DimensionRule_GridToGrid() },
                { BradeLiaDimensions.Layout, () => new DimensionRule_Layout() },
                { BradeLiaDimensions.Angles, () => new DimensionRule_Angles() },
                { BradeLiaDimensions.Rotations, () => new DimensionRule_Rotations() },
                { BradeLiaDimensions.Hangers, () => new DimensionRule_Hangers() },
                { BradeLiaDimensions.Offsets, () => new DimensionRule_Offsets() },
                { BradeLiaDimensions.OLets, () => new DimensionRule_OLets() },
                { BradeLiaDimensions.OverallRuns, () => new DimensionRule_OverallRun() },
                { BradeLiaDimensions.OverallEdgeToEdge, () => new DimensionRule_OverallEdgeToEdge() },
                { BradeLiaDimensions.RollingOffsets, () => new DimensionRule_RollingOffsets() },
                { BradeLiaDimensions.Straights, () => new DimensionRule_Straights() },
                { BradeLiaDimensions.Taps, () => new DimensionRule_Taps() },
            });
    }
#pragma warning restore 612, 618, 1591
}
