/*
 * When a link between an MEP element (one accepted by MepFilter for any shape) and a non-MEP joint
 * element is lost, this code finds the element on the far side of the joint, moves an end of the
 * intersected fabrication part onto it, and removes the leftover MEP run. Derived managers call
 * processDisconnection with the two formerly linked connectors. From there control passes to
 * processNewConnection and then to calculateNewConnection, which falls back to flipping the joint
 * and taking the nearest MEP when the bounding-box search finds nothing. Reconnections are not
 * made directly: each pair is queued on the shared handler and the external event is raised so the
 * handler makes the connection later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DirectShapeControl.Extensions;
using static DirectShapeControl.Static.Constants.Geometry;
using DirectShapeControl.Utils.Filters;
using DirectShapeControl.Utils.Updaters.Managers.Events;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Utilities;
using BradeLia.Traversal.Revit;
using Galrinix;
using Galrinix.Revit.Filters;
using BradeLia.Revit.VectorMath;

namespace DirectShapeControl.Utils.Updaters.Managers
{
    /// <summary>
    /// handles connecting new mep when connection was lost by deleting inbetween elem
    /// </summary>
    internal abstract class MepDisconnectManager : HangerManager
    {
        /// <summary>
        /// Tolerance passed to every IsAlmostEqualTo check in this class that compares connector
        /// BasisZ directions or normalized offsets.
        /// </summary>
        private const double CONNECTOR_DIRECTION_TOLERANCE = 0.0026041666666666665;

        /// <summary>
        /// Raised once by createNewConnection after each pair is queued on the handler.
        /// </summary>
        private readonly ExternalEvent newConnectionCreationEvent;
        protected readonly NewConnectionCreationEventHandler newConnectionCreationEventHandler;

        public MepDisconnectManager()
        {
            newConnectionCreationEventHandler = new NewConnectionCreationEventHandler();
            // The event wraps the same handler instance that createNewConnection queues on, so
            // queued pairs and the event stay paired.
            newConnectionCreationEvent = ExternalEvent.Create(newConnectionCreationEventHandler);
        }

        /// <summary>
        /// find and calculate new connection after disconnect
        /// </summary>
        protected void processDisconnection(Connector connector, Connector connectedConnector)
        {
            Connector newMepConnector = null;
            Connector oldMepConnector = null;
            var filter = MepFilter.GetInstance(MepSystemShape.ANY);

            List<Connector> connectors = new() { connector, connectedConnector };

            // Whichever connector's owner passes the MEP filter becomes old and the other becomes
            // new; for a pipe and a joint, old is the pipe and new is the joint.
            foreach (var currConnector in connectors)
            {
                if (filter.AllowElement(currConnector.Owner))
                {
                    oldMepConnector = currConnector;
                }
                else
                {
                    newMepConnector = currConnector;
                }
            }

            // If both owners pass the filter, or neither does, one side stays null and nothing is
            // done.
            if (newMepConnector == null || oldMepConnector == null) return;

            processNewConnection(newMepConnector, oldMepConnector);
        }

        /// <summary>
        /// calculate new connection frn joint connector and oldMepConnector
        /// </summary>
        private void processNewConnection(Connector jointConnector, Connector oldMepConnector)
        {
            var connectorManager = jointConnector.Owner.GetConnectorManager();
            if (connectorManager == null) return;

            Connector mepJointConnector = null;
            // Despite its name this is the reversed direction of the joint connector: the opposite
            // end of a straight joint faces the other way, so a joint connector with BasisZ
            // (0,0,1) is matched with an End connector pointing (0,0,-1).
            XYZ flippedConnectorOrigin = jointConnector.CoordinateSystem.BasisZ.Negate();

            foreach (Connector currConnector in connectorManager.Connectors)
            {
                XYZ currConnectorBasisZ = currConnector.CoordinateSystem.BasisZ;

                if (currConnector.Id != jointConnector.Id
                    && currConnector.ConnectorType == ConnectorType.End
                    && currConnectorBasisZ.IsAlmostEqualTo(flippedConnectorOrigin, CONNECTOR_DIRECTION_TOLERANCE))
                {
                    mepJointConnector = currConnector;
                    break;
                }
            }

            var filter = MepFilter.GetInstance(MepSystemShape.ANY);

            Connector newMepConnector = null;

            // With no opposite end, the joint's own connector is used, but only when the joint's
            // owner is not itself an MEP element.
            if (mepJointConnector == null)
            {
                if (filter.AllowElement(jointConnector.Owner)) return;

                newMepConnector = jointConnector;
            }

            if (newMepConnector == null)
            {
                // Takes the connector linked to the opposite end; if several are linked, the last
                // one in AllRefs wins.
                foreach (Connector currRef in mepJointConnector.AllRefs)
                {
                    if (currRef.IsConnectedTo(mepJointConnector))
                    {
                        newMepConnector = currRef;
                    }
                }
            }

            // Proceeds only when the far-side owner is rejected by the MEP filter.
            if (newMepConnector == null || filter.AllowElement(newMepConnector.Owner)) return;

            // The old link is broken and the far-side connector cleared before geometry is moved,
            // so stale links are not carried along.
            jointConnector.DisconnectFrom(oldMepConnector);

            disconnectAllRefs(newMepConnector);

            calculateNewConnection(newMepConnector, oldMepConnector);
        }

        /// <summary>
        /// remove disconnected element from the document
        /// </summary>
        private static void removeDisconnectedPart(Element intersectedMep, Connector mepConnector)
        {
            // The connector may have become invalid through the moves and deletions before it; in
            // that case nothing is deleted.
            if (!mepConnector.IsValidObject)
            {
                return;
            }

            var filter = MepFilter.GetInstance(MepSystemShape.ANY);

            // Collects every MEP element along the run reached from the old connector's owner,
            // except the intersected element that was just reused, and deletes them all in one
            // call.
            var elementsToDelete = mepConnector.Owner
                    .TraverseConnectedAlongRun(false, true)
                    .Where(mep => mep.Id.GetValue_Integer() != intersectedMep.Id.GetValue_Integer()
                                                            && filter.AllowElement(mep))
                    .Select(m => m.Id)
                    .ToList();

            mepConnector.Owner.Document.Delete(elementsToDelete);
        }

        /// <summary>
        /// calculate new connection from newMepConnector and connect it
        /// </summary>
        private void calculateNewConnection(Connector newMepConnector, Connector oldMepConnector)
        {
            // Bounding-box search first; if no fabrication part contains the connector, the joint
            // is flipped and the nearest MEP on the old run is used.
            Element intersectedMep = getIntersectedMep(newMepConnector, oldMepConnector);

            if (intersectedMep == null)
            {
                intersectedMep = inverseAndFindNearestConnection(newMepConnector, oldMepConnector);
            }

            var connectorManager = intersectedMep.GetConnectorManager();
            if (connectorManager == null) return;

            Connector connectorToDisconnect = null;
            var connectors = new List<Connector>();
            bool onOneDirectionJoint = true;

            // For each valid End connector: onOneDirectionJoint is cleared if any connector lies
            // straight ahead along the new connector's BasisZ, and connectorToDisconnect becomes
            // the end that faces back toward it, with the last match winning.
            foreach (Connector connector in connectorManager.Connectors)
            {
                if (!connector.IsValidObject
                    || connector.ConnectorType != ConnectorType.End
                    || !newMepConnector.IsValidObject)
                {
                    continue;
                }

                connectors.Add(connector);

                var newMepConnectorBasisZ = newMepConnector.CoordinateSystem.BasisZ;
                var connectorBasisZ = connector.CoordinateSystem.BasisZ.Negate();

                var directionVector = (connector.Origin - newMepConnector.Origin).Normalize();

                if (newMepConnectorBasisZ.IsAlmostEqualTo(directionVector, CONNECTOR_DIRECTION_TOLERANCE))
                {
                    onOneDirectionJoint = false;
                }

                if (newMepConnectorBasisZ.IsAlmostEqualTo(connectorBasisZ, CONNECTOR_DIRECTION_TOLERANCE))
                {
                    connectorToDisconnect = connector;
                }
            }

            // No end faces the new connector, so no geometry is changed.
            if (connectorToDisconnect == null) return;

            var previousOrigin = connectorToDisconnect.Origin;
            // A fresh XYZ is built from the new connector's coordinates before it is assigned to
            // the end.
            connectorToDisconnect.Origin = new XYZ(newMepConnector.Origin.X, newMepConnector.Origin.Y, newMepConnector.Origin.Z);

            // When no end lay ahead, the other ends move by the same offset so the part is shifted
            // rather than stretched: moving an end from (0,0,10) to (0,0,12) also shifts the
            // others by (0,0,2).
            if (onOneDirectionJoint)
            {
                var newShift = connectorToDisconnect.Origin - previousOrigin;

                foreach (var connector in connectors)
                {
                    if (connector.Id != connectorToDisconnect.Id)
                    {
                        connector.Origin = connector.Origin + newShift;
                    }
                }

            }

            // Before the moved end is cleared, each element still linked to it is checked for
            // non-MEP joints, which are reconnected to this end.
            disconnectAllRefs(connectorToDisconnect, checkAngledJointDisconnection);

            createNewConnection(connectorToDisconnect, newMepConnector);

            // Runs after the connection is queued; it uses the old connector's owner to reach the
            // leftover run.
            removeDisconnectedPart(intersectedMep, oldMepConnector);
        }

        /// <summary>
        /// in get intersected mep, if no result on inverse
        /// </summary>
        private Element inverseAndFindNearestConnection(Connector mepJointConnector, Connector oldMepConnector)
        {
            // Only elements with two or three End connectors are flipped: a half-turn about the
            // other end's BasisZ axis through that end's origin. Other counts are left as they
            // are.
            var jointMepVertical = mepJointConnector.Owner;

            var elementConnectors = jointMepVertical.GetConnectorsByType(ConnectorType.End);

            if (elementConnectors.Count() == 2 || elementConnectors.Count() == 3)
            {
                var otherEndConnector = elementConnectors.FirstOrDefault(c => c.Id != mepJointConnector.Id);

                var line = Line.CreateBound(otherEndConnector.Origin, otherEndConnector.CoordinateSystem.BasisZ + otherEndConnector.Origin);

                ElementTransformUtils.RotateElement(jointMepVertical.Document, jointMepVertical.Id, line, Math.PI);
            }

            Element nearestMep = getNearestMep(mepJointConnector, oldMepConnector);

            // The old connector is cleared only once a replacement MEP has been found.
            if (nearestMep != null)
            {
                disconnectAllRefs(oldMepConnector);
            }

            return nearestMep;
        }

        /// <summary>
        /// Does nothing when the connector has no links; otherwise it breaks every link that is
        /// still active.
        /// </summary>
        private static void disconnectAllRefs(Connector connector)
        {
            if (!connector.IsConnected) return;

            foreach (Connector currRef in connector.AllRefs)
            {
                if (connector.IsConnectedTo(currRef))
                {
                    connector.DisconnectFrom(currRef);
                }
            }
        }

        /// <summary>
        /// The action is called for each linked owner while the links still exist, and only then
        /// are they broken.
        /// </summary>
        private static void disconnectAllRefs(Connector connector, Action<Connector, Element> action)
        {
            if (connector.IsConnected)
            {
                foreach (Connector currRef in connector.AllRefs)
                {
                    if (connector.IsConnectedTo(currRef))
                    {
                        action(connector, currRef.Owner);
                    }
                }
            }

            disconnectAllRefs(connector);
        }

        /// <summary>
        /// Any connector reachable from the checked element whose owner fails the MEP filter is
        /// treated as a joint and is reconnected to the intersected connector.
        /// </summary>
        private void checkAngledJointDisconnection(Connector intersectedMepConnector, Element elementToCheck)
        {
            var connectorManager = elementToCheck.GetConnectorManager();
            if (connectorManager == null) return;

            foreach (Connector connector in connectorManager.Connectors)
            {
                foreach (Connector potentialJoint in connector.AllRefs)
                {
                    if (!MepFilter.GetInstance(MepSystemShape.ANY).AllowElement(potentialJoint.Owner))
                    {
                        reconnectJointTo(potentialJoint, intersectedMepConnector);
                    }
                }
            }
        }

        private void reconnectJointTo(Connector jointConnector, Connector elementToReconnectConnector)
        {
            var jointMepVertical = jointConnector.Owner;

            // This runs for each connector of the element except the given one: the joint is
            // flipped half a turn, that connector is moved to the joint's origin, the given
            // connector is cleared, and a connection is queued.
            foreach (Connector connector in elementToReconnectConnector.Owner.GetConnectorManager().Connectors)
            {
                if (connector.Id != elementToReconnectConnector.Id)
                {
                    var oldOppositeConnector = jointMepVertical
                        .GetConnectorsByType(ConnectorType.End)
                        .FirstOrDefault(c => c.Id != jointConnector.Id);

                    var line = Line.CreateBound(oldOppositeConnector.Origin, oldOppositeConnector.CoordinateSystem.BasisZ + oldOppositeConnector.Origin);

                    ElementTransformUtils.RotateElement(jointMepVertical.Document, jointMepVertical.Id, line, Math.PI);

                    connector.Origin = new XYZ(jointConnector.Origin.X, jointConnector.Origin.Y, jointConnector.Origin.Z);

                    disconnectAllRefs(elementToReconnectConnector);

                    createNewConnection(connector, jointConnector);
                }
            }
        }

        private static Element getNearestMep(Connector newMepConnector, Connector oldMepConnector)
        {
            var filter = MepFilter.GetInstance(MepSystemShape.ANY);

            var result = oldMepConnector.Owner
                    .TraverseConnectedAlongRun(false, true)
                    .Where(mep => filter.AllowElement(mep));

            // If the run holds exactly one MEP element, that element is returned. Otherwise the
            // owner is excluded, and the element whose location curve is nearest the new
            // connector's origin is chosen, using an identity translation.
            if (result.Count() != 1)
            {
                return HangerAlignUtils
                    .GetNearestByLocationCurve(
                    result
                    .Where(e => e.Id.GetValue_Integer() != oldMepConnector.Owner.Id.GetValue_Integer()),
                    newMepConnector.Origin,
                    Transform.CreateTranslation(XYZ.Zero),
                    false);
            }

            return result.FirstOrDefault();
        }

        private void createNewConnection(Connector fromMep, Connector toJointConnector)
        {
            // If the first connector points within 45° of straight up or straight down, it is
            // queued first; otherwise the order is swapped. BasisZ (0,0,1) gives 0° and goes
            // first, while (1,0,0) gives 90° and goes second.
            if (fromMep.CoordinateSystem.BasisZ.AngleTo(XYZ.BasisZ) <= Angles.FORTY_FIVE_DEGREES
                || fromMep.CoordinateSystem.BasisZ.AngleTo(XYZ.BasisZ.Negate()) <= Angles.FORTY_FIVE_DEGREES)
            {
                newConnectionCreationEventHandler.AddToQueue(fromMep, toJointConnector);
            }
            else
            {
                newConnectionCreationEventHandler.AddToQueue(toJointConnector, fromMep);
            }

            newConnectionCreationEvent.Raise();
        }

        private static Element getIntersectedMep(Connector newMepConnector, Connector oldMepConnector)
        {
            var doc = newMepConnector.Owner.Document;
            var collector = new FilteredElementCollector(doc);

            var box = newMepConnector.Owner.GetBoundingBoxXYZ();
            var intersectFilter = new BoundingBoxIntersectsFilter(new Outline(box.Min, box.Max));

            // Keeps fabrication parts whose boxes overlap the new owner's box, excluding the old
            // owner. Each one must also hold the connector's origin on its location line within
            // 1e-09. The first match is returned.
            var intersectedGalrinix = collector
                .WhereElementIsNotElementType()
                .WherePasses(intersectFilter)
                .OfType<FabricationPart>()
                .Where(mep => mep.Id.GetValue_Integer() != oldMepConnector.Owner.Id.GetValue_Integer() && isConnectorInsideOfMep(newMepConnector, mep))
                .ToList();

            return intersectedGalrinix.FirstOrDefault();
        }

        private static bool isConnectorInsideOfMep(Connector connector, Element mep)
        {
            var mepCurveLine = mep.GetLocationCurveLine();

            if (mepCurveLine != null)
            {
                return connector.Origin.IsBetweenEndPoints(mepCurveLine, 1e-09);
            }

            // Elements without a location line never count as containing the connector.
            return false;
        }
    }
}
