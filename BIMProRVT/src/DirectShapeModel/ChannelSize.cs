/*
 * Holds a channel's depth, width and thickness as plain doubles. One constructor converts Length
 * inputs to decimal feet, and the stored values are wrapped back into Length objects for display.
 * Equality is tolerant: each dimension is compared with ScalarMath.IsAlmostEqualTo. Clone copies
 * the three values into a new instance.
 */
using static DirectShapeControl.Static.Constants;
using BradeLia.Maths;
using BradeLia.Maths.Units;

namespace DirectShapeModel
{
    public class ChannelSize
    {
        #region Public properties

        /// <summary>
        /// Depth and width start at the same default value, and thickness defaults to the trapeze
        /// tier material thickness constant.
        /// </summary>
        public double ChannelDepth { get; set; } = 0.13541666666666666;

        public double ChannelWidth { get; set; } = 0.13541666666666666;

        public double ChannelThikness { get; set; } = Geometry.Trapeze.TIER_MATERIAL_THICKNESS;

        public string DisplayValue => $"{ChannelDepthLength().DisplayValue} x {ChannelWidthLength().DisplayValue} x {ChannelThiknessLength().DisplayValue}";

        #endregion

        #region Constructors

        public ChannelSize() { }

        public ChannelSize(Length channelDepth, Length channelWidth, Length channelThikness)
        {
            // Each Length is read in decimal feet before it is stored.
            ChannelDepth = channelDepth[LengthUnits.DecimalFeet];
            ChannelWidth = channelWidth[LengthUnits.DecimalFeet];
            ChannelThikness = channelThikness[LengthUnits.DecimalFeet];
        }

        public ChannelSize(double channelDepth, double channelWidth, double channelThikness)
        {
            ChannelDepth = channelDepth;
            ChannelWidth = channelWidth;
            ChannelThikness = channelThikness;
        }
        #endregion

        #region Public methods

        /// <summary>
        /// These wrap the raw stored double in a Length tagged FractionalFootInches without
        /// converting it. DisplayValue joins their display strings as depth x width x thickness.
        /// </summary>
        public Length ChannelDepthLength() => new Length(ChannelDepth, LengthUnits.FractionalFootInches);
        public Length ChannelWidthLength() => new Length(ChannelWidth, LengthUnits.FractionalFootInches);
        public Length ChannelThiknessLength() => new Length(ChannelThikness, LengthUnits.FractionalFootInches);

        public bool Equals(ChannelSize other)
        {
            return other != null && ScalarMath.IsAlmostEqualTo(ChannelDepth, other.ChannelDepth) &&
                ScalarMath.IsAlmostEqualTo(ChannelWidth, other.ChannelWidth) &&
                ScalarMath.IsAlmostEqualTo(ChannelThikness, other.ChannelThikness);
        }

        public override bool Equals(object other)
        {
            return other != null && other is ChannelSize sb && Equals(sb);
        }

        internal ChannelSize Clone() => new ChannelSize()
        {
            ChannelDepth = ChannelDepth,
            ChannelWidth = ChannelWidth,
            ChannelThikness = ChannelThikness
        };


        public override int GetHashCode()
        {
            unchecked
            {
                // Starts from 17*23 = 391. The depth hash is added and the sum multiplied by 23,
                // then the width hash is added and multiplied the same way, and the thickness hash
                // is added last. Unchecked lets the products wrap on overflow.
                const int Multiplier = 17;
                const int Factor = 23;
                var hashCode = Multiplier * Factor;

                hashCode = (hashCode + ChannelDepth.GetHashCode()) * Factor;
                hashCode = (hashCode + ChannelWidth.GetHashCode()) * Factor;
                hashCode = hashCode + ChannelThikness.GetHashCode();
                return hashCode;
            }
        }
        #endregion


    }
}
