/*
 * Runs an interactive loop: the user picks an element with open connectors, then a target element,
 * and the tool rotates, moves and slope-aligns the first element's connected group onto the target
 * before joining the two connectors. ConnectAnything drives the loop inside one transaction group
 * while duplicate-value warnings are suppressed. ConnectAnythingSelectionMode handles each pick,
 * the option bar message and the highlight of the first element. OpenConnectorsFilter limits picks
 * to elements with unused connectors, and ConnectionResult carries the outcome. Each connected
 * pair becomes one undo step, and a cancelled pick or a failed connection ends the loop.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using ObroLix.HELPERS;
using ObroLix.HELPERS.UI;
using BradeLia.Logging;
using BradeLia.Revit.Application;
using BradeLia.Revit.Controllers;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Utilities;
using Revit_Core.Commands;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProductivityTools_Revit.ConnectAnything
{
    internal class ConnectAnything : IGetsRevitResult
    {
        public ConnectAnything(UIApplication uiApp, UIDocument uiDoc)
        {
            UIApp = uiApp;
            UIDoc = uiDoc;
            Doc = UIDoc.Document;
        }

        private UIApplication UIApp { get; }
        private UIDocument UIDoc { get; }
        private Document Doc { get; }

        public Result GetResult()
        {
            return runConnectAnything();
        }

        /// <summary>
        /// Warning suppression is scoped by the using block, so it ends whenever ConnectItems
        /// returns; the command reports Succeeded whenever ConnectItems returns normally.
        /// </summary>
        private Result runConnectAnything()
        {
            using (WarningSuppressions.SuppressDuplicateValueWarning(UIApp))
            {
                ConnectItems();
            }
            return Result.Succeeded;
        }

        /// <summary>
        /// Each loop iteration handles one pair of picks; leaving the method while the group is
        /// still started disposes it unassimilated, which rolls back the moves made for the
        /// unfinished pair.
        /// </summary>
        private void ConnectItems()
        {
            using (TransactionGroup tg = new TransactionGroup(Doc, "Connect Anything"))
            using (ConnectAnythingSelectionMode selectionMode = new ConnectAnythingSelectionMode(UIDoc))
            {
                while (true)
                {
                    // After Assimilate the status is no longer Started, so the next pair reopens
                    // the group; after a skipped pair it is still started and is reused.
                    if (tg.GetStatus() != TransactionStatus.Started)
                    {
                        tg.Start();
                    }
                    var firstMeta = selectionMode.GetElementAndPoint("Select the element to be moved/stretched and connected");

                    // If there is no first element, end the command
                    if (firstMeta == null) return;

                    // Passing the first element tells the second pick not to highlight its
                    // element.
                    var secondMeta = selectionMode.GetElementAndPoint("Select target element for connection", firstMeta.Value.Item1);

                    // If there is no second element, end the command
                    if (secondMeta == null) return;

                    // An element cannot be connected to itself, so its highlight is cleared and
                    // both picks are asked for again.
                    if (firstMeta.Value.Item1.Id == secondMeta.Value.Item1.Id)
                    {
                        // Update the selection filter when item have been selected (but not connected)
                        selectionMode.UpdateSelectionFilter(firstMeta.Value.Item1);
                        continue;
                    }

                    var firstElement = firstMeta.Value.Item1;
                    var secondElement = secondMeta.Value.Item1;
                    var firstPoint = firstMeta.Value.Item2;
                    var secondPoint = secondMeta.Value.Item2;

                    var firstConnector = getFirstConnector(firstElement, firstPoint);
                    // An element with no open connector, or a target with no open connector of the
                    // same domain and sizes, clears the first element's highlight, skips this pair
                    // and asks for a new one.
                    if (firstConnector is null) { selectionMode.UpdateSelectionFilter(firstElement); continue; }

                    var secondConnector = getSecondConnector(secondElement, secondPoint, firstConnector);
                    if (secondConnector is null) { selectionMode.UpdateSelectionFilter(firstElement); continue; }

                    // Get all elements connected to the "first element"
                    var groupOfFirstItems = ProductivityToolUtils.GetAllConnectedElements(firstElement);

                    // Before connecting the items, check their rotation and ensure second element matches. If not, rotate the elements into alignment
                    var reverseRotation = firstConnector.CoordinateSystem.BasisZ.Negate().IsAlmostEqualTo(secondConnector.CoordinateSystem.BasisZ);
                    // Modify at the connection point to enable that rotation
                    ProductivityToolUtils.MatchRotationByConnectors(Doc, firstConnector, secondConnector, groupOfFirstItems);
                    // Then connect the elements up
                    var alignElements = !reverseRotation ? groupOfFirstItems : new List<ElementId>() {firstElement.Id } ;
                    // reverseRotation is taken before MatchRotationByConnectors and is true when
                    // the first connector's Z axis already points opposite the second's, e.g.
                    // (1,0,0) against (-1,0,0); then only the first element is moved, otherwise
                    // the whole connected group is.
                    ProductivityToolUtils.AlignElementsByConnectors(Doc, firstConnector, secondConnector, alignElements);

                    // Then finally, after connected up, align the slopes between the groups
                    ProductivityToolUtils.AlignElementsBySlope(Doc, firstConnector, secondConnector, groupOfFirstItems);


                    // A connection that did not commit ends the command without assimilating this
                    // pair's rotation and moves.
                    var result = connectElements(firstConnector, secondConnector);
                    if (!result.ItemsConnected) return;

                    //Update the selection filter when when items have been connected
                    selectionMode.UpdateSelectionFilter(firstMeta.Value.Item1);


                    // Assimilate merges every transaction made for this pair into one undo entry.
                    if (result.ItemsConnected && tg.GetStatus() == TransactionStatus.Started)
                    {
                        tg.Assimilate();
                    }

                    Log.Instance.Info($"Productivity Tool [Connect Anything]: Connection result: {result.ItemsConnected} " + $"ElementIds: " +
                                      $"{String.Join(",", (firstMeta.Value.Item1.Id, secondMeta.Value.Item1.Id))}");
                }
            }
        }

        /// <summary>
        /// Maps the status from ConnectElements onto ConnectionResult: only Committed counts as
        /// connected, and the first connector's Owner is passed as the element being connected.
        /// </summary>
        private ConnectionResult connectElements(Connector firstConnector, Connector secondConnector)
        {
            var result = ProductivityToolUtils.ConnectElements(Doc, firstConnector.Owner, firstConnector, secondConnector, null);
            // If result is failed, return failed result, return succeded
            if (result.Item1 != TransactionStatus.Committed) return ConnectionResult.Failed;

            return ConnectionResult.Succeeded(firstConnector, secondConnector);
        }

        /// <summary>
        /// Sorts the open connectors by the distance from each origin to the picked point, so
        /// clicking near one end chooses that end; an element without open connectors gives null.
        /// </summary>
        private Connector getFirstConnector(Element firstElement, XYZ firstFocusPoint)
        {
            var firstConnectors = firstElement.GetOpenConnectors();
            if (!firstConnectors.Any()) return null;

            return firstConnectors.OrderBy(obj => obj.Origin.DistanceTo(firstFocusPoint))
                                  .FirstOrDefault();
        }

        /// <summary>
        /// Candidates must share the first connector's domain and have sizes that compare equal
        /// under ==; the one whose origin is closest to the second pick point is chosen.
        /// </summary>
        private Connector getSecondConnector(Element secondElement, XYZ secondFocusPoint, Connector firstConnector)
        {
            var secondConnectors = secondElement.GetOpenConnectors()
                                                .Where(c => firstConnector.Domain == c.Domain &&
                                                            firstConnector.GetConnectorSizes() == c.GetConnectorSizes())
                                                .ToList();
            if (!secondConnectors.Any()) return null;

            return secondConnectors.OrderBy(obj => obj.Origin.DistanceTo(secondFocusPoint)).FirstOrDefault();
        }
    }

    /// <summary>
    /// Wraps the pick prompts and the highlight of the first picked element; disposing it removes a
    /// highlight that is still recorded.
    /// </summary>
    internal class ConnectAnythingSelectionMode : IDisposable
    {
        private RevitOptionBarMessage revitOptionBarMessage;
        private ElementId HighlightedElementId;

        internal UIDocument UIDoc { get; }
        ViewController revitViewController { get; }

        public ConnectAnythingSelectionMode(UIDocument uiDoc)
        {
            UIDoc = uiDoc;
            revitViewController = new ViewController(UIDoc, null, null, null);
            revitOptionBarMessage = new RevitOptionBarMessage("Connect Anything");
        }

        /// <summary>
        /// Clears the current selection before each pick, shows the message in the option bar only
        /// while picking, and accepts only elements that OpenConnectorsFilter allows.
        /// </summary>
        private Reference enterSelectionMode(string message)
        {
            UIDoc.Selection.SetElementIds(new List<ElementId>());
            revitOptionBarMessage.SetNewMessage(message);
            RibbonController.ShowOptionsBar(revitOptionBarMessage, true);
            var reference = ElementSelections.PickObject_Safe(UIDoc.Selection,
                                                              ObjectType.Element,
                                                              new OpenConnectorsFilter(),
                                                              message);
            RibbonController.HideOptionsBar();
            return reference;
        }

        /// <summary>
        /// Returns the picked element with the global point of the click, which later chooses the
        /// nearest connector. A null reference gives default, which is null for this nullable
        /// tuple, so ConnectItems ends the loop. Only a first pick, with no firstElement, is
        /// highlighted and recorded.
        /// </summary>
        public (Element, XYZ)? GetElementAndPoint(string message, Element firstElement = null)
        {
            var reference = enterSelectionMode(message);
            if (reference is null) return default;

            var element = UIDoc.Document.GetElement(reference.ElementId);
            var point = reference.GlobalPoint;

            if (firstElement is null)
            {
                revitViewController.HighlightOnlyPrimaryElement(new List<ElementId>() { element.Id });
                HighlightedElementId = element.Id;
            }

            return (element, point);
        }

        /// <summary>
        /// Changes no filter: it resets the given element's colour and records that nothing is
        /// highlighted, so Dispose does not reset it again.
        /// </summary>
        public void UpdateSelectionFilter(Element firstElement)
        {
            revitViewController.ResetColorChanges(new List<ElementId>() { firstElement.Id });
            HighlightedElementId = ElementId.InvalidElementId;
        }

        /// <summary>
        /// Resets the colour only when a first pick left an element highlighted and no later call
        /// cleared it.
        /// </summary>
        public void Dispose()
        {
            if (HighlightedElementId.IsValid())
            {
                // First one was manually highlighted
                revitViewController.ResetColorChanges(new List<ElementId>() { HighlightedElementId });
            }
        }
    }

    internal class OpenConnectorsFilter : ISelectionFilter
    {
        public OpenConnectorsFilter()
        {
        }

        /// <summary>
        /// The null-conditional chain turns a missing connector manager or connector set into a
        /// null comparison, which is false, so only elements with at least one unused connector can
        /// be picked.
        /// </summary>
        public bool AllowElement(Element elem)
        {
            return elem.GetConnectorManager()?.UnusedConnectors?.Size > 0;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }
    }

    /// <summary>
    /// A failed result carries no connectors, and Failed builds a new instance on every access.
    /// </summary>
    internal class ConnectionResult
    {
        public bool ItemsConnected { get; }
        public Connector FirstConnector { get; }
        public Connector SecondConnector { get; }

        private ConnectionResult(bool connected, Connector firstConnector, Connector secondConnector)
        {
            ItemsConnected = connected;
            FirstConnector = firstConnector;
            SecondConnector = secondConnector;
        }

        public static ConnectionResult Failed => new ConnectionResult(false, null, null);

        public static ConnectionResult Succeeded(Connector firstConnector, Connector secondConnector)
        {
            return new ConnectionResult(true, firstConnector, secondConnector);
        }
    }
}
