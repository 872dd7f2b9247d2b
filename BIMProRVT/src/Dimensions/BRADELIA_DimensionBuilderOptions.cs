/*
 * Carries a flat set of dimensioning switches together with the angular and linear dimension types
 * to use. It is marked obsolete in favour of the dimension rule types. Both constructors set only
 * the two dimension types, so every other option keeps its default until it is assigned.
 */
using System;
using Dimensions.Common.Enumerations;
using Dimensions.Common.Interfaces;


namespace Dimensions
{
    [Obsolete("this is only in place for backwards compatibility - use IDimensionRules instead")]
    class BRADELIA_DimensionBuilderOptions
    {
        public bool AddBelowText { get; set; }
        public bool AddXyzDimensionsOnRollingOffsets { get; set; }
        public bool AllowOverlaps { get; set; }
        public bool AllowSingleElementSets { get; set; }
        public bool OLetsOnly { get; set; }
        public bool DimensionHangers { get; set; }
        /// <summary>
        /// Defaults to an empty string, while OLetDimensionType has no initializer and starts as
        /// null.
        /// </summary>
        public string DimensionTypeName { get; set; } = string.Empty;
        public string OLetDimensionType { get; set; }
        public OverallDimensionOptions OverallDimensionOption { get; set; }
        public AngularDimensionOptions AngularDimensionOption { get; set; }
        /// <summary>
        /// 1/(32*12) = 1/384. Read in decimal feet, as lengths are elsewhere in this code, that is
        /// one thirty-second of an inch.
        /// </summary>
        public double MinimumLength { get; set; } = 1d / (32 * 12);
        [Obsolete("Set but never used... Remove?")]
        public bool UseDatumDimensioning { get; set; }
        public bool UseHangersAsDatums { get; set; }
        public IMSUITE_DimensionType AngularDimensionType { get; set; }
        public IMSUITE_DimensionType LinearDimensionType { get; set; }

        public BRADELIA_DimensionBuilderOptions(IMSUITE_DimensionType angularDimensionType, IMSUITE_DimensionType linearDimensionType)
        {
            this.AngularDimensionType = angularDimensionType;
            this.LinearDimensionType = linearDimensionType;
        }

        public BRADELIA_DimensionBuilderOptions(IMSUITE_DimensionType angularDimensionType, IMSUITE_DimensionType linearDimensionType, Dimensions.DimensionRules.DimensionRule_Straights settings) : this(angularDimensionType, linearDimensionType)
        {
        }
    }
}
