/*
 * Abstract step between the welded attachments and ColoredBeamAttachment. It adds no members and
 * forwards the name, description, diameters and color code unchanged.
 */
using BradeLia.Maths.Units;
using DirectShapeControl.Model.HangerClamps;
using System.Collections.Generic;

namespace DirectShapeControl.Model.WeldedBeamAttachments
{
    public abstract class WeldedBeamAttachment : ColoredBeamAttachment
    {
        protected WeldedBeamAttachment(string name, string description, IEnumerable<Length> diameters, string colorCode) : base(name, description, diameters, colorCode)
        {
        }
    }
}
