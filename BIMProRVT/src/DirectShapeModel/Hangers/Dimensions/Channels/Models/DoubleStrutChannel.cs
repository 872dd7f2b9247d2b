/*
 * Defines the double strut channel dimension set and exports it as IChannel, so the composition
 * container hands it to ChannelManager. The constructor passes six ChannelSize entries and the
 * value 3 to the TrapezeChannel base. The entries differ only in their first length, which rises
 * from 13/16" to 3 1/4". The second length is always the same fixed number, and the third is
 * always the shared tier material thickness constant. The tier type is fixed at DoubleStrut, and
 * both overrides derive from it, so ChannelManager can find this class by enum or by description.
 */
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using DirectShapeControl.Static;
using DirectShapeControl.Model.Enums;

namespace DirectShapeModel.Hangers.Dimensions.Channels.Models
{
    /// <summary>
    /// The export attribute puts this class in the container's IChannel exports even though the
    /// class itself is not public. It also needs the parameterless constructor below.
    /// </summary>
    [Export(typeof(IChannel))]
    class DoubleStrutChannel : TrapezeChannel
    {
        /// <summary>
        /// The entries are listed in ascending order of bottom plate thickness. The width and leave
        /// width are repeated in every entry, so changing either one means editing all six entries.
        /// </summary>
        public DoubleStrutChannel() : base(new List<ChannelSize>
        {
            new ChannelSize
            (
                //DualAngelBottomPlateThickness
                new Length("0' 0 13/16\"", LengthUnits.FractionalFootInches),
                //DualAngelWidth
                new Length(0.135416666666666666666666666666666666, LengthUnits.FractionalFootInches),
                //DualAngelLeaveWidth
                new Length(Constants.Geometry.Trapeze.TIER_MATERIAL_THICKNESS, LengthUnits.FractionalFootInches)
            ),
            new ChannelSize
            (
                //DualAngelBottomPlateThickness
                new Length("0' 1\"", LengthUnits.FractionalFootInches),
                //DualAngelWidth
                new Length(0.135416666666666666666666666666666666, LengthUnits.FractionalFootInches),
                //DualAngelLeaveWidth
                new Length(Constants.Geometry.Trapeze.TIER_MATERIAL_THICKNESS, LengthUnits.FractionalFootInches)

            ),
            new ChannelSize
            (
                //DualAngelBottomPlateThickness
                new Length("0' 1 3/8\"", LengthUnits.FractionalFootInches),
                //DualAngelWidth
                new Length(0.135416666666666666666666666666666666, LengthUnits.FractionalFootInches),
                //DualAngelLeaveWidth
                new Length(Constants.Geometry.Trapeze.TIER_MATERIAL_THICKNESS, LengthUnits.FractionalFootInches)

            ),
            new ChannelSize
            (
                //DualAngelBottomPlateThickness
                new Length("0' 1 5/8\"", LengthUnits.FractionalFootInches),
                //DualAngelWidth
                new Length(0.135416666666666666666666666666666666, LengthUnits.FractionalFootInches),
                //DualAngelLeaveWidth
                new Length(Constants.Geometry.Trapeze.TIER_MATERIAL_THICKNESS, LengthUnits.FractionalFootInches)

            ),
            new ChannelSize
            (
                //DualAngelBottomPlateThickness
                new Length("0' 2 7/16\"", LengthUnits.FractionalFootInches),
                //DualAngelWidth
                new Length(0.135416666666666666666666666666666666, LengthUnits.FractionalFootInches),
                //DualAngelLeaveWidth
                new Length(Constants.Geometry.Trapeze.TIER_MATERIAL_THICKNESS, LengthUnits.FractionalFootInches)

            ),
            new ChannelSize
            (
                //DualAngelBottomPlateThickness
                new Length("0' 3 1/4\"", LengthUnits.FractionalFootInches),
                //DualAngelWidth
                new Length(0.135416666666666666666666666666666666, LengthUnits.FractionalFootInches),
                //DualAngelLeaveWidth
                new Length(Constants.Geometry.Trapeze.TIER_MATERIAL_THICKNESS, LengthUnits.FractionalFootInches)

            ),

        }, 3)
        {

        }
        /// <summary>
        /// ChannelManager.GetChannelDimensionsByTypeString compares its argument against this
        /// string exactly. Renaming the enum's description therefore changes which name finds this
        /// channel.
        /// </summary>
        public override string TierTypeDescription()
        {
            return TierType.GetDescription();
        }

        /// <summary>
        /// ChannelManager.GetChannelDimensionsByTierType uses this test. It matches only
        /// DoubleStrut.
        /// </summary>
        public override bool IsSameTrapezeHangerTierType(TrapezeHangerTierTypes hangerTierType)
        {
            return TierType == hangerTierType;
        }

        /// <summary>
        /// The value is a constant and is not taken from the constructor, so every instance reports
        /// DoubleStrut.
        /// </summary>
        public TrapezeHangerTierTypes TierType
        {
            get
            {
                return TrapezeHangerTierTypes.DoubleStrut;
            }
        }
    }
}
