/*
 * Declares the abstract base for cable unistrut hangers. Each subclass reports its multi-tier
 * hanger type and carries a settable settings object.
 */
using DirectShapeControl.Geometry.Hangers.Base.Hangers;
using DirectShapeModel.Enums;
using DirectShapeModel.Hangers.Settings;

namespace DirectShapeControl.Geometry.Hangers.CableUnistrutHangers
{
    public abstract class CableUnistrutHanger : CableHanger
    {
        public abstract CableMultiTierHangerTypes Type
        {
            get;
        }

        public CableUnistrutHangerSettings Properties
        {
            get;
            set;
        }
    }
}
