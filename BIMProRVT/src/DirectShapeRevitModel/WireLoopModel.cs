/*
 * Derives from WireModel and adds no fields. Its constructors forward to the base or chain to one
 * another, and two of them assign Point after chaining. Clone returns a copy that keeps the
 * WireLoopModel type. The class is internal to its assembly.
 */
using DirectShapeControl.Model;
using DirectShapeModel.Enums;

namespace DirectShapeRevitModel
{
    class WireLoopModel : DirectShapeControl.Model.WireModel
    {
        public WireLoopModel()
        {
        }
        public WireLoopModel(string name, double length, string wireSize, string wireLockingDevice, string primaryAnchor, WireSecondaryAnchorTypes wireAttachment) : base(name, length, wireSize, wireLockingDevice, primaryAnchor, wireAttachment)
        {
        }
        public WireLoopModel(string name, double length, string wireSize, string wireLockingDevice, string primaryAnchor, WireSecondaryAnchorTypes wireAttachment, double diameter) : base(name, length, wireSize, wireLockingDevice, primaryAnchor, wireAttachment, diameter)
        {
        }
        /// <summary>
        /// Chains to the diameter overload first, so Point is set only after the base constructor
        /// has run, replacing any value the base gave it.
        /// </summary>
        public WireLoopModel(string name, double length, string wireSize, string wireLockingDevice, string primaryAnchor, WireSecondaryAnchorTypes wireAttachment, System.Numerics.Vector3 point, double diameter) : this(name, length, wireSize, wireLockingDevice, primaryAnchor, wireAttachment, diameter)
        {
            Point = point;
        }

        /// <summary>
        /// Same pattern without a diameter: the base six-argument constructor runs, then Point is
        /// overwritten with the given value.
        /// </summary>
        public WireLoopModel(string name, double length, string wireSize, string wireLockingDevice, string primaryAnchor, WireSecondaryAnchorTypes wireAttachment, System.Numerics.Vector3 point) : this(name, length, wireSize, wireLockingDevice, primaryAnchor, wireAttachment)
        {
            Point = point;
        }

        public WireLoopModel(WireLoopModel wireModel) : base(wireModel)
        {
        }
        /// <summary>
        /// Copies through the copy constructor, so the clone carries whatever state the base copy
        /// constructor copies, typed as WireLoopModel.
        /// </summary>
        public override WireModel Clone()
        {
            return new WireLoopModel(this);
        }
    }
}
