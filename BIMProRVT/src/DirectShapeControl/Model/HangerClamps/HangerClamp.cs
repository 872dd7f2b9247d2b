/*
 * Abstract base for hanger clamps that adds a clamp profile, fixed at construction, to the name,
 * description, diameters and color code handled by ColoredBeamAttachment.
 */
using DirectShapeModel.Enums;
using BradeLia.Maths.Units;
using System.Collections.Generic;

namespace DirectShapeControl.Model.HangerClamps
{
    public abstract class SimpleHangerClamp : ColoredBeamAttachment
    {
        public ClampTypes Profile { get; private set; }

        protected SimpleHangerClamp(string name, string description, IEnumerable<Length> diameters, ClampTypes profile, string colorCode) : base(name, description, diameters, colorCode)
        {
            Profile = profile;
        }
    }
}
