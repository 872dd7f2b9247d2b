using Autodesk.Revit.DB;
using BradeLia.Revit;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.ElementData;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using BradeLia.Logging;
using BradeLia.Maths;

namespace ProductivityTools_Revit
{
    internal static class ProductivityToolUtils
    {
        #region Public Methods

        /// <summary>
        /// True when the two points differ along at most one axis, i.e. they lie on a line parallel
        /// to X, Y or Z within the tolerance. For example, (0,0,0) and (0,0,5) are aligned, but
        /// (0,0,0) and (1,0,5) are not.
        /// </summary>
        private static bool IsAligned(this XYZ firstPoint, XYZ secondPoint, double comparisonTolerance = 0.01)
        {
            var vector = secondPoint - firstPoint;
            if ((
                    Math.Abs(vector.X) < comparisonTolerance && Math.Abs(vector.Y) < comparisonTolerance) ||
                (   Math.Abs(vector.X) < comparisonTolerance && Math.Abs(vector.Z) < comparisonTolerance) ||
                (   Math.Abs(vector.Y) < comparisonTolerance && Math.Abs(vector.Z) < comparisonTolerance))
                return true;
            return false;
        }


        /// <summary>
        /// Extension method on <param name="Doc"></param> document that make the connection of two connectors by moving the first (firstConnector parameter in)
        /// connector and connecting it with the second connector(secondConnector parameter in)
        /// </summary>
        /// <param name="Doc"></param>
        /// <param name="firstElement"></param>
        /// <param name="firstConnector"></param> moving element
        /// <param name="secondConnector"></param> base element connector
        /// <returns></returns>
        public static (TransactionStatus Status, bool) ConnectElements(this Document Doc, Element firstElement, Connector firstConnector, 
            Connector secondConnector, List<ElementId> additionalElementsIdForMove = null)
        {
            // A null list is replaced by an empty one so that Append below always has a list to
            // extend.
            additionalElementsIdForMove = (additionalElementsIdForMove == null) ? 
                new List<ElementId>() : additionalElementsIdForMove;

            //Aligned straight fabrication parts with fewer than two unused connectors are resized instead of moved
            if (firstElement is FabricationPart && Elements.FormTypes.IsStraight(BradeLia.Revit.ElementData.Element_RevitExtensions.GetFormType(firstElement)) 
                && (firstElement.GetConnectorManager().UnusedConnectors.Size < 2) 
                && IsAligned(firstConnector.Origin, secondConnector.Origin))
                return AdjustLengthAndConnectElements(Doc, firstElement, firstConnector, secondConnector);

            // The first element is always moved along with any extra ids, so the move carries the
            // whole assembly with it.
            return MoveAndConnectElements(Doc, firstElement, firstConnector.Id, secondConnector, 
                 ElementsIdForMove: additionalElementsIdForMove.Append(firstElement.Id).ToList());
        }

        /// <summary>
        /// Moves the listed elements so the first connector meets the second, then connects the two
        /// connectors in the same transaction. The returned bool is only meaningful for fabrication
        /// parts; otherwise it stays true.
        /// </summary>
        private static (TransactionStatus, bool) MoveAndConnectElements(this Document Doc, Element firstElement, int firstConnectorId, 
            Connector secondConnector, List<ElementId> ElementsIdForMove)
        {
            //initial value we asume connection succedd in case first element is not FabricationPart
            bool connectionStatus = true;

            TransactionStatus status;
            if (firstElement is FabricationPart)
            {
                // The target is pushed out along the second connector's direction by the gap the
                // parts need once coupled, so the coupling fits without overlap.
                var secondConnectorPointWithAdditionalSpace = adjustSeccondConnectorPointByFreeSpace(Doc, firstElement.FindConnectorById(firstConnectorId), secondConnector);
                var vector = secondConnectorPointWithAdditionalSpace - firstElement.FindConnectorById(firstConnectorId).Origin;

                status = Doc.WrapInTransaction(() =>
                {
                    ElementTransformUtils.MoveElements(Doc, ElementsIdForMove, vector);
                    // The connector is looked up again by id after the move rather than reused, so
                    // the connection uses the moved connector.
                    connectionStatus = FabricationPart.ConnectAndCouple(Doc, firstElement.FindConnectorById(firstConnectorId), secondConnector);
                }, "Connect elements");
                return (status, connectionStatus);
            }
            status = Doc.WrapInTransaction(() =>
            {
                ElementTransformUtils.MoveElements(Doc, ElementsIdForMove, secondConnector.Origin - firstElement.FindConnectorById(firstConnectorId).Origin);

                firstElement.FindConnectorById(firstConnectorId).ConnectTo(secondConnector);
            }, "Connect elements");
            return (status, connectionStatus);
        }
       

        /// <summary>
        /// Calculate distance that should be adjsuted , and adjust and connect two element
        /// </summary>
        /// <param name="Doc"></param>
        /// <param name="firstElement"></param>
        /// <param name="firstConnector"></param>
        /// <param name="secondConnector"></param>
        /// <returns>Status of first element resizing and status of attemping to connect</returns>
        private static (TransactionStatus, bool) AdjustLengthAndConnectElements(Document Doc, Element firstElement,
    Connector firstConnector, Connector secondConnector)
        {
            // Resizing runs in its own transaction before the connecting one, and its status is
            // not returned, so a failed resize still goes on to attempt the connection.
            bool connectionStatus = true;
            //If the objects are ducts, there is no point in adjusting the size,
            //because ducts will be connected to each other in a gap-free mode
            if (ValidateDuctBuiltInCategory((BuiltInCategory)firstElement.Category.Id.GetValue_Integer()))
            {
                _ = ResizeStraight(Doc, firstConnector, secondConnector.Origin);
            }
            else
            {
                // Non-duct parts stop short of the target by the measured coupling gap, moving
                // along the direction from the target back to the first connector.
                var additionalFreeSpace = GetAdditionalFreeSpace(Doc, firstConnector, secondConnector);
                XYZ stepXYZ = (firstConnector.Origin - secondConnector.Origin).Normalize();
                XYZ newOrigin = secondConnector.Origin + stepXYZ * additionalFreeSpace;

                // A gap of essentially zero falls back to meeting the target origin exactly.
                if (!ScalarMath.IsAlmostEqualTo(additionalFreeSpace, 0.0, 0.000001))
                {
                    _ = ResizeStraight(Doc, firstConnector, newOrigin);
                }
                else
                {
                    _ = ResizeStraight(Doc, firstConnector, secondConnector.Origin);
                }
            }

            return (Doc.WrapInTransaction(() =>
            {
                connectionStatus = FabricationPart.ConnectAndCouple(Doc, firstConnector, secondConnector);
            },
                 "Connect elements"),
                 connectionStatus);
        }


        /// <summary>
        /// Extension method on<param name = "Doc" ></ param >, that resize straight - element of group Straights of FormType, to make  possible
        /// elements connectioin
        /// </summary>
        /// <param name="Doc"></param>
        /// <param name="connector"></param> straight on which connection going to be maked
        /// <param name="newOriginPoint"></param> new origin point where elements can be connected
        /// <returns></returns>
        public static TransactionStatus ResizeStraight(this Document Doc, Connector connector, XYZ newOriginPoint)
        {
            // Setting a connector origin on a straight changes the straight's length rather than
            // moving it.
            var result = Doc.WrapInTransaction(() =>
            {
                connector.Origin = newOriginPoint;
            }, "Resize Straight");

            Log.Instance.Info("Resize Straight: " + $"{connector.Owner.Id} " + $"Using connector id: {connector.Id} " +
                $"New origin point: {newOriginPoint} " + $"Resizing result: {result == TransactionStatus.Committed}");

            return result;
        }

        public static TransactionStatus RemoveElements(this Document Doc, List<ElementId> ids)
        {
            var result = Doc.WrapInTransaction(() =>
            {
                _ = Doc.Delete(ids);
            }, "Remove Elements");

            Log.Instance.Info("Remove Elements: " + string.Join(",", ids) + " " +
                $"Removing result: {result == TransactionStatus.Committed}");

            return result;
        }

        /// <summary>
        /// Rotates the elements about a vertical axis through the connector so it faces the target
        /// connector. Only the turn about global Z is handled.
        /// </summary>
        public static TransactionStatus MatchRotationByConnectors(this Document Doc, Connector connector, Connector targetConnector, List<ElementId> ids)
        {
            var basisZ1 = targetConnector.CoordinateSystem.BasisZ;
            var basisZ2 = connector.CoordinateSystem.BasisZ.Negate();
            var rotationAxis = Line.CreateBound(connector.Origin, connector.Origin + XYZ.BasisZ);
            var angle = getRotationAngleByTwoVectors(basisZ1, basisZ2, rotationAxis);
            // A zero angle skips the transaction and is reported as Committed.
            if (!ScalarMath.IsAlmostEqualTo(angle, 0.0, 0.000001))
            {
                return Doc.WrapInTransaction(() =>
                {
                    ElementTransformUtils.RotateElements(Doc, ids, rotationAxis, angle);

                }, " Match Rotation");
            }
            return TransactionStatus.Committed;
        }

        public static TransactionStatus AlignElementsByConnectors(this Document Doc, Connector connector, Connector targetConnector, 
            List<ElementId> ids)
        {
            var connectionPoint = adjustSeccondConnectorPointByFreeSpace(Doc, connector, targetConnector);
            // The projection line runs 100 feet back from the adjusted connection point along the
            // target connector's direction, so the connector is snapped onto that axis without
            // moving along it.
            var projectLine = Line.CreateBound(connectionPoint + targetConnector.CoordinateSystem.BasisZ.Multiply(100), connectionPoint);
            var projPoint = projectLine.Project(connector.Origin).XYZPoint;

            return Doc.WrapInTransaction(() =>
            {
                ElementTransformUtils.MoveElements(Doc, ids, projPoint - connector.Origin);
            }, "Align Elements By Connectors");
        }

        /// <summary>
        /// Rotates the elements so the two connector directions end up opposed. The extra pi turns
        /// "parallel" into "facing each other".
        /// </summary>
        public static TransactionStatus AlignElementsBySlope(this Document Doc, Connector connector, Connector targetConnector, 
            List<ElementId> ids)
        {
            var basis1 = connector.CoordinateSystem.BasisZ;
            var basis2 = targetConnector.CoordinateSystem.BasisZ;
            var angle = basis1.AngleTo(basis2);
            var axisDirection = basis1.CrossProduct(basis2).Normalize();
            // Parallel directions give a zero cross product and no usable axis, so no rotation is
            // made and the result is reported as Committed.
            if (connector.Origin.IsAlmostEqualTo(connector.Origin + axisDirection))
                return TransactionStatus.Committed;
            var rotationAxis = Line.CreateBound(connector.Origin, connector.Origin + axisDirection);

            return Doc.WrapInTransaction(() =>
            {
                ElementTransformUtils.RotateElements(Doc, ids, rotationAxis, angle + Math.PI);
            }, "Align by slope");
        }

        /// <summary>
        /// Disconnects every connected connector on the olet's owner. Returns the next free
        /// straight connector past any welds, joints, couplings or flanges, and the last olet
        /// connector that was connected.
        /// </summary>
        public static (Connector, Connector) BreakOLetConnection(this Document Doc, Connector baseOLetConnector)
        {
            Connector FreeStraightConnector = null;
            Connector connectedOLetConnector = null;

            foreach (Connector oletConnector in baseOLetConnector.Owner.GetConnectorsSortedById())
            {
                //If olet Connected type
                if (oletConnector.IsConnected)
                {

                    // The search runs once, before any connector is disconnected, and starts from
                    // the first connector by id that differs from the base connector, not from the
                    // connector being disconnected. .Value throws when no free element is found.
                    FreeStraightConnector = FreeStraightConnector ?? GetNextFreeElementAndConnector(baseOLetConnector.Owner,
                                                baseOLetConnector.Owner.GetConnectorsSortedById()
                                                    .Where(c => c.Id != baseOLetConnector.Id)
                                                    .FirstOrDefault(),
                                                null, null)
                                                .Value
                                                .Item2; // getting from tuble second element

                    connectedOLetConnector = oletConnector; //Remember that olet connected

                    //Connector disconnection action
                    _ = Doc.WrapInTransaction(() =>
                      {
                          // Only the first reference of each connector is disconnected.
                          oletConnector.DisconnectFrom(oletConnector.AllRefs.OfType<Connector>().FirstOrDefault());
                      }, "Disconnect oLet");
                }
            }
            return (FreeStraightConnector, connectedOLetConnector);
        }


        public static double GetAngleForOLetConnection(Connector straightPrimaryConnector, Connector straightSecondaryConnector, 
            Connector oLetConnector)
        { 
            //First stright primary connector inversed proection vector
            var primaryDirection = straightPrimaryConnector.CoordinateSystem.BasisZ.Negate();

            //Olet connector basisX of olet
            var secondaryDirection = straightSecondaryConnector.CoordinateSystem.BasisX;
            var perpendicular = oLetConnector.CoordinateSystem.BasisZ;


            // The angle between the reversed secondary BasisX and the olet direction, measured in
            // the plane normal to the reversed primary direction.
            return secondaryDirection.Negate().AngleOnPlaneTo(perpendicular, primaryDirection);
        }

        /// <summary>
        /// Method that allow get elements that hosted to element and could fall during this element removing
        /// </summary>
        /// <param name="Doc">document instance</param>
        /// <param name="elementForRemove">element for remove</param>
        /// <returns>elemnets that hosted to element and could fall during element removing</returns>
        public static List<Element> GetConnectedHangers(Document Doc, Element elementForRemove)
        {
            var hostedElements = new List<Element>();
            // Only fabrication parts inside the element's bounding box are checked, so hangers
            // whose boxes do not overlap the element are not found. An element with no bounding
            // box yields an empty list.
            var bb = elementForRemove.get_BoundingBox(null);
            if (bb != null)
            {
                var filter = new BoundingBoxIntersectsFilter(new Outline(bb.Min, bb.Max));
                var collector = new FilteredElementCollector(Doc).WherePasses(filter);

                foreach (var el in collector)
                {
                    if (el is FabricationPart)
                    {
                        if ((el as FabricationPart).GetHostedInfo()?.HostId == elementForRemove.Id)
                            hostedElements.Add(el);
                    }
                }
            }
            return hostedElements;
        }

        /// <summary>
        /// Get the next connected element that is not a weld, joint, coupling or flange, together with the first flange passed on the way
        /// </summary>
        /// <param name="parentElement"></param>
        /// <param name="parentConnector"></param>
        /// <param name="flange"></param>
        /// <param name="flangeConnector"></param>
        /// <returns></returns>
        public static (Element, Connector, Element, Connector)? GetNextFreeElementAndConnector(Element parentElement, Connector parentConnector,
            Element flange = null, Connector flangeConnector = null)
        {
            // Takes the first reference owned by a different element. With more than one such
            // reference, the others are ignored.
            ConnectorSet refsOfRef = parentConnector.AllRefs;
            Connector baseRef = null;
            foreach (Connector refConn in refsOfRef)
            {
                if (refConn.Owner.Id != parentElement.Id)
                {
                    baseRef = refConn;
                    break;
                }
            }
            if (baseRef == null)
            {
                return null; // base case: no further references found
            }
            Element baseRefElem = baseRef.Owner;
            if (!baseRefElem.IsWeld() &&
                !baseRefElem.IsJoint() &&
                !baseRefElem.IsCoupling() &&
                !baseRefElem.IsFlange())
            {
                return (baseRefElem, baseRef, flange, flangeConnector); // case: found element that's not weld, joint, coupling, or flange
            }
            // Only the first flange reached is kept, together with its connector on the side the
            // search entered from.
            if (baseRefElem.IsFlange() && flange == null)
            {
                flange = baseRefElem;
            }
            ConnectorManager conns = baseRefElem.GetConnectorManager();
            Connector otherConn = null;
            // On fittings with more than two connectors, the last non-entry connector wins, so the
            // walk follows a single branch.
            foreach (Connector connr in conns.Connectors)
            {
                if (connr.Id != baseRef.Id)
                {
                    otherConn = connr;
                }
                else if (flange != null &&
                         connr.Id == baseRef.Id &&
                         flangeConnector == null)
                {
                    flangeConnector = connr;
                }
            }
            // There is no visited set, so a closed loop made only of welds, joints, couplings or
            // flanges would recurse without end.
            return GetNextFreeElementAndConnector(baseRefElem, otherConn, flange, flangeConnector);
        }

        /// <summary>
        /// Method that get all elements connected to element recursivelly
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static List<ElementId> GetAllConnectedElements(Element element)
        {
            var ids = new List<ElementId>();

            findAllConnectedElements(ids, element);
            return ids;
        }

        public static List<ElementId> GetAllConnectedElements(Connector connector)
        {
            // The connector's owner is placed in the result first, so the search never walks back
            // into it.
            var resultIds = new List<ElementId> { connector.Owner.Id};

            resultIds = getAllConnectedElementsBasedOnConnector(connector.Owner, connector, resultIds);

            return resultIds;
        }

        /// <summary>
        /// Method that allow get Additional free space that should be added when moving element, measured by
        /// connecting temporary copies of both parts
        /// </summary>
        /// <param name="doc"></param> document instance
        /// <param name="conn1"></param> 
        /// <param name="conn2"></param>
        /// <param name="byMovement"></param> 
        /// <returns></returns>
        public static double GetAdditionalFreeSpace(Document doc, Connector conn1, Connector conn2, bool byMovement = false)
        {
            // Any failure, such as a part that cannot be copied or a failed commit, leaves the
            // result at 0, which means no extra gap.
            double freeSpace = 0; // Additional free space

            try
            {
                using (var transaction = new Transaction(doc, "Temporary Connection"))
                {
                    // The temporary copies are created and deleted inside one committed
                    // transaction, so they leave no elements behind. Callers must not already have
                    // a transaction open.
                    _ = transaction.Start();

                    //the original connectors are used, and remain unclosed
                    var dupPart1 = DuplicateFabricationPart(doc, conn1.Owner as FabricationPart);
                    var dupPart2 = DuplicateFabricationPart(doc, conn2.Owner as FabricationPart);

                    if (dupPart1 != null && dupPart2 != null)
                    {
                        // Copies keep the connector ids of their originals, so the same ids locate
                        // the matching connectors on the copies.
                        var dupConn1 = ElementUtils.FindConnectorById(dupPart1, conn1.Id);
                        var dupConn2 = ElementUtils.FindConnectorById(dupPart2, conn2.Id);

                        if (dupConn1 != null && dupConn2 != null)
                        {
                            if (byMovement)
                            {
                                _ = FabricationPart.AlignPartByConnectors(doc, dupConn1, dupConn2, 0);
                            }
                            else if (!byMovement && dupConn1.Owner.IsStraight())
                            {
                                _ = ResizeStraight(doc, dupConn1, dupConn2.Origin);
                            }
                            _ = FabricationPart.ConnectAndCouple(doc, dupConn1, dupConn2);

                            //difference between connectors
                            freeSpace = dupConn1.Origin.DistanceTo(dupConn2.Origin);
                        }
                    }

                    // Cleanup duplicates
                    if (dupPart1 != null) _ = doc.Delete(dupPart1.Id);
                    if (dupPart2 != null) _ = doc.Delete(dupPart2.Id);

                    _ = transaction.Commit();
                }
            }
            catch
            {
                // Fallback in case of errors
            }

            return freeSpace;
        }
        #endregion
        #region Private Methods
        private static void findAllConnectedElements(List<ElementId> ids, Element element)
        {
            // The id list doubles as the visited set and keeps the traversal from cycling.
            if (!ids.Contains(element.Id))
            {
                ids.Add(element.Id);
            }

            var cm = element.GetConnectorManager();
            if (cm == null)
            {
                return;
            }

            foreach (Connector connector in cm.Connectors)
            {
                foreach (Connector refConnector in connector.AllRefs)
                {
                    if (!ids.Contains(refConnector.Owner.Id))
                    {
                        findAllConnectedElements(ids, refConnector.Owner);
                    }
                }
            }
        }
        private static List<ElementId> getAllConnectedElementsBasedOnConnector(Element parentElement, Connector baseConnector, List<ElementId> resultIds)
        {
            ConnectorSet refsOfRef = baseConnector.AllRefs;
            Connector baseRef = null;
            foreach (Connector refConn in refsOfRef)
            {
                // Only the first unvisited foreign reference is followed from each connector.
                if (refConn.Owner.Id != parentElement.Id && !resultIds.Contains(refConn.Owner.Id))
                {
                    baseRef = refConn;
                    break;
                }
            }
            if (baseRef == null)
            {
                return resultIds; // base case: no further references found
            }
            Element baseRefElem = baseRef.Owner;
            if (resultIds.Contains(baseRef.Owner.Id))
            {
                return resultIds;
            }
            else
            {
                resultIds.Add(baseRef.Owner.Id);
            }

            // The parent element stays fixed on every recursive call, so only references back into
            // the starting element are excluded.
            foreach (Connector connector in baseRef.Owner.GetConnectorsSortedById(true))
            {
                if (connector.IsConnected)
                    resultIds = getAllConnectedElementsBasedOnConnector(parentElement, connector, resultIds);
            }
            return resultIds;
        }
        private static double getRotationAngleByTwoVectors(XYZ start, XYZ end, Line rotationAxis)
        {
            // Only the plan parts of the two directions count, since the turn is about the axis.
            XYZ axis = rotationAxis.Direction;
            start = start - axis.Multiply(start.DotProduct(axis));
            end = end - axis.Multiply(end.DotProduct(axis));
            // A vector along the axis has no plan direction, so it gives no turn.
            if (start.IsZeroLength() || end.IsZeroLength())
            {
                return 0.0;
            }
            // When rounding pushes the cosine just past ±1, Acos yields NaN, which is returned as
            // 0 below.
            double angle = Math.Acos(start.DotProduct(end) / (start.GetLength() * end.GetLength()));
            // The sign follows the rotation axis: the angle is negated when the turn from start to
            // end runs counterclockwise about the axis.
            if (start.CrossProduct(end).DotProduct(rotationAxis.Direction) > 0)
            {
                angle = -angle;
            }
            // Validate result
            if (Double.IsNaN(angle))
            {
                return 0.0;
            }
            else
            {
                return angle;
            }
        }
        private static XYZ adjustSeccondConnectorPointByFreeSpace(Document Doc, Connector firstConnector, Connector secondConnector)
        {
            //When adding space, the element that will be moved should be taken into account
            var additionalSpace = GetAdditionalFreeSpace(Doc, firstConnector, secondConnector, true);

            XYZ secondPoint = secondConnector.Origin;
            XYZ projDirection = secondConnector.CoordinateSystem.BasisZ;
            XYZ secondPointWithAdditionalSpace = secondPoint + projDirection * additionalSpace;
            return secondPointWithAdditionalSpace;
        }

        private static Element DuplicateFabricationPart(Document doc, FabricationPart part)
        {
            if (part == null) return null;

            // Copies with a zero offset and returns only the first new element.
            foreach (var newId in ElementTransformUtils.CopyElements(doc, new List<ElementId> { part.Id }, new XYZ(0, 0, 0)))
            {
                return doc.GetElement(newId);
            }
            return null;
        }
        /// <summary>
        /// Check if built-in category of element is one of the duct categories
        /// </summary>
        /// <param name="b"></param> input built-in category of checked element
        /// <returns></returns>
        private static bool ValidateDuctBuiltInCategory(BuiltInCategory b)
        {
            if (b == BuiltInCategory.OST_FabricationDuctwork ||
                b == BuiltInCategory.OST_DuctCurves ||
                b == BuiltInCategory.OST_DuctFitting ||
                b == BuiltInCategory.OST_DuctAccessory)
                return true;
            else return false;
        }
        #endregion
    }
}
