/*
 * A wire-loop form of WireModel. Its constructors forward to the base class. The overloads that
 * take a point chain to a sibling constructor first and then set Point afterwards. Clone returns
 * the same derived type.
 */
using System.Numerics;

using DirectShapeModel.Enums;
using DirectShapeControl.Model;

namespace DirectShapeRevitModel
{
    class WireLoopModel : WireModel
    {
        public WireLoopModel() : base() { }

        public WireLoopModel(string name, double length, string wireSize,
                                string wireLockingDevice, string primaryAnchor, WireSecondaryAnchorTypes wireAttachment)
                                : base(name, length, wireSize, wireLockingDevice, primaryAnchor, wireAttachment)
        {
        }

        public WireLoopModel(string name, double length, string wireSize,
                            string wireLockingDevice, string primaryAnchor, WireSecondaryAnchorTypes wireAttachment, double diameter)
                : base(name, length, wireSize, wireLockingDevice, primaryAnchor, wireAttachment, diameter)
        {
        }

        /// <summary>
        /// The sibling constructor runs first with the diameter. Point is then assigned, so this
        /// value replaces any Point the base constructor may have set.
        /// </summary>
        public WireLoopModel(string name, double length, string wireSize,
                            string wireLockingDevice, string primaryAnchor, WireSecondaryAnchorTypes wireAttachment, Vector3 point, double diameter)
            : this(name, length, wireSize, wireLockingDevice, primaryAnchor, wireAttachment, diameter)
        {
            this.Point = point;
        }

        public WireLoopModel(string name, double length, string wireSize,
                    string wireLockingDevice, string primaryAnchor, WireSecondaryAnchorTypes wireAttachment, Vector3 point)
            : this(name, length, wireSize, wireLockingDevice, primaryAnchor, wireAttachment)
        {
            this.Point = point;
        }

        public WireLoopModel(WireLoopModel wireModel)
            : base(wireModel)
        { }

        /// <summary>
        /// Copies through the copy constructor, so the clone is still a WireLoopModel.
        /// </summary>
        public override WireModel Clone()
        {
            return new WireLoopModel(this);
        }
    }
}
