/*
 * Stands for no rod attachment. It has no target and returns neither a position nor an element, so
 * callers get (null, null) for any point.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Static;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace DirectShapeControl.Attachment
{
    [Export(typeof(Attachable))]
    public class NoneAttachable : Attachable
    {
        public override RodAttachment AttachmentType => RodAttachment.NONE;

        public NoneAttachable() : base(Constants.INVALID_GUID)
        {
        }

        public override (XYZ Position, Element Element) GetAttachPosition(XYZ location, Document document, List<ElementId> excludedElements = null)
        {
            return (null, null);
        }
    }
}
