/*
 * Something that attaches to a target named by the AttachTo string, with a fixed RodAttachment
 * kind. GetAttachPosition resolves a location in a document to a position and an element, with an
 * optional list of elements to exclude.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Enums;
using System.Collections.Generic;

namespace DirectShapeControl.Attachment
{
    public interface IAttachable
    {
        #region Properties

        string AttachTo { get; set; }
        RodAttachment AttachmentType { get; }

        #endregion

        #region Methods

        (XYZ Position, Element Element) GetAttachPosition(XYZ location, Document document, List<ElementId> excludedElements = null);

        #endregion
    }
}
