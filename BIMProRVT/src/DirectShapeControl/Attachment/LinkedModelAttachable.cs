/*
 * Finds the nearest point on the linked model named by AttachTo. The geometry search is delegated
 * to ElementIntersector, and the method returns both the point found and the element it hit.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Intersector;
using DirectShapeControl.Intersector.Model;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Static;
using DirectShapeControl.Utils;
using BradeLia.Revit.ElementDistillation;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace DirectShapeControl.Attachment
{
    [Export(typeof(Attachable))]
    public class LinkedModelAttachable : Attachable
    {
        public override RodAttachment AttachmentType => RodAttachment.LINKED_MODEL;

        public LinkedModelAttachable(string attachTo) : base(attachTo)
        {
        }

        public LinkedModelAttachable() : base(Constants.INVALID_GUID)
        {
        }

        public override (XYZ Position, Element Element) GetAttachPosition(XYZ location, Document document, List<ElementId> excludedElements = null)
        {
            // No exclusion list is passed on, so the caller's excludedElements has no effect for
            // this kind.
            var intersector = new ElementIntersector(document, null);
            IntersectorResult result = null;
            // If AttachTo is not a usable id, the element is missing, or its id is invalid, result
            // stays null and both tuple parts come back null.
            if (HangerUtils.IsNotEmptyUniqueId(AttachTo))
            {
                // The null-conditional turns a missing element into a null id, which the validity
                // check then rejects.
                ElementId linkedModelId = document.GetElement(AttachTo)?.Id;
                if (ElementIdentification.IsValid(linkedModelId))
                {
                    result = intersector.FindNearestPointOnElement(location, linkedModelId);
                }
            }
            return (result?.NearestPoint, result?.NearestElement);
        }
    }
}
