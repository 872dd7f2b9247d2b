/*
 * Declares an abstract kind of cable hanger in which each subclass reports its own multi-tier
 * hanger type and the unistrut settings object can be replaced at any time.
 */
using DirectShapeControl.Geometry.Domain.Factories;
using DirectShapeControl.Geometry.Hangers.Base.Hangers;
using DirectShapeModel;
using DirectShapeModel.Enums;
using DirectShapeModel.Hangers.Settings;

namespace DirectShapeControl.Geometry.Hangers.CableUnistrutHangers
{
    public abstract class CableUnistrutHanger : CableHanger
    {
        public abstract CableMultiTierHangerTypes Type { get; }

        public CableUnistrutHangerSettings Properties { get; set; }
    }
}
