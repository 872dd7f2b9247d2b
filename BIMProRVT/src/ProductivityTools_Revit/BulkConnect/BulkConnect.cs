/*
 * Runs an interactive Revit tool that copies a picked group of fabrication elements onto each
 * further picked target and connects the copy there. BulkConnectItems asks for the group and for a
 * base element and point once. It then loops over target picks, and each pass runs inside its own
 * TransactionGroup. The copy offset is worked out in one of three ways: olets and saddles are
 * projected onto the target's location line, flanges use a temporary flange to measure the gap,
 * and other parts use a temporary copy of the base owner. After each copy the target's fabrication
 * service is applied to the new elements, and the copy is then connected or placed as a tap.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using ObroLix.Hangers;
using BradeLia.Elements;
using BradeLia.Logging;
using BradeLia.Maths;
using BradeLia.Revit.Application;
using BradeLia.Revit.ElementData;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Utilities;
using ProductivityTools_Revit.BulkConnect;
using Revit_Core.Commands;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProductivityTools_Revit.BulkConnect
{
    /// <summary>
    /// Entry object for the command; it keeps the UI application, UI document and document so every
    /// helper works against the same Doc.
    /// </summary>
    internal class BulkConnect : IGetsRevitResult
    {
        private UIApplication UIApp { get; }

        private UIDocument UIDoc { get; }

        private Document Doc { get; }

        public BulkConnect(UIApplication uiApp, UIDocument uiDoc)
        {
            UIApp = uiApp;
            UIDoc = uiDoc;
            Doc = UIDoc.Document;
        }

        /// <summary>
        /// Reports Succeeded even when the user cancels a selection, because cancelling only ends
        /// the loop in BulkConnectItems.
        /// </summary>
        public Result GetResult()
        {
            return runBulkConnect();
        }

        private Result runBulkConnect()
        {
            // The suppression scope covers the whole interactive session, including every copy
            // pass, and is released on dispose once the loop ends.
            using (WarningSuppressions.SuppressDuplicateValueWarning(UIApp))
            {
                BulkConnectItems();
            }
            return Result.Succeeded;
        }

        private void BulkConnectItems()
        {
            using (var selectionMode = new BulkConnectSelectionMode(UIDoc))
            {
                // A null group means the user cancelled, so nothing is created.
                var elementsGroup = selectionMode.SelectElementsGroup();
                if (elementsGroup is null)
                    return;

                // The base pick is limited to the ids produced by getElementsIdWithValidType,
                // which are the group's boundary elements or their in-group neighbours.
                var baseSelection = selectionMode.BaseElementAndPointSelection(getElementsIdWithValidType(elementsGroup));
                if (baseSelection is null)
                    return;

                bool isOLetOrSaddle = IsOLetOrSaddle(baseSelection.Value.Element);

                Connector closestConnector;
                // For olets and saddles the primary connector is used whatever point was clicked;
                // for other parts the connector nearest the click is used.
                if (isOLetOrSaddle)
                    closestConnector = HangerHelpers.GetPrimaryConnector(baseSelection.Value.Element.GetConnectorsSortedById(true));
                else
                    closestConnector = baseSelection.Value.Element.GetClosestConnector(baseSelection.Value.Point);

                // Only a cancelled target pick (null) ends this loop, so the user can keep
                // connecting copies to new targets.
                while (true)
                { 
                    // Every WrapInTransaction call inside this group commits on its own, and
                    // Assimilate at the end merges them into one undo step. If the group is
                    // disposed without Assimilate (on return or continue), it is rolled back.
                    using (var trans = new TransactionGroup(Doc, "Bulk Connect"))
                    {
                        trans.Start();
                        var tgtSelection = selectionMode.TargetElementSelection(closestConnector, elementsGroup.Select(e => e.Id).ToList());
                        if (tgtSelection is null)
                            return;

                        var targetConnector = tgtSelection.Value.Element.GetClosestConnector(tgtSelection.Value.Point);

                        var result = new BulkConnectResult();
                        XYZ projectPoint = null;
                        if (isOLetOrSaddle)
                        {
                            // Example: the base connector is at (0,0,0) and the click projects
                            // onto the host line at (5,2,0), so the whole group is copied by
                            // (5,2,0) and its olet connector sits on the host axis.
                            projectPoint = ElementLocation.GetLocationCurveLine(tgtSelection.Value.Element).Project(tgtSelection.Value.Point).XYZPoint;
                            result = copyAndPast(elementsGroup.Select(e => e.Id).ToList(), projectPoint - closestConnector.Origin);
                        }
                        else
                        {
                            if (closestConnector.Owner.IsFlange())
                            {
                                result = ProcessFlangeCopy(Doc, closestConnector, targetConnector, elementsGroup);
                                // A flange copy that did not commit skips Assimilate; disposing
                                // the group rolls back the temporary and partial parts, and the
                                // loop asks for a target again.
                                if (result.Status != TransactionStatus.Committed)
                                    continue;
                            }
                            else
                            {
                                // The point is pushed out from the target connector by the gap the
                                // base part keeps when connected, so the copy lands where a
                                // connection can close.
                                var targetPoint = getTargetInsertionPoint(targetConnector, closestConnector);
                                result = copyAndPast(elementsGroup.Select(e => e.Id).ToList(), targetPoint - closestConnector.Origin);
                            }
                        }

                        Log.Instance.Info($"Productivity Tool [Bulk Connect]: " +
                            $"Copy Result: {result.Status == TransactionStatus.Committed} " +
                            $"Original ids: {string.Join(",", elementsGroup.Select(e => e.Id))} " +
                            $"New Ids: {string.Join(",", result.ElementIds)}");

                        //the copied service is simply last Service set to element
                        //so we have to ensure that new element have selected service set
                        copyServiceValue(result.ElementIds, targetConnector.Owner);

                        if (isOLetOrSaddle)
                        {
                            // Among the new copies, the connector nearest the projected point is
                            // the one sitting on the host; it is used for rotation and tapping.
                            var newConnector = ElementSelections.GetElements(Doc, result.ElementIds, false).GetClosestConnector(projectPoint);

                            rotateCopiedElementsTo90Degrees(newConnector, newConnector.Owner, 
                                tgtSelection.Value.Element, result.ElementIds, projectPoint);

                            var connectionStatus = connectOlet(newConnector, tgtSelection.Value.Element);
                            Log.Instance.Info($"Productivity Tool [Bulk Connect]: Connection Result (oLet): " +
                                $"{connectionStatus == TransactionStatus.Committed } ElementIds: {string.Join(",", result.ElementIds)}");
                        }
                        else
                        {
                            // The copied connector nearest the target origin corresponds to the
                            // base connector and is joined to the target.
                            var newConnector = ElementSelections.GetElements(Doc, result.ElementIds, false).GetClosestConnector(targetConnector.Origin);
                            var connectionResult = ProductivityToolUtils.ConnectElements(Doc, newConnector.Owner, newConnector, targetConnector);
                            Log.Instance.Info($"Productivity Tool [Bulk Connect]: Connection Result: " +
                                $"{connectionResult.Status == TransactionStatus.Committed} ElementIds: {string.Join(",", result.ElementIds)}");
                        }

                        // Assimilate keeps the pass as a single "Bulk Connect" undo entry.
                        trans.Assimilate();
                    }
                }
            }
        }

        /// <summary>
        /// Copies the group when the base connector belongs to a flange. A temporary flange is
        /// placed and connected at the target only to measure the resulting gap. A final flange is
        /// then placed at that distance along the target's Z axis. The rest of the group follows
        /// the final flange, and the new ids come back with the final flange last.
        /// </summary>
        private BulkConnectResult ProcessFlangeCopy(Document doc, Connector srcConn, Connector tgtConn, IEnumerable<Element> elementsGroup)
        {

            // Any missing or deleted owner returns a default result; unless that result is
            // Committed, the caller rolls back the pass and asks for a new target.
            if (srcConn?.Owner is null || tgtConn?.Owner is null ||
                !srcConn.Owner.IsValidObject || !tgtConn.Owner.IsValidObject || elementsGroup is null)
                return new BulkConnectResult();

            //connect the tmp flange to the targetConnector
            //calculate the distance between the tmp flange and the target connector
            //place a flange from the source conector to the appropriate point, based on the calculated distance
            //set date size for created flanges from src
            //temporary element - need for detect the flange direction

            FabricationPart srcFabricationPart = srcConn.Owner as FabricationPart;
            var newElement = CopyFlangeFabricationPart(doc, srcConn, tgtConn.Origin);
            if (newElement is null)
                return new BulkConnectResult();

            ChangeFlangeSize(newElement, srcFabricationPart);

            var tmpConn = newElement.GetClosestConnector(tgtConn.Origin);

            // Connecting may move the temporary flange, so the distance is measured afterwards and
            // gives the real gap that a connected flange keeps from the target.
            ProductivityToolUtils.ConnectElements(doc, tmpConn.Owner, tmpConn, tgtConn);
            
            double distance = tmpConn.Origin.DistanceTo(tgtConn.Origin);

            TransactionUtils.WrapInTransaction(doc, () =>
            {
                // The temporary flange is deleted once measured; only the final flange is kept.
                doc.Delete(tmpConn.Owner.Id);
            }, "Remove temporary flange");

            // Example: target at (10,0,0), BasisZ (1,0,0) and measured gap 0.25 give a final
            // flange origin of (10.25,0,0).
            XYZ offsetDirection = tgtConn.CoordinateSystem.BasisZ.Normalize();
            XYZ newOrigin = tgtConn.Origin + (offsetDirection * distance);

            //flange in the correct place, connected to the target connector
            var finalFlange = CopyFlangeFabricationPart(doc, srcConn, newOrigin);
            if (finalFlange is null)
                return new BulkConnectResult();

            ChangeFlangeSize(finalFlange, srcFabricationPart);

            //connect new flange to nex existing one
            var newConnector = finalFlange.GetClosestConnector(tgtConn.Origin);
            // The connector whose id differs from the matched one is taken as each flange's free
            // end. The offset between the two free ends moves the rest of the group so it lines up
            // with the new flange.
            var srcFlangeExConn = srcConn.Owner.GetConnectorsSortedById(true).FirstOrDefault(c => c.Id != srcConn.Id);
            var newFlangeExConn = newConnector.Owner.GetConnectorsSortedById(true).FirstOrDefault(c => c.Id != newConnector.Id);

            var toCopyIDs = elementsGroup.Select(e => e.Id).Where(id => id != srcConn.Owner.Id).ToList();
            // When the group holds only the source flange, the result is the final flange alone,
            // marked Committed.
            if (toCopyIDs.Count == 0)
                return new BulkConnectResult(TransactionStatus.Committed, new List<ElementId> { finalFlange.Id });
            //find for offset beetween connectors
            XYZ offset = newFlangeExConn.Origin - srcFlangeExConn.Origin;

            var result = copyAndPast(toCopyIDs, offset);

            // Invalid elements are filtered out before the copy nearest the new flange's free end
            // is chosen and connected to it.
            var conn = ElementSelections.GetElements(doc, result.ElementIds, false).Where(e => e.IsValidObject).GetClosestConnector(newFlangeExConn.Origin);
            ProductivityToolUtils.ConnectElements(doc, conn.Owner, conn, newFlangeExConn);

            result.ElementIds.Add(finalFlange.Id);
            return result;
        }

        /// <summary>
        /// Builds a new fabrication part of the source connector owner's type by going through its
        /// service button. It then moves the part so its transform origin is at targetPoint and
        /// rotates it so its Z and X axes match the source. It returns null when the document, the
        /// point, the source part, the part type or a matching button is missing.
        /// </summary>
        private FabricationPart CopyFlangeFabricationPart(Document doc, Connector closestConnector, XYZ targetPoint)
        {
            FabricationPart newElement = null;
            var orginalFab = closestConnector.Owner as FabricationPart;
            if (doc is null || targetPoint is null || orginalFab is null)
                return newElement;

            // Get fabrication configuration and service
            FabricationConfiguration fabConfig = FabricationConfiguration.GetFabricationConfiguration(doc);
            FabricationService fabService = fabConfig.GetService(orginalFab.ServiceId);

            // Get fabrication part type and find compatible button
            var partType = doc.GetElement(orginalFab.GetTypeId()) as FabricationPartType;
            if (partType is null)
                return newElement;

            // Find the service button that contains our part type
            FabricationServiceButton matchedButton = null;
            // The outer condition stops the palette scan as soon as the inner loop finds a button,
            // so the first matching button in palette order wins.
            for (int pi = 0; pi < fabService.PaletteCount && matchedButton == null; ++pi)
            {
                int buttonCount = fabService.GetButtonCount(pi);
                for (int bi = 0; bi < buttonCount; ++bi)
                {
                    FabricationServiceButton button = fabService.GetButton(pi, bi);
                    if (button is not null && button.ContainsFabricationPartType(partType))
                    {
                        matchedButton = button;
                        break;
                    }
                }
            }

            if (matchedButton == null)
                return newElement;

            // finding the conditionIndex
            int conditionIndex = -1;
            // The condition index is the first button condition whose looked-up type equals the
            // source part type; -1 means no condition matches.
            for (int i = 0; i < matchedButton.ConditionCount; ++i)
            {
                ElementId cfgFrId = FabricationPartType.Lookup(doc, matchedButton, i);
                if (cfgFrId != null && cfgFrId != ElementId.InvalidElementId && cfgFrId == partType.Id)
                {
                    conditionIndex = i;
                    break;
                }
            }

            // Calculate default width/depth for flanges without specific size
            double widthFt = 0, depthFt = 0;

            // With no matching condition the part is created by size from the first connector.
            // Example: a round connector of radius 0.25 ft gives width and depth 0.5 ft. If there
            // are no connectors, both sizes stay 0.
            if (conditionIndex < 0)
            {
                var connectors = orginalFab.ConnectorManager.Connectors.Cast<Connector>().ToList();
                if (connectors.Count > 0)
                {
                    var c0 = connectors[0];
                    if (c0.Shape == ConnectorProfileType.Round)
                    {
                        double d = 2.0 * c0.Radius;
                        widthFt = d;
                        depthFt = d;
                    }
                    else
                    {
                        widthFt = c0.Width;
                        depthFt = c0.Height;
                    }
                }
            }

            var originalTransform = orginalFab.GetTransform();
            var levelID = orginalFab.LevelId;
            FabricationPart clone = null;
            //Create the flange piece
            Doc.WrapInTransaction(() =>
            {
                if (conditionIndex >= 0)
                {
                    clone = FabricationPart.Create(doc, matchedButton, conditionIndex, levelID);
                }
                else
                {
                    clone = FabricationPart.Create(doc, matchedButton, widthFt, depthFt, levelID);
                }

                // A failed create leaves newElement null, so the caller gets null.
                if (clone is null)
                    return;

                //normalize placement
                var clonedfabTransform = clone.GetTransform();
                // The move vector brings the clone's transform origin onto targetPoint; later
                // rotations use axes through that point, so the position is kept.
                XYZ moveVector = targetPoint - clonedfabTransform.Origin;
                //move the new FabricationPart to the target location
                ElementTransformUtils.MoveElement(doc, clone.Id, moveVector);

                //Now let's line up its axes with the original

                //get the normalized direct vectors for the X and Z axes for the source FabricationPart
                clonedfabTransform = clone.GetTransform();
                XYZ srcX = originalTransform.BasisX.Normalize();
                XYZ srcZ = originalTransform.BasisZ.Normalize();

                //get its basis vectors
                XYZ newX = clonedfabTransform.BasisX.Normalize();
                XYZ newZ = clonedfabTransform.BasisZ.Normalize();

                //rotation to align newZ with srcZ
                XYZ axis = newZ.CrossProduct(srcZ);
                double angle = newZ.AngleTo(srcZ);

                // A zero cross product with a nonzero angle means the axes are opposite, and then
                // the turn is made about the new X axis.
                if (axis.IsZeroLength() && angle > 1e-9)
                    axis = newX;
                if (!axis.IsZeroLength() && angle > 1e-9)
                {
                    //rotate around the target point
                    Line axisLine = Line.CreateBound(targetPoint, targetPoint + axis);

                    ElementTransformUtils.RotateElement(doc, clone.Id, axisLine, angle);
                }
                // The transform is read again because the first rotation changed the clone's X
                // axis.
                clonedfabTransform = clone.GetTransform();
                newX = clonedfabTransform.BasisX.Normalize();

                //rotation around Z to align newX with srcX
                double angle2 = newX.AngleOnPlaneTo(srcX, srcZ);

                // The angle is measured counterclockwise about srcZ, the way the turn goes, so an
                // X axis on either side is turned onto srcX; opposite X axes, whose cross product
                // is zero, are turned too.
                if (angle2 > 1e-9)
                {
                    Line axisLine = Line.CreateBound(targetPoint, targetPoint + srcZ);

                    ElementTransformUtils.RotateElement(doc, clone.Id, axisLine, angle2);
                }

                newElement = clone;
            }, "Create new flange");

            return newElement;
        }

        /// <summary>
        /// Copies the calculated size string from the source part onto the new flange in its own
        /// transaction.
        /// </summary>
        private void ChangeFlangeSize(FabricationPart elementCopy, FabricationPart originalElement)
        {
            Doc.WrapInTransaction(() =>
            {
                //copy size from source fab part
                elementCopy.get_Parameter(BuiltInParameter.RBS_CALCULATED_SIZE).Set(originalElement.get_Parameter(BuiltInParameter.RBS_CALCULATED_SIZE).AsString());
            }, "Copy poduct entry parameter");
        }

        /// <summary>
        /// Example: a target connector at (0,0,0) with BasisZ (0,0,1), flow In and a free space of
        /// 0.1 gives (0,0,-0.1). Flow In flips the axis so the point is on the side of the
        /// connected elements.
        /// </summary>
        private XYZ getTargetInsertionPoint(
            Connector targetConnector, Connector closestConnector)
        {
            var freeSpaceDistance = GetFreeSpaceBetweenConnectors(Doc, targetConnector, closestConnector);

            XYZ tgtZAxis = targetConnector.CoordinateSystem.BasisZ.Normalize();
            if (targetConnector.Direction == FlowDirectionType.In)//change direction if tgtConnector is directed to elements
                tgtZAxis = tgtZAxis.Negate();

            return targetConnector.Origin + tgtZAxis * freeSpaceDistance;
        }

        /// <summary>
        /// Measures the gap a part keeps when connected to the target. Only the base connector's
        /// owner is copied so that its connector sits on the target origin, then it is connected,
        /// and the distance between the connector origins is read. The temporary copy is then
        /// deleted.
        /// </summary>
        private double GetFreeSpaceBetweenConnectors(Document doc, Connector targetConnector, Connector closestConnector)
        {
            //copy closestConnector owner it gives us accurate insertin point 
            var toCopyID = new List<ElementId>() { closestConnector.Owner.Id };
            XYZ offset = targetConnector.Origin - closestConnector.Origin;

            //selectedconnector has wrong origin
            var copedElementIds = copyAndPast(toCopyID, offset);

            var newConnector = ElementSelections.GetElements(Doc, copedElementIds.ElementIds, false)
                .GetClosestConnector(targetConnector.Origin);

            //connect the copied element to targetConnector
            ProductivityToolUtils.ConnectElements(Doc, newConnector.Owner, newConnector, targetConnector);
            double freeSpaceDistance = newConnector.Origin.DistanceTo(targetConnector.Origin);

            TransactionUtils.WrapInTransaction(Doc, () =>
            {
                //delete the copy - we will use it only to find index points
                doc.Delete(copedElementIds.ElementIds.FirstOrDefault());
            }, "Remove element");

            return freeSpaceDistance;
        }

        /// <summary>
        /// Turns the copied group about a vertical axis through the olet connector so the olet
        /// branch is at 90 degrees to the host in plan. Returns early when the plan angles already
        /// differ by 90 degrees.
        /// </summary>
        private void rotateCopiedElementsTo90Degrees(Connector oLetConnector, Element oLetElement,
            Element straightElement, List<ElementId> newElementsId, XYZ projectPoint)
        {
            // The olet direction runs from the projected point to the olet's other connector; both
            // plan angles below come from X and Y only, so vertical parts are ignored.
            XYZ oLetVector = oLetElement.GetConnectorsSortedById(false).Where(c => c.Id != oLetConnector.Id)
                .FirstOrDefault().Origin - projectPoint;

            var sortedConnectors = straightElement.GetConnectorsSortedById(true);
            XYZ straightVector = sortedConnectors[1].Origin - sortedConnectors[0].Origin;

            Line rotationAxis = Line.CreateBound(oLetConnector.Origin, oLetConnector.Origin +
                new XYZ(0, 0, 1));

            double oletAngle = Math.Atan2(oLetVector.Y, oLetVector.X);
            double straightAngle = Math.Atan2(straightVector.Y, straightVector.X);
            // Example: olet along +X (angle 0) and host along +Y (angle π/2) give theta π/2, which
            // already counts as aligned. For a parallel olet, theta is 0, the cross product is
            // zero, phi stays +π/2, and the group is turned by π/2.
            double theta = straightAngle - oletAngle;

            double phi = 90 * (Math.PI / 180);
            bool areAnglesAlmostEqual = Math.Abs(theta).IsAlmostEqualTo(phi) ||
                Math.Abs(theta).IsAlmostEqualTo(270 * (Math.PI / 180));

            if (areAnglesAlmostEqual)
            {
                //Angles are already aligned
                return;
            }

            if (oLetVector.CrossProduct(straightVector).DotProduct(rotationAxis.Direction) > 0) 
                phi = - phi; //check if angle is positive: if it is, negate angle

            TransactionUtils.WrapInTransaction(Doc, () =>
            {
                // Turning by theta brings the olet onto the host's plan direction, and the extra
                // phi turns it a further quarter turn to stand perpendicular.
                ElementTransformUtils.RotateElements(Doc, newElementsId, rotationAxis, theta + phi);
            }, "Rotation to 90");
        }

        /// <summary>
        /// Breaks any existing connection on the olet connector, then places the olet as a tap on
        /// the host. The tap is placed at the olet's distance from the host connector nearest the
        /// location line start and at the angle computed from the host's two end connectors.
        /// Afterwards it reconnects the broken pair when both of its connectors came back, and
        /// returns the status of the tap placement.
        /// </summary>
        private TransactionStatus connectOlet(
            Connector oLetConnector, Element straightElement)
        {
            var connectors = ProductivityToolUtils.BreakOLetConnection(Doc, oLetConnector);
            Connector connectorForReconnect = connectors.Item1;
            var oLetConnectorForReConnect = connectors.Item2;

            Line straightLine = ElementLocation.GetLocationCurveLine(straightElement);
            var closest = straightElement.GetClosestConnector(straightLine.GetEndPoint(0));

            var transactionStatus = TransactionUtils.WrapInTransaction(Doc, () =>
            {
                FabricationPart.PlaceAsTap(Doc, oLetConnector,
                    closest,
                    oLetConnector.Origin.DistanceTo(closest.Origin),
                    ProductivityToolUtils.GetAngleForOLetConnection(
                        straightElement.GetClosestConnector(straightLine.GetEndPoint(0)),
                        straightElement.GetClosestConnector(straightLine.GetEndPoint(1)),
                        oLetConnector), 0);
            }, "Connect Olet");
            
            // Reconnection runs only when both connectors from the break exist; otherwise the olet
            // stays joined only to the host.
            if(connectorForReconnect is not null && oLetConnectorForReConnect is not null)
            {

                TransactionUtils.WrapInTransaction(Doc, () => {
                        FabricationPart.ConnectAndCouple(Doc, connectorForReconnect, oLetConnectorForReConnect);
                }, "Reconnecting broken connection");
            }

            return transactionStatus;
        }

        /// <summary>
        /// Sets the target's "Fabrication Service" integer on each copied fabrication part. A part
        /// is changed only when the value is compatible with its current service and different from
        /// it. Copies that are not fabrication parts, or that lack an integer parameter, are left
        /// unchanged, and nothing happens when the target has no such parameter.
        /// </summary>
        private void copyServiceValue(List<ElementId> newIDs, Element targetElement)
        {
            TransactionUtils.WrapInTransaction(Doc, () =>
            {
                var targetParameter = targetElement.LookupParameter("Fabrication Service");
                if (targetParameter == null)
                    return;

                int serviceID = targetParameter.AsInteger();

                foreach (var id in newIDs)
                {
                    var copiedElement = Doc.GetElement(id);
                    var copiedParameter = copiedElement.LookupParameter("Fabrication Service");

                    if (copiedElement is FabricationPart fabPart &&
                        getPosibleServicesId(fabPart).Contains(serviceID) &&
                        copiedParameter != null &&
                        copiedParameter.StorageType == StorageType.Integer &&
                        copiedParameter.AsInteger() != serviceID)
                    {
                        copiedParameter.Set(serviceID);
                    }
                }
            }, "Copy Service Value");
        }

        /// <summary>
        /// Returns the ids of all loaded services that the element's own service reports as
        /// compatible.
        /// </summary>
        private List<int> getPosibleServicesId(FabricationPart targetElement)
        {
            var fabPart = targetElement;
            var fabConfig = FabricationConfiguration.GetFabricationConfiguration(fabPart.Document);
            var service = fabConfig.GetService(fabPart.ServiceId);

            return fabConfig.GetAllLoadedServices().Where(fs => service.IsCompatibleWith(fs)).Select(s => s.ServiceId).ToList();
        }

        /// <summary>
        /// Picks the group elements that may serve as the base. An element counts when at least one
        /// of its connectors is open or connected outside the group. Welds, and joints without an
        /// open connector or a first reference with id above 1, are replaced by the in-group
        /// elements they connect to, so the list may hold an id more than once.
        /// </summary>
        private List<ElementId> getElementsIdWithValidType(List<Element> revitElements)
        {
            List<Element_MEP_Revit> elements = revitElements.Select(e => new Element_MEP_Revit(e)).ToList();
            List<string> ids = elements.Select(e => e.Id).ToList();

            var filteredElements = elements.Where(e => e.Connectors.Any(c => !c.IsConnected || !ids.Contains(c.ConnectedId))).ToHashSet();

            var result = new List<ElementId>();

            foreach (var item in filteredElements)
            {
                var connectors = item.Element.GetConnectorsSortedById(true);
                if (!Elements.FormTypes.IsWeld(item.FormType) &&
                    (!Elements.FormTypes.IsJoint(item.FormType) ||
                    connectors.Where(con => con.AllRefs?.Cast<Connector>()?.FirstOrDefault()?.Id > 1).ToList().Count != 0 ||
                    (Elements.FormTypes.IsJoint(item.FormType) && connectors.Where(con => !con.IsConnected).ToList().Count != 0)))
                {
                    result.Add(item.Element.Id);
                }
                else
                {
                    foreach (var connector in item.Connectors)
                    {
                        if (ids.Contains(connector.ConnectedId))
                        {
                            var existingItem = elements.Find(q => q.Id == connector.ConnectedId);
                            if (existingItem != null)
                            {
                                result.Add(existingItem.Element.Id);
                            }
                        }
                    }
                }
            }
            return result;
        }

        //oLet or Saddle
        private bool IsOLetOrSaddle(Element element)
        {
            if (element.IsOLet())
                return true;

            if (!element.IsJoint())
                return false;

            // A joint counts as a saddle by the same connector test used in
            // getElementsIdWithValidType: some connector has a first reference with id above 1, or
            // some connector is unconnected.
            var connectors = element.GetConnectorsSortedById(true);
            return connectors.Where(con => con.AllRefs?.Cast<Connector>()?.FirstOrDefault()?.Id > 1).ToList().Count != 0 ||
                connectors.Where(con => !con.IsConnected).ToList().Count != 0;
        }

        /// <summary>
        /// Copies the ids by the given translation in one transaction. Arguments are evaluated left
        /// to right, so resultIds is read after the transaction has run and holds the new ids. It
        /// stays an empty list if the copy did not run.
        /// </summary>
        private BulkConnectResult copyAndPast(List<ElementId> ids, XYZ point)
        {
            List<ElementId> resultIds = new List<ElementId>();
            return new BulkConnectResult(Doc.WrapInTransaction(() =>
            {
                resultIds = Autodesk.Revit.DB.ElementTransformUtils.CopyElements(Doc, ids, point).ToList();
            }, "Copy and Past"), resultIds);
        }
    }
}
