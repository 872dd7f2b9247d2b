/*
 * Holds the limits that decide which parallel runs are grouped for hanger placement: horizontal
 * and vertical offsets, overall width, slope tolerance, minimum run count and split type. The rule
 * is serialized with Newtonsoft.Json, copied by Clone, and compared by AreSame, which checks each
 * measure within a tolerance after converting it to one unit. GetInfinityRule and GetSingleRule
 * build the two extremes: every limit at its largest, or every limit at zero with no splitting.
 */
using BradeLia.Maths.Units;
using Newtonsoft.Json;
using System.ComponentModel;
using BradeLia.Common.Enumerations;
using DirectShapeControl.Static;

namespace DirectShapeControl.Model
{
    public class DirectHangerPlacementRuleModel : HangerWorksPro.RunSplitting.IParallelRunGroupingRule
    {
        /// <summary>
        /// Always true and never serialized, because it is computed rather than stored.
        /// </summary>
        [JsonIgnore]
        public bool IsMultiTier => true;

        /// <summary>
        /// These default lengths are built in FractionalFootInches units, while AreSame reads them
        /// back in decimal feet.
        /// </summary>
        public Length MaxHorizontalOffset { get; set; } = new Length( 10, LengthUnits.FractionalFootInches );

        public Length MaxVerticalOffset { get; set; } = new Length( 1, LengthUnits.FractionalFootInches );

        public Length MaxOverallWidth { get; set; } = new Length( 10, LengthUnits.FractionalFootInches );


        /// <summary>
        /// Gets or sets the slope tolerance for the placement rule, used to determine which lines at which slope are grouped
        /// for  placement.
        /// </summary>
        public Angle SlopeTolerance { get; set; } = new Angle( 0.0, AngleUnits.Radians );

        public int MinNumberOfRun { get; set; } = 0;

        /// <summary>
        /// When deserialized JSON lacks this field, Populate assigns EvenGroupSize; an object made
        /// by the parameterless constructor instead holds the enum's default value.
        /// </summary>
        [DefaultValue(ParallelRunGrouping_SplitType.EvenGroupSize)]
        [JsonProperty( DefaultValueHandling = DefaultValueHandling.Populate, NullValueHandling = NullValueHandling.Ignore )]
        public ParallelRunGrouping_SplitType ParallelRunsSplitType { get; set; }

        public DirectHangerPlacementRuleModel()
        {
            
        }

        public DirectHangerPlacementRuleModel( Length maxHorizontalOffset, Length maxVerticalOffset,
            Length maxOverallWidth, Angle slopeTolerance, int minNumberOfRun, ParallelRunGrouping_SplitType parallelRunsSplitType )
        {
            MaxHorizontalOffset = maxHorizontalOffset;
            MaxVerticalOffset = maxVerticalOffset;
            MaxOverallWidth = maxOverallWidth;
            SlopeTolerance = slopeTolerance;
            MinNumberOfRun = minNumberOfRun;
            ParallelRunsSplitType = parallelRunsSplitType;
        }

        /// <summary>
        /// Calls Clone on each Length and Angle rather than handing the same instances to the new
        /// rule.
        /// </summary>
        public DirectHangerPlacementRuleModel Clone()
        {
            return new DirectHangerPlacementRuleModel(
                MaxHorizontalOffset.Clone(), 
                MaxVerticalOffset.Clone(),
                MaxOverallWidth.Clone(), 
                SlopeTolerance.Clone(), 
                MinNumberOfRun, 
                ParallelRunsSplitType );
        }

        /// <summary>
        /// Null gives false. Lengths are compared in decimal feet and the angle in radians, each
        /// within Constants.Geometry.E, and the run count must match exactly; for example, equal
        /// offsets with run counts 1 and 2 give false.
        /// </summary>
        public bool AreSame( DirectHangerPlacementRuleModel rule )
        {
            if ( rule == null ) return false;
            var horizontalOffsetSame = 
                System.Math.Abs( MaxHorizontalOffset[ LengthUnits.DecimalFeet] - 
                                 rule.MaxHorizontalOffset[ LengthUnits.DecimalFeet] ) <= Constants.Geometry.E;
            var verticalOffsetSame = 
                System.Math.Abs( MaxVerticalOffset[ LengthUnits.DecimalFeet] - 
                                 rule.MaxVerticalOffset[ LengthUnits.DecimalFeet] ) <= Constants.Geometry.E;
            var overallWidthSame  = 
                System.Math.Abs( MaxOverallWidth[ LengthUnits.DecimalFeet] -
                                 rule.MaxOverallWidth[ LengthUnits.DecimalFeet] ) <= Constants.Geometry.E;

            var slopeToleranceSame = 
                System.Math.Abs( SlopeTolerance[ AngleUnits.Radians] - 
                                 rule.SlopeTolerance[ AngleUnits.Radians] ) <= Constants.Geometry.E;

            var runCountSame = MinNumberOfRun == rule.MinNumberOfRun;
            return horizontalOffsetSame && verticalOffsetSame && overallWidthSame && slopeToleranceSame && runCountSame;
        }

        /// <summary>
        /// Each length is double.MaxValue and the slope tolerance is π radians, a half turn, with
        /// no minimum run count.
        /// </summary>
        public static DirectHangerPlacementRuleModel GetInfinityRule()
        {
            const double seed = double.MaxValue;
            return new DirectHangerPlacementRuleModel(
                new Length( seed, LengthUnits.FractionalFootInches ),
                new Length( seed, LengthUnits.FractionalFootInches ), 
                new Length( seed, LengthUnits.FractionalFootInches ),
                new Angle( System.Math.PI, AngleUnits.Radians ), 0 , ParallelRunGrouping_SplitType.EvenGroupSize );
        }
        
        /// <summary>
        /// Every limit is zero and the split type is None; the method is visible only within the
        /// assembly.
        /// </summary>
        internal static DirectHangerPlacementRuleModel GetSingleRule()
        {
            const double defaultValue = 0.0;
            return new DirectHangerPlacementRuleModel(
                new Length( defaultValue, LengthUnits.FractionalFootInches ),
                new Length( defaultValue, LengthUnits.FractionalFootInches ),
                new Length( defaultValue, LengthUnits.FractionalFootInches ),
                new Angle( defaultValue, AngleUnits.Radians ), 0, ParallelRunGrouping_SplitType.None );
        }
    }
}
