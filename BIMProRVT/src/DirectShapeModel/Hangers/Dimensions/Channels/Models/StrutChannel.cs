/*
 * Supplies the strut trapeze tier sizes as six ChannelSize rows whose first lengths run from
 * 13/16" to 3 1/4". The list goes to the TrapezeChannel base with a second argument of 3, rather
 * than the 0 used by the L-angle and strongback tables. The class is exported to MEF as an
 * IChannel and matches only the Strut tier type.
 */
using System.ComponentModel.Composition;
using System.Collections.Generic;
using DirectShapeControl.Model.Enums;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;
using static DirectShapeControl.Static.Constants.Geometry;

namespace DirectShapeModel.Hangers.Dimensions.Channels.Models
{
    [Export(typeof(IChannel))]
    public class StrutChannel : TrapezeChannel
    {
        /// <summary>
        /// Every row has the same second length, given as a decimal number rather than a parsed
        /// string, and the same TIER_MATERIAL_THICKNESS third length, so only the first length
        /// tells the sizes apart. Rows are in ascending order of that first length. The trailing 3
        /// is the base constructor's second argument.
        /// </summary>
        public StrutChannel() : base(new List<ChannelSize>
        {
            new ChannelSize(new Length("0\' 0 13/16\"", LengthUnits.FractionalFootInches),
            new Length(0.13541666666666666, LengthUnits.FractionalFootInches),
            new Length(Trapeze.TIER_MATERIAL_THICKNESS, LengthUnits.FractionalFootInches)),
                            new ChannelSize(new Length("0\' 1\"", LengthUnits.FractionalFootInches),
            new Length(0.13541666666666666, LengthUnits.FractionalFootInches),
            new Length(Trapeze.TIER_MATERIAL_THICKNESS, LengthUnits.FractionalFootInches)),
                            new ChannelSize(new Length("0\' 1 3/8\"", LengthUnits.FractionalFootInches),
            new Length(0.13541666666666666, LengthUnits.FractionalFootInches),
            new Length(Trapeze.TIER_MATERIAL_THICKNESS, LengthUnits.FractionalFootInches)),
                            new ChannelSize(new Length("0\' 1 5/8\"", LengthUnits.FractionalFootInches),
            new Length(0.13541666666666666, LengthUnits.FractionalFootInches),
            new Length(Trapeze.TIER_MATERIAL_THICKNESS, LengthUnits.FractionalFootInches)),
                            new ChannelSize(new Length("0\' 2 7/16\"", LengthUnits.FractionalFootInches),
            new Length(0.13541666666666666, LengthUnits.FractionalFootInches),
            new Length(Trapeze.TIER_MATERIAL_THICKNESS, LengthUnits.FractionalFootInches)),
                            new ChannelSize(new Length("0\' 3 1/4\"", LengthUnits.FractionalFootInches),
            new Length(0.13541666666666666, LengthUnits.FractionalFootInches),
            new Length(Trapeze.TIER_MATERIAL_THICKNESS, LengthUnits.FractionalFootInches)),
        }, 3)
        { }

        public override string TierTypeDescription()
        {
            // The description comes from the fixed Strut value, so it is the same for every
            // instance.
            return TierType.GetDescription();
        }

        public override bool IsSameTrapezeHangerTierType(TrapezeHangerTierTypes hangerTierType)
        {
            // True only for TrapezeHangerTierTypes.Strut; any other value, defined or not, gives
            // false.
            return TierType == hangerTierType;
        }

        /// <summary>
        /// Shared by the description and the match check, so the two cannot disagree.
        /// </summary>
        private TrapezeHangerTierTypes TierType => TrapezeHangerTierTypes.Strut;
    }
}
