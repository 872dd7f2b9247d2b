/*
 * Registers the DEFAULT cable tier type, which CableHangerTierBuilder selects; beyond that type it
 * adds nothing to CableHangerTier.
 */
using System.ComponentModel.Composition;
using DirectShapeModel.Enums;

namespace DirectShapeControl.Geometry.Tiers.TrapezeHangerTiers
{
    [Export(typeof(CableHangerTier))]
    internal class PCableHangerTier : CableHangerTier
    {
        #region Properties implementation

        public override CableMultiTierHangerTypes TierType => CableMultiTierHangerTypes.DEFAULT;

        #endregion

        internal PCableHangerTier()
          : base()
        {

        }
    }
}
