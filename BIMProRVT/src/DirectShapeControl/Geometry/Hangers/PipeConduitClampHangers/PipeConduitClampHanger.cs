/*
 * Abstract clamp hanger that extends the washer-styled mono-rod hanger with a ClampHangerType key
 * used to pick an implementation.
 */
using DirectShapeControl.Geometry.Hangers.Base.Hangers;
using DirectShapeControl.Model.Enums;

namespace DirectShapeControl.Geometry.Hangers.PipeConduitClampHangers {
    public abstract class PipeConduitClampHanger : WasherStyledMonoRodHanger {
        public abstract PipeConduitClampHangerTypes ClampHangerType { get; }
    }
}
