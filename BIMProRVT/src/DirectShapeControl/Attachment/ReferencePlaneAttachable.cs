/*
 * Projects a point vertically onto the reference plane named by AttachTo. The result is accepted
 * only when it lies above the point, and no element is returned.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.Utils;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Static;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace DirectShapeControl.Attachment
{
    [Export(typeof(Attachable))]
    public class ReferencePlaneAttachable : Attachable
    {
        public override RodAttachment AttachmentType => RodAttachment.REFERENCE_PLANE;

        public ReferencePlaneAttachable(string attachTo) : base(attachTo)
        {
        }

        public ReferencePlaneAttachable() : base(Constants.INVALID_GUID)
        {
        }

        public override (XYZ Position, Element Element) GetAttachPosition(XYZ location, Document document, List<ElementId> excludedElements = null)
        {
            // A missing id or an element that is not a reference plane gives null here, and so a
            // null position.
            var referencePlane = document.GetElement(AttachTo) as ReferencePlane;
            XYZ position = null;
            if (referencePlane != null)
            {
                position = GeometryUtils.ProjectOntoByDirection(location, referencePlane.GetPlane(), XYZ.BasisZ);
            }
            // Example: a point at Z=5 that projects to Z=8 is kept, while a projection to Z=5 or
            // Z=3 returns null. No tolerance is applied to this comparison.
            return ((position != null && position.Z - location.Z > 0) ? position : null, null);
        }
    }
}
