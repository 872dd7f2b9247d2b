/*
 * Runs a repeated pick loop that deletes a chosen straight part and joins the two sides it leaves
 * behind. Each pick goes through RemoveStraightSelectionMode. DeleteStraight reads the part's
 * hangers, its end connectors (ids 0 and 1) and whatever is attached to its other connectors. It
 * then either deletes that whole branch or passes the two neighbouring connectors to
 * removeAndConnect. removeAndConnect runs deletion, reconnection, hanger re-hosting and tap
 * placement as separate transactions inside one TransactionGroup. The loop stops only when a pick
 * returns no element.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using BradeLia.Logging;
using BradeLia.Revit.ElementData;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Utilities;
using Elements;
using Revit_Core.Commands;
using System.Collections.Generic;
using System.Linq;

namespace ProductivityTools_Revit.RemoveStraight
{
    internal class RemoveStraight : IGetsRevitResult
    {
        private UIApplication UIApp { get; }
        private UIDocument UIDoc { get; }
        private Document Doc { get; }
        /// <summary>
        /// Doc is read from uiDoc at construction, so uiDoc must be non-null.
        /// </summary>
        public RemoveStraight(UIApplication uiApp, UIDocument uiDoc)
        {
            this.UIApp = uiApp;
            this.UIDoc = uiDoc;
            this.Doc = this.UIDoc.Document;
        }
        public Result GetResult() => runRemoveStraight();
        private Result runRemoveStraight()
        {
            // The warning suppression covers the whole pick loop and is released when picking
            // stops; Succeeded is returned whatever the individual transactions reported.
            using (var _ = BradeLia.Revit.Application.WarningSuppressions.SuppressDuplicateValueWarning(UIApp))
            {
                DeleteStraight();
            }
            return Result.Succeeded;
        }
        private void DeleteStraight()
        {
            // Disposing the selection mode clears the Revit selection, including when the loop is
            // left by an exception.
            using (var removeStraightSelection = new RemoveStraightSelectionMode(UIDoc))
            {
                while (true)
                {
                    var selectedElementResult = removeStraightSelection.GetSelectedElement();
                    // A null pick result is the only way out of the loop and ends the command.
                    if (selectedElementResult == null)
                    {
                        return;
                    }

                    Element selectedElement = selectedElementResult.Value.Item1;
                    XYZ selectedPoint = selectedElementResult.Value.Item2;

                    // Hangers are collected before any change, because the part they hang on is
                    // deleted later.
                    List<Element> connectedHangers = ProductivityToolUtils.GetConnectedHangers(Doc, selectedElement);

                    // Connectors other than ids 0 and 1 count as branch connectors; each maps to
                    // the first connector joined to it, or null when nothing is attached.
                    var otherConnectedElements = BradeLia.Revit.ElementDistillation.Connectors.GetConnectorsSortedById(selectedElement)
                        .Where(c => c.Id != 0 && c.Id != 1).Select(cr => cr.AllRefs.Cast<Connector>().FirstOrDefault()).ToList();

                    var sortedSelectedElementConnectors = BradeLia.Revit.ElementDistillation.Connectors.GetConnectorsSortedById(selectedElement);

                    // When the selected part has any open connector, no reconnection is attempted
                    // for this pick.
                    var oLetConnectors = BradeLia.Revit.ElementDistillation.Connectors.GetOpenConnectors(selectedElement).ToList();

                    if (oLetConnectors.Any())
                    {
                        // For each attached branch connector, the walk starts from the first
                        // connector by id on that branch element that is not the joining one, and
                        // gathers every element reachable from there.
                        var allConnectedElementsForOLetConnectors = otherConnectedElements.Where(oLetConnector => oLetConnector != null).SelectMany(oLetConnector =>ProductivityToolUtils.GetAllConnectedElements(BradeLia.Revit.ElementDistillation.Connectors.GetConnectorsSortedById(oLetConnector.Owner).Where(c => c.Id != oLetConnector.Id).FirstOrDefault())).ToList();

                        // The branch elements, the hangers and the selected part are deleted
                        // together in one transaction, and the next pick begins.
                        allConnectedElementsForOLetConnectors.AddRange(connectedHangers.Select(h => h.Id).ToList());
                        allConnectedElementsForOLetConnectors.Add(selectedElement.Id);
                        removeElements(Doc, allConnectedElementsForOLetConnectors);
                        continue;
                    }

                    // If either end has no neighbour, the pick is skipped and the model is left
                    // unchanged.
                    var firstConnectedElementInfo = ProductivityToolUtils.GetNextFreeElementAndConnector(selectedElement, selectedElement.FindConnectorById(0));

                    if (firstConnectedElementInfo == null)
                    {
                        continue;
                    }

                    var secondConnectedElementInfo = ProductivityToolUtils.GetNextFreeElementAndConnector(selectedElement, selectedElement.FindConnectorById(1));

                    if (secondConnectedElementInfo == null)
                    {
                        continue;
                    }

                    ElementId selectedElementId = selectedElement.Id;
                    XYZ selectPoint = selectedElementResult.Value.Item2;
                    // Item4 is used instead of Item2 whenever Item3 is non-null; the same rule
                    // applies to the second end.
                    Connector firstConnector = firstConnectedElementInfo.Value.Item3 == null ? firstConnectedElementInfo.Value.Item2 : firstConnectedElementInfo.Value.Item4;
                    Connector secondConnector = secondConnectedElementInfo.Value.Item3 == null ? secondConnectedElementInfo.Value.Item2 : secondConnectedElementInfo.Value.Item4;

                    // The neighbour's id is passed on to the connection step only when Item3 is
                    // set and that neighbour is not straight.
                    List<ElementId> additionalElementsIdsFirstConnection = firstConnectedElementInfo.Value.Item3 != null && !FormTypeExtensions_Revit.GetFormType(firstConnectedElementInfo.Value.Item1).IsStraight() ? new List<ElementId> { firstConnectedElementInfo.Value.Item1.Id } : new List<ElementId>();
                    List<ElementId> additionalElementsIdsSecondConnection = secondConnectedElementInfo.Value.Item3 != null && !FormTypeExtensions_Revit.GetFormType(secondConnectedElementInfo.Value.Item1).IsStraight() ? new List<ElementId> { secondConnectedElementInfo.Value.Item1.Id } : new List<ElementId>();

                    preprocessingRemoveStraight(selectedElementId, selectPoint, firstConnector, secondConnector, additionalElementsIdsFirstConnection,
                        additionalElementsIdsSecondConnection, connectedHangers, otherConnectedElements);

                }
            }
        }
        /// <summary>
        /// Orders the two end connectors by distance from the clicked point; the nearer one becomes
        /// firstConnector, and only its extra ids are passed on. Example: A at 0.5 ft and B at 4 ft
        /// from the pick gives A first; equal distances fall to the else branch, so B comes first.
        /// </summary>
        private void preprocessingRemoveStraight(ElementId elementIdForRemove, XYZ pickPoint, Connector firstElement, Connector secondElement, List<ElementId> additionalElementsIdFirstElement,
            List<ElementId> additionalElementsIdSecondElement, List<Element> connectedHangers, List<Connector> oLetConnectors)
        {
            if (firstElement.Origin.DistanceTo(pickPoint) < secondElement.Origin.DistanceTo(pickPoint))
            {
                removeAndConnect(elementIdForRemove, firstElement, secondElement, additionalElementsIdFirstElement, connectedHangers, oLetConnectors);
            }
            else
            {
                removeAndConnect(elementIdForRemove, secondElement, firstElement, additionalElementsIdSecondElement, connectedHangers, oLetConnectors);
            }
        }
        /// <summary>
        /// firstConnector's owner is the element given to ConnectElements, and it later serves as
        /// host for hangers and taps; secondConnector is the connector it is joined to.
        /// </summary>
        private void removeAndConnect(ElementId elementIdForRemove, Connector firstConnector, Connector secondConnector, List<ElementId> additionalElementsId, List<Element> connectedHangers, List<Connector> oLetConnectors)
        {
            using (var dss = new TransactionGroup(Doc, "Remove Straight"))
            {
                dss.Start();
                (TransactionStatus connectionStatus, bool _) connectionResult;
                TransactionStatus elementRemovalResult;
                // With a flange on either side, the sides are connected while the straight still
                // exists and the straight is deleted afterwards; otherwise deletion comes first.
                if (firstConnector.Owner.IsFlange() || secondConnector.Owner.IsFlange())
                {
                    connectionResult = ProductivityToolUtils.ConnectElements(Doc, firstConnector.Owner, firstConnector, secondConnector,
                     additionalElementsId);
                    elementRemovalResult = removeElements(Doc, new List<ElementId> { elementIdForRemove });

                }
                else
                {
                    elementRemovalResult = removeElements(Doc, new List<ElementId> { elementIdForRemove });
                    connectionResult = ProductivityToolUtils.ConnectElements(Doc, firstConnector.Owner, firstConnector, secondConnector,
                     additionalElementsId);
                }

                //Log result for connection and deletion
                Log.Instance.Info("Productivity Tool [Remove Straight]: " +
                    $"Result of removal: {elementRemovalResult == TransactionStatus.Committed} " +
                    $"Result of conneection: {connectionResult.connectionStatus == TransactionStatus.Committed} " +
                    $"ElementId for remove: {elementIdForRemove} " +
                    "ElementsId for connection: " + string.Join(",", (firstConnector.Owner.Id, secondConnector.Owner.Id)));

                // Hangers move onto firstConnector's owner only when that owner is straight, and
                // each keeps the distance between its own origin and that connector's origin; in
                // every other case they are deleted.
                if (firstConnector.Owner.IsStraight() && connectedHangers.Any())
                {
                    Doc.WrapInTransaction(() =>
                    {
                        connectedHangers.ForEach(element =>
                        {
                            (element as FabricationPart).GetHostedInfo().PlaceOnHost(firstConnector.Owner.Id, firstConnector, firstConnector.Origin.DistanceTo((element as FabricationPart).GetTransform().Origin));
                        });
                    }, "Recconect hangers");
                }
                else
                {
                    ProductivityToolUtils.RemoveElements(Doc, connectedHangers.Select(h => h.Id).ToList());
                }
                
                // Here oLetConnectors are the connectors on elements that were attached to the
                // removed part's branch connectors.
                if(firstConnector.Owner.IsStraight() && oLetConnectors.Any())
                {
                    foreach(Connector oLetConnector in oLetConnectors)
                    {
                        // The existing joint at each tap is broken first; when both returned
                        // connectors are non-null, they are joined again after the tap is placed.
                        var (connectorForReconnect, oLetConnectorForReConnect)= ProductivityToolUtils.BreakOLetConnection(Doc, oLetConnector);

                        // The tap offset is measured from the connector nearest the start of the
                        // host's location line, and its angle comes from the connectors at both
                        // ends of that line together with the tap connector.
                        Line straightLine = firstConnector.Owner.GetLocationCurveLine();
                        Connector straightConnector = firstConnector.Owner.GetClosestConnector(straightLine.GetEndPoint(0));

                        Doc.WrapInTransaction(()=> 
                        FabricationPart.PlaceAsTap(Doc, oLetConnector, straightConnector,
                            oLetConnector.Origin.DistanceTo(straightConnector.Origin),
                            ProductivityToolUtils.GetAngleForOLetConnection(firstConnector.Owner.GetClosestConnector(straightLine.GetEndPoint(0)),
                            firstConnector.Owner.GetClosestConnector(straightLine.GetEndPoint(1)), oLetConnector), 0), "Connect Olet");

                        if (connectorForReconnect != null && oLetConnectorForReConnect != null)
                        {
                            Doc.WrapInTransaction(() => FabricationPart.ConnectAndCouple(Doc, connectorForReconnect, oLetConnectorForReConnect),
                                "Reconnecting broken connection");
                        }
                    }

                }
                else
                {
                    // When the host is not straight or there are no taps, each tap branch and
                    // everything beyond it is deleted.
                    ProductivityToolUtils.RemoveElements(Doc, oLetConnectors.SelectMany(oLetConnector => ProductivityToolUtils.GetAllConnectedElements(BradeLia.Revit.ElementDistillation.Connectors.GetConnectorsSortedById(oLetConnector.Owner).Where(c => c.Id != oLetConnector.Id).FirstOrDefault()))
                    .ToList());
                }
                
                // Assimilate merges every transaction started in the group into one undo entry.
                dss.Assimilate();
            }
        }

        /// <summary>
        /// Deletes all given ids in a single transaction and logs whether it committed; callers
        /// also put the returned status in their own log.
        /// </summary>
        private TransactionStatus removeElements(Document Doc, List<ElementId> elementsIdForRemove)
        {
            TransactionStatus removalResult = Doc.WrapInTransaction(() =>
            {
                Doc.Delete(elementsIdForRemove);
            }, "Remove Straight");
            Log.Instance.Info("Productivity Tool [Remove Straight]: " +
                $"Result of removing an element without further connection: {removalResult == TransactionStatus.Committed} " +
                "ElementsId: " + string.Join(",", elementsIdForRemove));

            return removalResult;
        }
    }
}
