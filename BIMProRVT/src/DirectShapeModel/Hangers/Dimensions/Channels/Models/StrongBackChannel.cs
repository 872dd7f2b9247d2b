/*
 * Supplies the strongback trapeze tier sizes as eight ChannelSize rows, one for each listed size
 * from 3" to 15". Every row has a zero second length and the shared
 * Trapeze.TIER_MATERIAL_THICKNESS third length. The list goes to the TrapezeChannel base with a
 * second argument of 0. The class is exported to MEF as an IChannel and identifies itself through
 * the fixed StrongBack tier type.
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
    internal class StrongBackChannel : TrapezeChannel
    {
        /// <summary>
        /// The size strings carry no feet part, unlike the L-angle table, yet they are still parsed
        /// as FractionalFootInches. Length.Zero fills the second slot of every row, so anything
        /// that reads that length gets zero for all strongback sizes. Rows are ordered by ascending
        /// first length.
        /// </summary>
        public StrongBackChannel() : base(new List<ChannelSize>
        {
            new ChannelSize(new Length("3\"",LengthUnits.FractionalFootInches),
                            Length.Zero,
                            new Length(Trapeze.TIER_MATERIAL_THICKNESS,LengthUnits.FractionalFootInches)),
            new ChannelSize(new Length("4\"",LengthUnits.FractionalFootInches),
                            Length.Zero,
                            new Length(Trapeze.TIER_MATERIAL_THICKNESS,LengthUnits.FractionalFootInches)),
            new ChannelSize(new Length("5\"",LengthUnits.FractionalFootInches),
                            Length.Zero,
                            new Length(Trapeze.TIER_MATERIAL_THICKNESS,LengthUnits.FractionalFootInches)),
            new ChannelSize(new Length("6\"",LengthUnits.FractionalFootInches),
                            Length.Zero,
                            new Length(Trapeze.TIER_MATERIAL_THICKNESS,LengthUnits.FractionalFootInches)),
            new ChannelSize(new Length("8\"",LengthUnits.FractionalFootInches),
                            Length.Zero,
                            new Length(Trapeze.TIER_MATERIAL_THICKNESS,LengthUnits.FractionalFootInches)),
            new ChannelSize(new Length("10\"",LengthUnits.FractionalFootInches),
                            Length.Zero,
                            new Length(Trapeze.TIER_MATERIAL_THICKNESS,LengthUnits.FractionalFootInches)),
            new ChannelSize(new Length("12\"",LengthUnits.FractionalFootInches),
                            Length.Zero,
                            new Length(Trapeze.TIER_MATERIAL_THICKNESS,LengthUnits.FractionalFootInches)),
            new ChannelSize(new Length("15\"",LengthUnits.FractionalFootInches),
                            Length.Zero,
                            new Length(Trapeze.TIER_MATERIAL_THICKNESS,LengthUnits.FractionalFootInches))
        }, 0)
        { }

        public override string TierTypeDescription()
        {
            return TierType.GetDescription();
        }

        public override bool IsSameTrapezeHangerTierType(TrapezeHangerTierTypes hangerTierType)
        {
            // True only for TrapezeHangerTierTypes.StrongBack; every other value returns false.
            return TierType == hangerTierType;
        }

        /// <summary>
        /// Read by both TierTypeDescription and IsSameTrapezeHangerTierType, which keeps the
        /// description and the match in step.
        /// </summary>
        private TrapezeHangerTierTypes TierType => TrapezeHangerTierTypes.StrongBack;
    }
}
