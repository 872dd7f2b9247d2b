/*
 * Runs the Remove Between command, which repeats until the user stops it. On each pass the user
 * picks two connected elements, and the elements found between them are deleted. The rotations of
 * the two ends are then matched and the ends are joined, and hangers that sat on the removed parts
 * are either rehosted or deleted. Each pass runs inside one transaction group, which is
 * assimilated when the connection commits and rolled back otherwise. Duplicate-value warnings are
 * suppressed for the whole run.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BradeLia.Revit.ElementDistillation;
using BRADELIA.WPF.Dialogs;
using BradeLia.Revit.Application;
using BradeLia.Revit.Utilities;
using Revit_Core.Commands;
using System;
using System.Linq;
using System.Collections.Generic;
using CydeVio.Dialogs.ViewModels.Message;

namespace ProductivityTools_Revit.RemoveBetween
{
    internal class RemoveBetween : IGetsRevitResult
    {
        private UIApplication UIApp { get; }
        private UIDocument UIDoc { get; }
        private Document Doc { get; }

        public RemoveBetween(UIApplication uiApp, UIDocument uiDoc)
        {
            UIApp = uiApp;
            UIDoc = uiDoc;
            Doc = UIDoc.Document;
        }

        public Result GetResult()
        {
            return runRemoveBetween();
        }
        private Result runRemoveBetween()
        {
            using (WarningSuppressions.SuppressDuplicateValueWarning(UIApp))
            {
                RemoveItemsBetween();
            }
            return Result.Succeeded;
        }

        #region Command Main Method
        /// <summary>
        /// The loop ends in two ways: a pick returns null, or the user declines to continue after a
        /// rejected pair. Leaving the using blocks then disposes the selection mode, which clears
        /// the highlight and the options bar, and disposes the group.
        /// </summary>
        private void RemoveItemsBetween()
        {
            using (TransactionGroup acttransgroup = new TransactionGroup(Doc, "Remove Between"))
            {
                using (RemoveBetweenSelectionMode selectionMode = new RemoveBetweenSelectionMode(UIDoc))
                {
                    while (true)
                    {
                        // Assimilate or RollBack at the end of the previous pass ends the group,
                        // so it has to be started again before new picks.
                        if (acttransgroup.GetStatus() != TransactionStatus.Started)
                        {
                            acttransgroup.Start();
                        }

                        Element firstElement = selectionMode.SelectFirstElement("Select first Element");
                        if (firstElement is null)
                        {
                            return;
                        }
                        Element secondElement = selectionMode.SelectSecondElement("Select second Element", firstElement);
                        if (secondElement is null)
                        {
                            return;
                        }


                        Connector firstConnector = null;
                        Connector secondConnector = null;

                        List<ElementId> elementIds = findConnectedElements(firstElement, secondElement, ref firstConnector, ref secondConnector);

                        // Rejects the pair in three cases: either facing connector was not found,
                        // the list holds only the two picked elements, or it holds exactly three
                        // and the middle one is a joint. For example, [A, J, B] with J a joint is
                        // refused. Choosing Continue starts a new pass, and any other answer ends
                        // the command.
                        if (firstConnector is null || secondConnector is null || (elementIds.Count == 3 && Doc.GetElement(elementIds.Where(id => id != firstElement.Id && id != secondElement.Id).FirstOrDefault()).IsJoint()) || elementIds.Count <= 2)
                        {
                            BradeLiaMessageDlg window = new BradeLiaMessageDlg(new BradeLiaMessage_ViewModel("Remove Between", @"The selected items are not connected or there are no other items between them.", "Remove Between", "Continue?"), false, System.Windows.TextAlignment.Center);
                            window.ShowDialog();
                            if (window.DialogResult == true)
                            {
                                continue;
                            }
                            return;
                        }
                        // Only the elements other than the two ends stay in the list that will be
                        // removed.
                        elementIds.Remove(firstElement.Id);
                        elementIds.Remove(secondElement.Id);

                        // Extends the list in place with everything connected to those elements
                        // except the two ends, so side branches off the route are removed too.
                        findAllConnectedElements(elementIds, firstElement.Id, secondElement.Id);

                        // Hangers are gathered while their hosts still exist, before any deletion.
                        List<Element> connectedHangers = elementIds.SelectMany(id => ProductivityToolUtils.GetConnectedHangers(Doc, Doc.GetElement(id))).Distinct().ToList();

                        // Takes the elements reached from the first element's first other
                        // connector, meaning not the one facing the gap, and adds the first
                        // element itself. This set is what MatchRotationByConnectors receives.
                        var allConnectedElements = ProductivityToolUtils.GetAllConnectedElements(firstElement.GetConnectorsSortedById(true).Where(c => !(c.Id == firstConnector.Id)).FirstOrDefault());
                        allConnectedElements.Add(firstElement.Id);

                        TransactionStatus status;
                        // When a flange is at either end, rotation and connection happen while the
                        // middle elements still exist, and afterwards only the ids that are still
                        // valid are removed. Otherwise the middle is deleted first.
                        if (firstConnector.Owner.IsFlange() || secondConnector.Owner.IsFlange())
                        {
                            ProductivityToolUtils.MatchRotationByConnectors(Doc, firstConnector, secondConnector, allConnectedElements);
                            status = ProductivityToolUtils.ConnectElements(Doc, firstConnector.Owner, firstConnector, secondConnector).Item1;
                            ProductivityToolUtils.RemoveElements(Doc, elementIds.Where(id => id.IsValidAndExists(Doc)).ToList());
                        }
                        else
                        {
                            ProductivityToolUtils.RemoveElements(Doc, elementIds);
                            ProductivityToolUtils.MatchRotationByConnectors(Doc, firstConnector, secondConnector, allConnectedElements);
                            status = ProductivityToolUtils.ConnectElements(Doc, firstConnector.Owner, firstConnector, secondConnector).Item1;
                        }


                        // Runs whatever the status is. Its transactions sit inside the group, so a
                        // rollback below undoes them as well.
                        HangersProcessing(firstConnector, connectedHangers);

                        // Only a committed connection is kept; otherwise the group is rolled back
                        // and restarted on the next pass.
                        if (status == TransactionStatus.Committed)
                        {
                            if (acttransgroup.GetStatus() == TransactionStatus.Started)
                            {
                                acttransgroup.Assimilate();
                            }
                        }
                        else if (acttransgroup.GetStatus() == TransactionStatus.Started)
                        {
                            acttransgroup.RollBack();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// When the first element is straight, each hanger is placed back on it at its former
        /// distance from the first connector. Hangers left without a host, or every hanger when the
        /// element is not straight, are then deleted in a separate transaction.
        /// </summary>
        private void HangersProcessing(Connector firstConnector, List<Element> connectedHangers)
        {
            List<ElementId> invalidHangersId;
            if (firstConnector.Owner.IsStraight() && connectedHangers.Any())
            {
                TransactionUtils.WrapInTransaction(Doc, () =>
                {
                    connectedHangers.ForEach(element =>
                    {
                        (element as FabricationPart).GetHostedInfo().PlaceOnHost(firstConnector.Owner.Id, firstConnector, firstConnector.Origin.DistanceTo((element as FabricationPart).GetTransform().Origin));
                    });

                }, "Recconect hangers");

                // A hanger whose HostId is still invalid after PlaceOnHost counts as failed and is
                // deleted below.
                invalidHangersId = connectedHangers
                    .Where(e => (e as FabricationPart).GetHostedInfo().HostId == ElementId.InvalidElementId)
                    .Select(ie => ie.Id).ToList();
            }
            else
            {
                invalidHangersId = connectedHangers.Select(e => e.Id).ToList();
            }

            if (invalidHangersId.Any())
            {
                TransactionUtils.WrapInTransaction(Doc, () =>
                {
                    ProductivityToolUtils.RemoveElements(Doc, invalidHangersId.ToList());
                }, "Remove hangers");
            }
        }

        /// <summary>
        /// Tries each connector of the start element, and each connector that connector references,
        /// as the entry to a depth-first search for the end element. The first attempt that reaches
        /// the end sets firstConnector and returns the list. A failed attempt resets the visited
        /// set and the list to the start element alone. So when nothing connects, the result holds
        /// only the start id and both connectors stay null.
        /// </summary>
        private List<ElementId> findConnectedElements(Element startElement, Element endElement, ref Connector firstConnector, ref Connector secondConnector)
        {
            List<ElementId> result = new List<ElementId>();
            HashSet<ElementId> visitedElements = new HashSet<ElementId>();

            ConnectorManager conMan = startElement.GetConnectorManager();

            visitedElements.Add(startElement.Id);
            result.Add(startElement.Id);

            foreach (Connector connector in conMan.Connectors)
            {
                foreach (Connector refConnector in connector.AllRefs)
                {
                    if (findConnectedElementsRecursively(refConnector.Owner, endElement.Id, visitedElements, ref secondConnector, result, startElement.Id))
                    {
                        firstConnector = connector;
                        return result;
                    }
                    else
                    {
                        visitedElements.Clear();
                        result.Clear();

                        visitedElements.Add(startElement.Id);
                        result.Add(startElement.Id);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Each element is recorded as soon as it is visited, so the list also keeps dead ends
        /// explored before the target was found, not only the route. An element already visited
        /// returns false, which stops cycles.
        /// </summary>
        private bool findConnectedElementsRecursively(Element currentElement, ElementId targetElementId, HashSet<ElementId> visitedElements, ref Connector secondConnector, List<ElementId> result, ElementId startElementId)
        {
            if (visitedElements.Contains(currentElement.Id))
            {
                return false;
            }

            visitedElements.Add(currentElement.Id);
            result.Add(currentElement.Id);


            // The target is recorded before this check, so it is always the last id in a
            // successful list.
            if (currentElement.Id == targetElementId)
            {
                return true;
            }
            ConnectorManager conMan = currentElement.GetConnectorManager();
            foreach (var rawConnector in conMan.Connectors)
            {
                Connector connector = rawConnector as Connector;
                foreach (Connector refConnector in connector.AllRefs)
                {
                    // Skips references that point back to the current element's own connectors.
                    if (refConnector.Owner.Id != currentElement.Id)
                    {
                        Element refElement = Doc.GetElement(refConnector.Owner.Id);
                        if (refElement.Id == targetElementId)
                        {
                            // The connector on the target that the route arrives through becomes
                            // secondConnector, the one the first element is later joined to.
                            secondConnector = refConnector;
                        }

                        if (findConnectedElementsRecursively(refElement, targetElementId, visitedElements, ref secondConnector, result, startElementId))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Flood fill over the middle elements that never steps onto the start or end element, so
        /// growth stops at the two picks.
        /// </summary>
        private void findAllConnectedElements(List<ElementId> ids, ElementId startElementId, ElementId endElementId)
        {
            // Loops over a copy because ids grows during the loop.
            List<ElementId> tempIds = ids.ToList();

            foreach (ElementId id in tempIds)
            {
                ConnectorManager conMan = Doc.GetElement(id).GetConnectorManager();

                foreach (Connector connector in conMan.Connectors)
                {
                    foreach (Connector refConnector in connector.AllRefs)
                    {
                        if (refConnector.Owner.Id != startElementId && refConnector.Owner.Id != endElementId)
                        {
                            if (!ids.Contains(refConnector.Owner.Id))
                            {
                                ids.Add(refConnector.Owner.Id);
                                // Each added id restarts the scan over the whole enlarged list, so
                                // the new element's neighbours are scanned too.
                                findAllConnectedElements(ids, startElementId, endElementId);
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
