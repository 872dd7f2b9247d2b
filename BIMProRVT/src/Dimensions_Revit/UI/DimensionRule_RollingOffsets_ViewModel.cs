/*
 * Wraps a DimensionRule_RollingOffsets for WPF binding and picks a preview image from the rule's
 * coordinate system. Property setters write straight into the rule. Setting CoodinateSystem also
 * hands PreviewImagePath's name to SetNotify, because that getter reads the same rule value and
 * its result changes with it.
 */
using Dimensions.Common.Enumerations;
using Dimensions.DimensionRules;
using BradeLia.UI.Extensions;
using System.Windows.Media;

namespace Dimensions_Revit.UI
{
    public class DimensionRule_RollingOffsets_ViewModel : IDimensionRule_ViewModel
    {
        internal DimensionRule_RollingOffsets DimensionRule
        {
            // The as-cast gives null if the base holds some other rule type. The constructor only
            // takes DimensionRule_RollingOffsets, so rules supplied there match.
            get => base.DimensionRule as DimensionRule_RollingOffsets;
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
        
        public CoodinateSystems CoodinateSystem
        {
            get => DimensionRule.CoodinateSystem;
            set
            {
                DimensionRule.CoodinateSystem = value;
                SetNotify(value, nameof(PreviewImagePath));
            }
        }
        
        public override ImageSource PreviewImagePath
        {
            get
            {
                // Guards against a missing rule so the preview getter returns no image instead of
                // dereferencing null.
                if (DimensionRule == null)
                    return null;

                switch (DimensionRule.CoodinateSystem)
                {
                    // LongestStraight shows the LongestStraight image, the same one the default
                    // branch uses for any other value.
                    case CoodinateSystems.LongestStraight:
                        return EmbeddedResource.QuickDimension_RollingOffset_LongestStraight.BitmapImage;
                    // ProjectCoordinates is the only value that selects the Project image.
                    case CoodinateSystems.ProjectCoordinates:
                        return EmbeddedResource.QuickDimension_RollingOffset_Project.BitmapImage;
                    default:
                        return EmbeddedResource.QuickDimension_RollingOffset_LongestStraight.BitmapImage;
                }
            }
        }

        public DimensionRule_RollingOffsets_ViewModel(DimensionRule_RollingOffsets dimensionRule)
            : base(dimensionRule)
        {
        }
    }
}
