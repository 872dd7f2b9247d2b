/*
 * Registers the strut tier type, which keeps the base class's profile and trapeze geometry
 * unchanged.
 */
using System.ComponentModel.Composition;
using Autodesk.Revit.DB;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;

namespace DirectShapeControl.Geometry.Tiers
{
    [Export(typeof(TrapezeHangerTier))]
    internal class PHangerTier : TrapezeHangerTier
    {
        #region Implementation

        public override TrapezeHangerTierTypes TierType => TrapezeHangerTierTypes.Strut;

        internal PHangerTier()
            : base() {}

        #endregion
    }
}
