/*
 * Holds two size models for hangers. InsulationInsert pairs a minimum and maximum Length with an
 * insert type and tests whether an MEP insulation size falls in that range. ChannelSize keeps
 * channel depth, width and thickness as doubles and compares them with a tolerance.
 * InsulationInsert copies through its copy constructor and Clone, and ChannelSize through an
 * internal Clone.
 */
using System;
using DirectShapeControl.Model.Enums;
using BradeLia.Maths;
using BradeLia.Maths.Units;

namespace DirectShapeModel
{
    /// <summary>
    ///     Use to define what hanger insert size will be used
    ///     given the MEP insulation size.
    /// </summary>
    public class InsulationInsert

    {
        /// <summary>
        /// Used only by the double overload of WithinRange when there is no usable maximum; a size
        /// within 0.0001 of MinSize.Value then counts as a match.
        /// </summary>
        private const double InsulationEqualityTolerance = 0.0001;
        public Length MinSize { get; set; }
        public Length MaxSize { get; set; }
        public InsulationInsertsTypes Type { get; set; }

        public InsulationInsert()
        {
        }

        public InsulationInsert(Length min, Length max, InsulationInsertsTypes type)
        {
            MinSize = min;
            MaxSize = max;
            Type = type;
        }

        /// <summary>
        /// Plain numbers are treated as FractionalFootInches values.
        /// </summary>
        public InsulationInsert(double min, double max, InsulationInsertsTypes type)
        {
            MinSize = new Length(min, LengthUnits.FractionalFootInches);
            MaxSize = new Length(max, LengthUnits.FractionalFootInches);
            Type = type;
        }

        public InsulationInsert(InsulationInsert model)
        {
            // The null-conditional calls keep a missing bound null instead of throwing.
            MinSize = model.MinSize?.Clone();
            MaxSize = model.MaxSize?.Clone();
            Type = model.Type;
        }

        /// <summary>
        /// Without a valid maximum, the insert matches one exact size through Length's == operator.
        /// Otherwise both bounds are exclusive: with MinSize 1 and MaxSize 2, a size of 1.5
        /// matches, but 1 or 2 does not.
        /// </summary>
        public bool WithinRange(Length mepSize)
        {
            if (MaxSize == null || !MaxSize.IsValid)
            {
                return mepSize == MinSize;
            }

            return MaxSize > mepSize && MinSize < mepSize;
        }

        public bool WithinRange(double mepSize)
        {
            // Unlike the Length overload, a zero maximum also counts as no maximum here, and the
            // single size is matched within a tolerance rather than exactly.
            if (MaxSize == null || !MaxSize.IsValid || MaxSize.Value == 0)
            {
                return mepSize.IsAlmostEqualTo(MinSize.Value, InsulationEqualityTolerance);
            }

            return MaxSize.Value > mepSize && MinSize.Value < mepSize;
        }

        public InsulationInsert Clone()
        {
            return new(this);
        }
    }

    public class ChannelSize
    {
        public double ChannelDepth { get; set; } = 0.13541666666666666;

        public double ChannelWidth { get; set; } = 0.13541666666666666;

        public double ChannelThikness { get; set; } =
            DirectShapeControl.Static.Constants.Geometry.Trapeze.TIER_MATERIAL_THICKNESS;

        public ChannelSize()
        {
        }

        public ChannelSize(Length channelDepth, Length channelWidth, Length channelThikness)
        {
            // Lengths are stored as their DecimalFeet value, and the double constructor below
            // takes its numbers unconverted.
            ChannelDepth = channelDepth[LengthUnits.DecimalFeet];
            ChannelWidth = channelWidth[LengthUnits.DecimalFeet];
            ChannelThikness = channelThikness[LengthUnits.DecimalFeet];
        }

        /// <summary>
        /// declare the value of channel depth, width and thickness
        /// </summary>
        /// <param name="channelDepth"></param>
        /// <param name="channelWidth"></param>
        /// <param name="channelThikness"></param>
        public ChannelSize(double channelDepth, double channelWidth, double channelThikness)
        {
            ChannelDepth = channelDepth;
            ChannelWidth = channelWidth;
            ChannelThikness = channelThikness;
        }

        public Length ChannelDepthLength()
        {
            // Wraps the stored number as a FractionalFootInches Length.
            return new Length(ChannelDepth, LengthUnits.FractionalFootInches);
        }

        public Length ChannelWidthLength()
        {
            return new Length(ChannelWidth, LengthUnits.FractionalFootInches);
        }

        public Length ChannelThiknessLength()
        {
            return new Length(ChannelThikness, LengthUnits.FractionalFootInches);
        }

        /// <summary>
        /// Each dimension may differ by up to 1e-06 and still count as equal.
        /// </summary>
        public bool Equals(ChannelSize other)
        {
            return other != null &&
                   ScalarMath.IsAlmostEqualTo(ChannelDepth, other.ChannelDepth, 1e-06) &&
                   ScalarMath.IsAlmostEqualTo(ChannelWidth, other.ChannelWidth, 1e-06) &&
                   ScalarMath.IsAlmostEqualTo(ChannelThikness, other.ChannelThikness, 1e-06);
        }

        public override bool Equals(object other)
        {
            return other != null && other is ChannelSize size && Equals(size);
        }

        internal ChannelSize Clone()
        {
            return new()
            {
                ChannelDepth = ChannelDepth,
                ChannelWidth = ChannelWidth,
                ChannelThikness = ChannelThikness
            };
        }

        public override int GetHashCode()
        {
            // Depth, width and thickness are folded in with the multiply-by-23 pattern, so their
            // order affects the result.
            var hash = 17 * 23 + ChannelDepth.GetHashCode();
            hash = hash * 23 + ChannelWidth.GetHashCode();
            hash = hash * 23 + ChannelThikness.GetHashCode();
            return hash;
        }
    }
}
