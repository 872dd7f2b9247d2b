/*
 * Supplies the catalog of L-angle trapeze tier sizes, along with the rules for recognizing and
 * labeling them. The constructor passes a fixed list of forty-five ChannelSize entries to the
 * TrapezeChannel base, with a second argument of 0. Each entry is built from three lengths in the
 * FractionalFootInches format. The class is exported through MEF as an IChannel, so a composition
 * container creates it with the parameterless constructor. Callers match it to a hanger tier with
 * IsSameTrapezeHangerTierType, name it with TierTypeDescription and label each size with
 * GetDisplayValue; the first two rely on the single TierType value, LAngle.
 */
using System.ComponentModel.Composition;
using System.Collections.Generic;
using DirectShapeControl.Model.Enums;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;

namespace DirectShapeModel.Hangers.Dimensions.Channels.Models
{
    /// <summary>
    /// The MEF Export attribute publishes this class under the IChannel contract, so it is
    /// discovered by whatever imports IChannel rather than being built directly; removing the
    /// attribute takes L-angle sizes out of any composed set of channels.
    /// </summary>
    [Export(typeof(IChannel))]
    internal class LChannel : TrapezeChannel
    {
        /// <summary>
        /// Builds a new size table for each instance. In every entry the first two lengths are
        /// equal and only the third varies, so groups of rows share the first two values; for
        /// example, seven rows at 0' 4" differ only in a third value running from 3/4" down to
        /// 1/4". Groups follow an ascending first length from 1 5/8" to 6". Within a group the
        /// third value ascends for 2" and descends for every later group. The list is handed to the
        /// base in exactly this order, with no sorting here. Only the first entry takes its third
        /// length from Trapeze.TIER_MATERIAL_THICKNESS instead of a literal, so changing that
        /// constant changes this row. The trailing 0 is the base constructor's second argument.
        /// </summary>
        public LChannel() : base(new List<ChannelSize>
        {
            new ChannelSize(new Length("0\' 1 5/8\"", LengthUnits.FractionalFootInches),
            new Length("0\' 1 5/8\"", LengthUnits.FractionalFootInches),
            new Length(DirectShapeControl.Static.Constants.Geometry.Trapeze.TIER_MATERIAL_THICKNESS, LengthUnits.FractionalFootInches)),
                            new ChannelSize(new Length("0\' 2\"", LengthUnits.FractionalFootInches),
            new Length("0\' 2\"", LengthUnits.FractionalFootInches),
            new Length("0\' 0 1/8\"", LengthUnits.FractionalFootInches)),
                            new ChannelSize(new Length("0\' 2\"", LengthUnits.FractionalFootInches),
            new Length("0\' 2\"", LengthUnits.FractionalFootInches),
            new Length("0\' 0 3/16\"", LengthUnits.FractionalFootInches)),
                            new ChannelSize(new Length("0\' 2\"", LengthUnits.FractionalFootInches),
            new Length("0\' 2\"", LengthUnits.FractionalFootInches),
            new Length("0\' 0 1/4\"", LengthUnits.FractionalFootInches)),
                            new ChannelSize(new Length("0\' 2\"", LengthUnits.FractionalFootInches),
            new Length("0\' 2\"", LengthUnits.FractionalFootInches),
            new Length("0\' 0 5/16\"", LengthUnits.FractionalFootInches)),
                            new ChannelSize(new Length("0\' 2\"", LengthUnits.FractionalFootInches),
            new Length("0\' 2\"", LengthUnits.FractionalFootInches),
            new Length("0\' 0 3/8\"", LengthUnits.FractionalFootInches)),
                            new ChannelSize(new Length("0\' 2 1/2\"", LengthUnits.FractionalFootInches),
            new Length("0\' 2 1/2\"", LengthUnits.FractionalFootInches),
            new Length("0\' 0 1/2\"", LengthUnits.FractionalFootInches)),
                            new ChannelSize(new Length("0\' 2 1/2\"", LengthUnits.FractionalFootInches),
            new Length("0\' 2 1/2\"", LengthUnits.FractionalFootInches),
            new Length("0\' 0 3/8\"", LengthUnits.FractionalFootInches)),
                            new ChannelSize(new Length("0\' 2 1/2\"", LengthUnits.FractionalFootInches),
            new Length("0\' 2 1/2\"", LengthUnits.FractionalFootInches),
            new Length("0\' 0 5/16\"", LengthUnits.FractionalFootInches)),
                            new ChannelSize(new Length("0\' 2 1/2\"", LengthUnits.FractionalFootInches),
            new Length("0\' 2 1/2\"", LengthUnits.FractionalFootInches),
            new Length("0\' 0 1/4\"", LengthUnits.FractionalFootInches)),
                            new ChannelSize(new Length("0\' 2 1/2\"", LengthUnits.FractionalFootInches),
            new Length("0\' 2 1/2\"", LengthUnits.FractionalFootInches),
            new Length("0\' 0 3/16\"", LengthUnits.FractionalFootInches)),
                            new ChannelSize(new Length("0\' 3\"", LengthUnits.FractionalFootInches),
            new Length("0\' 3\"", LengthUnits.FractionalFootInches),
            new Length("0\' 0 1/2\"", LengthUnits.FractionalFootInches)),
                            new ChannelSize(new Length("0\' 3\"", LengthUnits.FractionalFootInches),
             new Length("0\' 3\"", LengthUnits.FractionalFootInches),
            new Length("0\' 0 7/16\"", LengthUnits.FractionalFootInches)),
                            new ChannelSize(new Length("0\' 3\"", LengthUnits.FractionalFootInches),
            new Length("0\' 3\"", LengthUnits.FractionalFootInches),
            new Length("0\' 0 3/8\"", LengthUnits.FractionalFootInches)),
                            new ChannelSize(new Length("0\' 3\"", LengthUnits.FractionalFootInches),
            new Length("0\' 3\"", LengthUnits.FractionalFootInches),
            new Length("0\' 0 5/16\"", LengthUnits.FractionalFootInches)),
                            new ChannelSize(new Length("0\' 3\"", LengthUnits.FractionalFootInches),
            new Length("0\' 3\"", LengthUnits.FractionalFootInches),
            new Length("0\' 0 1/4\"", LengthUnits.FractionalFootInches)),
                            new ChannelSize(new Length("0\' 3\"", LengthUnits.FractionalFootInches),
            new Length("0\' 3\"", LengthUnits.FractionalFootInches),
            new Length("0\' 0 3/16\"", LengthUnits.FractionalFootInches)),
                            new ChannelSize(new Length("0\' 3 1/2\"", LengthUnits.FractionalFootInches),
            new Length("0\' 3 1/2\"", LengthUnits.FractionalFootInches),
            new Length("0\' 0 1/2\"", LengthUnits.FractionalFootInches)),
                            new ChannelSize(new Length("0\' 3 1/2\"", LengthUnits.FractionalFootInches),
            new Length("0\' 3 1/2\"", LengthUnits.FractionalFootInches),
            new Length("0\' 0 7/16\"", LengthUnits.FractionalFootInches)),
                            new ChannelSize(new Length("0\' 3 1/2\"", LengthUnits.FractionalFootInches),
            new Length("0\' 3 1/2\"", LengthUnits.FractionalFootInches),
            new Length("0\' 0 3/8\"", LengthUnits.FractionalFootInches)),
                            new ChannelSize(new Length("0\' 3 1/2\"", LengthUnits.FractionalFootInches),
            new Length("0\' 3 1/2\"", LengthUnits.FractionalFootInches),
            new Length("0\' 0 5/16\"", LengthUnits.FractionalFootInches)),
                            new ChannelSize(new Length("0\' 3 1/2\"", LengthUnits.FractionalFootInches),
            new Length("0\' 3 1/2\"", LengthUnits.FractionalFootInches),
            new Length("0\' 0 1/4\"", LengthUnits.FractionalFootInches)),
                            new ChannelSize(new Length("0\' 4\"", LengthUnits.FractionalFootInches),
            new Length("0\' 4\"", LengthUnits.FractionalFootInches),
            new Length("0\' 0 3/4\"", LengthUnits.FractionalFootInches)),
                            new ChannelSize(new Length("0\' 4\"", LengthUnits.FractionalFootInches),
            new Length("0\' 4\"", LengthUnits.FractionalFootInches),
            new Length("0\' 0 5/8\"", LengthUnits.FractionalFootInches)),
                            new ChannelSize(new Length("0\' 4\"", LengthUnits.FractionalFootInches),
            new Length("0\' 4\"", LengthUnits.FractionalFootInches),
            new Length("0\' 0 1/2\"", LengthUnits.FractionalFootInches)),
                            new ChannelSize(new Length("0\' 4\"", LengthUnits.FractionalFootInches),
            new Length("0\' 4\"", LengthUnits.FractionalFootInches),
            new Length("0\' 0 7/16\"", LengthUnits.FractionalFootInches)),
                            new ChannelSize(new Length("0\' 4\"", LengthUnits.FractionalFootInches),
            new Length("0\' 4\"", LengthUnits.FractionalFootInches),
            new Length("0\' 0 3/8\"", LengthUnits.FractionalFootInches)),
                            new ChannelSize(new Length("0\' 4\"", LengthUnits.FractionalFootInches),
            new Length("0\' 4\"", LengthUnits.FractionalFootInches),
            new Length("0\' 0 5/16\"", LengthUnits.FractionalFootInches)),
                            new ChannelSize(new Length("0\' 4\"", LengthUnits.FractionalFootInches),
            new Length("0\' 4\"", LengthUnits.FractionalFootInches),
            new Length("0\' 0 1/4\"", LengthUnits.FractionalFootInches)),
                            new ChannelSize(new Length("0\' 5\"", LengthUnits.FractionalFootInches),
            new Length("0\' 5\"", LengthUnits.FractionalFootInches),
            new Length("0\' 0 7/8\"", LengthUnits.FractionalFootInches)),
                            new ChannelSize(new Length("0\' 5\"", LengthUnits.FractionalFootInches),
            new Length("0\' 5\"", LengthUnits.FractionalFootInches),
            new Length("0\' 0 3/4\"", LengthUnits.FractionalFootInches)),
                            new ChannelSize(new Length("0\' 5\"", LengthUnits.FractionalFootInches),
            new Length("0\' 5\"", LengthUnits.FractionalFootInches),
            new Length("0\' 0 5/8\"", LengthUnits.FractionalFootInches)),
                            new ChannelSize(new Length("0\' 5\"", LengthUnits.FractionalFootInches),
            new Length("0\' 5\"", LengthUnits.FractionalFootInches),
            new Length("0\' 0 1/2\"", LengthUnits.FractionalFootInches)),
                            new ChannelSize(new Length("0\' 5\"", LengthUnits.FractionalFootInches),
            new Length("0\' 5\"", LengthUnits.FractionalFootInches),
            new Length("0\' 0 7/16\"", LengthUnits.FractionalFootInches)),
                            new ChannelSize(new Length("0\' 5\"", LengthUnits.FractionalFootInches),
            new Length("0\' 5\"", LengthUnits.FractionalFootInches),
            new Length("0\' 0 3/8\"", LengthUnits.FractionalFootInches)),
                            new ChannelSize(new Length("0\' 5\"", LengthUnits.FractionalFootInches),
            new Length("0\' 5\"", LengthUnits.FractionalFootInches),
            new Length("0\' 0 5/16\"", LengthUnits.FractionalFootInches)),
                            new ChannelSize(new Length("0\' 6\"", LengthUnits.FractionalFootInches),
            new Length("0\' 6\"", LengthUnits.FractionalFootInches),
            new Length("0\' 1\"", LengthUnits.FractionalFootInches)),
                            new ChannelSize(new Length("0\' 6\"", LengthUnits.FractionalFootInches),
            new Length("0\' 6\"", LengthUnits.FractionalFootInches),
            new Length("0\' 0 7/8\"", LengthUnits.FractionalFootInches)),
                            new ChannelSize(new Length("0\' 6\"", LengthUnits.FractionalFootInches),
            new Length("0\' 6\"", LengthUnits.FractionalFootInches),
            new Length("0\' 0 3/4\"", LengthUnits.FractionalFootInches)),
                            new ChannelSize(new Length("0\' 6\"", LengthUnits.FractionalFootInches),
            new Length("0\' 6\"", LengthUnits.FractionalFootInches),
            new Length("0\' 0 5/8\"", LengthUnits.FractionalFootInches)),
                            new ChannelSize(new Length("0\' 6\"", LengthUnits.FractionalFootInches),
            new Length("0\' 6\"", LengthUnits.FractionalFootInches),
            new Length("0\' 0 9/16\"", LengthUnits.FractionalFootInches)),
                            new ChannelSize(new Length("0\' 6\"", LengthUnits.FractionalFootInches),
            new Length("0\' 6\"", LengthUnits.FractionalFootInches),
            new Length("0\' 0 1/2\"", LengthUnits.FractionalFootInches)),
                            new ChannelSize(new Length("0\' 6\"", LengthUnits.FractionalFootInches),
            new Length("0\' 6\"", LengthUnits.FractionalFootInches),
            new Length("0\' 0 7/16\"", LengthUnits.FractionalFootInches)),
                            new ChannelSize(new Length("0\' 6\"", LengthUnits.FractionalFootInches),
            new Length("0\' 6\"", LengthUnits.FractionalFootInches),
            new Length("0\' 0 3/8\"", LengthUnits.FractionalFootInches)),
                            new ChannelSize(new Length("0\' 6\"", LengthUnits.FractionalFootInches),
            new Length("0\' 6\"", LengthUnits.FractionalFootInches),
            new Length("0\' 0 5/16\"", LengthUnits.FractionalFootInches)),
        }, 0)
        { }

        /// <summary>
        /// Returns the GetDescription text of the fixed LAngle value held in TierType, so every
        /// LChannel instance reports the same description.
        /// </summary>
        public override string TierTypeDescription()
        {
            return TierType.GetDescription();
        }

        /// <summary>
        /// Returns true only when the argument equals TierType, that is LAngle.
        /// </summary>
        public override bool IsSameTrapezeHangerTierType(TrapezeHangerTierTypes hangerTierType)
        {
            // This is plain enum equality, so every other TrapezeHangerTierTypes value yields
            // false, including a value cast from a number that is not a defined member.
            return TierType == hangerTierType;
        }

        /// <summary>
        /// Builds a label of the form depth x width x thickness from the three length accessors of
        /// the given size. Each length is formatted in fractional inches rather than feet and
        /// inches, and the inch marks are then stripped. For example, if the three accessors format
        /// as 2", 2" and 1/8", the result is 2 x 2 x 1/8.
        /// </summary>
        public override string GetDisplayValue(ChannelSize cs)
        {
            // Replace removes every double-quote character in each formatted piece, not only a
            // trailing one, before the pieces are joined with " x " separators; the result
            // therefore carries no unit marks at all.
            return cs.ChannelDepthLength().Format(LengthUnits.FractionalInches).Replace("\"", "") + " x " +
                    cs.ChannelWidthLength().Format(LengthUnits.FractionalInches).Replace("\"", "") + " x " +
                    cs.ChannelThiknessLength().Format(LengthUnits.FractionalInches).Replace("\"", "");
        }

        /// <summary>
        /// This is the single source of the tier type for this class: both TierTypeDescription and
        /// IsSameTrapezeHangerTierType read it, so changing it changes the description and the
        /// matching together. As an expression-bodied property it returns the constant on each read
        /// and holds no state.
        /// </summary>
        private TrapezeHangerTierTypes TierType => TrapezeHangerTierTypes.LAngle;
    }
}
