/*
 * Holds an older set of dimension-building options: the angular and linear dimension types given
 * at construction, plus flags, enum choices, a type name and a minimum length that dimension
 * building can read. The class is marked obsolete in favour of the dimension rule interfaces, and
 * apart from the two constructors it holds only settable properties, some with defaults.
 */
using Dimensions.Common.Constants;
using Dimensions.Common.Interfaces;
using Dimensions.Common.Enumerations;
using Dimensions.DimensionRules;

namespace Dimensions
{
    [System.Obsolete("this is only in place for backwards compatibility - use IDimensionRules instead")]
    internal class BRADELIA_DimensionBuilderOptions_4_4_2_2
    {

        /// <summary>
        /// Only the two dimension types are assigned here; every other property keeps its
        /// initializer or its type's default until set.
        /// </summary>
        public BRADELIA_DimensionBuilderOptions_4_4_2_2(IMSUITE_DimensionType angularDimensionType, IMSUITE_DimensionType linearDimensionType)
        {
            AngularDimensionType = angularDimensionType;
            LinearDimensionType = linearDimensionType;
        }


        /// <summary>
        /// Chains to the two-type constructor, so both dimension types are set the same way.
        /// </summary>
        public BRADELIA_DimensionBuilderOptions_4_4_2_2(IMSUITE_DimensionType angularDimensionType, IMSUITE_DimensionType linearDimensionType, DimensionRule_Straights_4_4_2_2 settings) : this(angularDimensionType, linearDimensionType)
        {


        }

        #region -- Properties Parameters

        /// <summary>
        /// Starts as an empty string rather than null, so readers can compare or test it without a
        /// null check.
        /// </summary>
        public string DimensionTypeName { get; set; } = string.Empty;
        [System.Obsolete("Set but never used... Remove?")]
        public bool UseDatumDimensioning { get; set; }
        public bool AddBelowText { get; set; }
        public bool AddXyzDimensionsOnRollingOffsets { get; set; }
        public bool AllowOverlaps { get; set; }
        public bool AllowSingleElementSets { get; set; }
        public bool OLetsOnly { get; set; }
        public bool DimensionHangers { get; set; }

        /// <summary>
        /// Has no initializer, so it stays null until a caller sets it.
        /// </summary>
        public string OLetDimensionType { get; set; }
        public OverallDimensionOptions OverallDimensionOption { get; set; }
        public AngularDimensionOptions AngularDimensionOption { get; set; }
        public bool UseHangersAsDatums { get; set; }

        public IMSUITE_DimensionType AngularDimensionType { get; set; }
        public IMSUITE_DimensionType LinearDimensionType { get; set; }

        /// <summary>
        /// Defaults to a small positive value rather than zero, so a zero-length threshold is never
        /// the starting point.
        /// </summary>
        public double MinimumLength { get; set; } = 0.0026041666666666665;

        #endregion -- Properties Parameters
    }
}
