/*
 * Derives from TrapezeWireModel and adds no state of its own. Each constructor hands its arguments
 * unchanged to the matching base constructor. The Clone override makes copies keep this derived
 * type instead of the base type. The class has no access modifier, so it is internal to its
 * assembly.
 */
using DirectShapeControl.Model;
using DirectShapeModel.Enums;
using System.Numerics;

namespace DirectShapeRevitModel
{
    class TrapezeWireLoopModel : DirectShapeModel.TrapezeWireModel
    {
        public TrapezeWireLoopModel()
        {
        }
        public TrapezeWireLoopModel(string name, double length, string wireSize, string wireLockingDevice, string primaryAnchor, WireSecondaryAnchorTypes wireAttachment) : base(name, length, wireSize, wireLockingDevice, primaryAnchor, wireAttachment)
        {
        }
        public TrapezeWireLoopModel(string name, double length, string wireSize, string wireLockingDevice, string primaryAnchor, WireSecondaryAnchorTypes wireAttachment, Vector3 point) : base(name, length, wireSize, wireLockingDevice, primaryAnchor, wireAttachment, point)
        {
        }
        public TrapezeWireLoopModel(string name, double length, string wireSize, string wireLockingDevice, string primaryAnchor, WireSecondaryAnchorTypes wireAttachment, int tierStart, int tierCover) : base(name, length, wireSize, wireLockingDevice, primaryAnchor, wireAttachment, tierStart, tierCover)
        {
        }
        public TrapezeWireLoopModel(string name, double length, string wireSize, string wireLockingDevice, string primaryAnchor, WireSecondaryAnchorTypes wireAttachment, Vector3 point, int tierStart, int tierCover, double shift, double diameter) : base(name, length, wireSize, wireLockingDevice, primaryAnchor, wireAttachment, point, tierStart, tierCover, shift, diameter)
        {
        }
        /// <summary>
        /// The copy constructor adds nothing, so a copy holds exactly what the base copy
        /// constructor copies.
        /// </summary>
        public TrapezeWireLoopModel(TrapezeWireLoopModel trapezeWireModel) : base(trapezeWireModel)
        {
        }

        /// <summary>
        /// Goes through the copy constructor so that the clone is a TrapezeWireLoopModel while
        /// still returned as WireModel.
        /// </summary>
        public override WireModel Clone()
        {
            return new TrapezeWireLoopModel(this);
        }
    }
}
