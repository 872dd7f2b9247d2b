using Autodesk.Revit.DB;

using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using System.Collections.Generic;

namespace BradeLia.Traversal.Revit
{
    internal static class TraversalExtensions
    {
        #region TraverseRunsBetweenGroupElements
        /// <summary>
        /// Walks the runs on the other side of each connected end of the element, never stepping back
        /// through the connector it came in by, and returns the ids of the elements reached. The start
        /// element itself is in the result only when a run comes back to it, that is when the element
        /// lies between two elements of one connected group (it closes a loop).
        /// </summary>
        internal static IEnumerable<int> TraverseRunsBetweenGroupElements(this Element mep)
        {
            var traversedIds = new List<int>();
            var startId = mep.Id.GetValue_Integer();
            var cm = mep.GetConnectorManager();
            if (cm == null) return traversedIds;

            foreach (Connector connector in cm.Connectors)
            {
                foreach (Connector otherConnector in connector.AllRefs)
                {
                    // Only physical end connections count; the step straight back is never taken.
                    if (otherConnector.ConnectorType == ConnectorType.End && otherConnector.Owner.Id.GetValue_Integer() != startId)
                        traverseRun(otherConnector, traversedIds);
                }
            }
            return traversedIds;
        }
        #endregion

        #region Privates

        private static void traverseRun(Connector entryConnector, List<int> traversedIds)
        {
            var owner = entryConnector.Owner;
            var ownerId = owner.Id.GetValue_Integer();
            // The visited list prevents cycles, because connectors refer back to each other.
            if (traversedIds.Contains(ownerId))
                return;
            traversedIds.Add(ownerId);

            var cm = owner.GetConnectorManager();
            if (cm == null) return;
            foreach (Connector connector in cm.Connectors)
            {
                if (connector.Id == entryConnector.Id)
                    continue;
                foreach (Connector otherConnector in connector.AllRefs)
                {
                    if (otherConnector.ConnectorType == ConnectorType.End)
                        traverseRun(otherConnector, traversedIds);
                }
            }
        }

        #endregion Privates
    }
}
