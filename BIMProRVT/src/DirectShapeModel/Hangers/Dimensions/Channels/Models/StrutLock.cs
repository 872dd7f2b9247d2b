/*
 * Supplies a size table identical to the strut table, with the same six rows and the same base
 * argument of 3, but keeps itself out of trapeze tier matching. Its tier type comes from the
 * CableMultiTierHangerTypes enum and is used only for the description. IsSameTrapezeHangerTierType
 * rejects every trapeze tier type. The class is still exported to MEF as an IChannel.
 */
using System.ComponentModel.Composition;
using System.Collections.Generic;
using DirectShapeControl.Model.Enums;
using DirectShapeModel.Enums;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;
using static DirectShapeControl.Static.Constants.Geometry;

namespace DirectShapeModel.Hangers.Dimensions.Channels.Models
{
    [Export(typeof(IChannel))]
    internal class StrutLock : TrapezeChannel
    {
        /// <summary>
        /// These rows duplicate the StrutChannel rows value for value; editing one table does not
        /// update the other.
        /// </summary>
        public StrutLock() : base(new List<ChannelSize>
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
            // The description is taken from CableMultiTierHangerTypes.DEFAULT, not from any
            // trapeze tier type.
            return TierType.GetDescription();
        }

        public override bool IsSameTrapezeHangerTierType(TrapezeHangerTierTypes hangerTierType)
        {
            // Returns false for every input, so no TrapezeHangerTierTypes value, Strut included,
            // selects this channel by tier type; the argument is never read.
            return false;
        }

        /// <summary>
        /// Belongs to CableMultiTierHangerTypes, not TrapezeHangerTierTypes, so it is not compared
        /// with the matching method's argument; its DEFAULT value only feeds TierTypeDescription.
        /// </summary>
        private CableMultiTierHangerTypes TierType => CableMultiTierHangerTypes.DEFAULT;
    }
}
