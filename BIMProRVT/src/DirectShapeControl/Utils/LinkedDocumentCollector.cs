/*
 * Walks Revit links depth-first from a root document and returns every linked document it can
 * open, at any nesting depth, without the root itself.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace DirectShapeControl.Utils
{
    public class LinkedDocumentCollector
    {
        public Document Document { get; }
        /// <summary>
        /// Keyed by PathName; cleared on each GetAllLinkedDocuments call, so one collector can be
        /// reused.
        /// </summary>
        private HashSet<string> _visitedDocs = new HashSet<string>();

        public LinkedDocumentCollector(Document document)
        {
            Document = document;
        }

        public List<Document> GetAllLinkedDocuments()
        {
            _visitedDocs.Clear();
            List<Document> linkedDocs = new List<Document>();
            CollectLinkedDocuments(Document, linkedDocs);
            return linkedDocs;
        }

        private void CollectLinkedDocuments(Document document, List<Document> linkedDocs)
        {
            // 避免重复访问同一个文档
            string path = document.PathName;
            if (_visitedDocs.Contains(path))
                return;
            _visitedDocs.Add(path);

            // 收集当前文档的所有直接链接
            var linkedInstances = new FilteredElementCollector(document)
                .OfClass(typeof(RevitLinkInstance));

            foreach (RevitLinkInstance linkInstance in linkedInstances)
            {
                // 获取链接文档
                Document linkedDoc = linkInstance.GetLinkDocument();

                // Links with no document are skipped. A document reached through two links is
                // added each time, but its own links are walked only once.
                if (linkedDoc != null)
                {
                    // 添加到列表
                    linkedDocs.Add(linkedDoc);
                    // 递归收集链接文档中的链接
                    CollectLinkedDocuments(linkedDoc, linkedDocs);
                }
            }
        }
    }
}
