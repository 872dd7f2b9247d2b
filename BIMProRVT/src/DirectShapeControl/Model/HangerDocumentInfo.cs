/*
 * Pairs the document holding hangers with the document holding MEP elements, plus a link instance
 * when one is given.
 */
using Autodesk.Revit.DB;

namespace DirectShapeControl.Model
{
    public class HangerDocumentInfo
    {
        public bool IsLinked => LinkInstance is not null;

        public Document HangerDocument { get; }
        public Document MepDocument { get; }
        public RevitLinkInstance LinkInstance { get; }

        public HangerDocumentInfo(Document hangerDocument, Document mepDocument, RevitLinkInstance linkInstance)
        {
            HangerDocument = hangerDocument;
            MepDocument = mepDocument;
            LinkInstance = linkInstance;
        }

        /// <summary>
        /// Uses one document for both roles and no link instance, so IsLinked is false.
        /// </summary>
        public HangerDocumentInfo(Document document)
        {
            HangerDocument = document;
            MepDocument = document;
        }

        public Transform GetRevitLinkTransform()
        {
            // The identity transform is returned when there is no link or the link returns no
            // transform.
            var transform = Transform.CreateTranslation(XYZ.Zero);
            if (LinkInstance is not null)
            {
                transform = LinkInstance.GetTransform() ?? transform;
            }

            return transform;
        }
    }
}
