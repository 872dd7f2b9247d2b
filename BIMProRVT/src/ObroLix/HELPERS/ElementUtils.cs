/*
 * Repairs and queries MEP connector links between Revit elements, and reads per-element data such
 * as diameter, service, elevation, length and weight. ReconnectConnectors runs three stages that
 * share one ProgressForm. First it gathers the open end connectors into a lookup keyed by owner
 * and connector id, pairs connectors that sit at the same point, connects them and regenerates.
 * Next it rebuilds the lookup, pairs each remaining connector with its nearest compatible
 * neighbour and connects those. Last it seats unconnected olets and taps onto nearby straights.
 * Pairings are string-to-string dictionaries, and IsDictionaryContains treats a connector as taken
 * whether it appears as a key or as a value.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using ObroLix.Hangers;
using ObroLix.BRADELIA.WPF;
using ObroLix.ProjectManagement;
using BradeLia.Common.Enumerations;
using BradeLia.Logging;
using BradeLia.Maths;
using BradeLia.Maths.Units;
using BradeLia.Maths.Vectors;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Revit.Data;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.VectorMath;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObroLix.HELPERS {
    internal static class ElementUtils {

        /// <summary>
        /// An element with no connector manager is left as it is. Otherwise every connected
        /// connector is detached from all the connectors it references.
        /// </summary>
        internal static void BreakConnections(Element element) {
            ConnectorManager connectorManager = element.GetConnectorManager();
            if (connectorManager != null)
            {
                ElementUtils.BreakConnections(connectorManager);
            }
        }

        internal static void BreakConnections(ConnectorManager connectorManager) {
            // Connectors that are not connected are skipped. Each connected one is disconnected
            // from every entry in its AllRefs, so the element ends with no links.
            foreach (Connector connector in connectorManager.Connectors) {
                if (connector.IsConnected) {

                    foreach (Connector connected in connector.AllRefs) {
                        connector.DisconnectFrom(connected);
                    }
                }
            }
        }

        /// <summary>
        /// Connects open connectors among the given elements and modifies the document (ConnectTo,
        /// ConnectAndCouple, PlaceAsTap, Regenerate), so it must run inside an open Revit
        /// transaction. A null or empty list returns before any progress form is created.
        /// </summary>
        internal static void ReconnectConnectors(Document doc, List<Element> elements) {
            if (elements.IsNullOrEmpty())
                return;

            // Only unconnected End-type connectors are included, keyed as "ownerId-connectorId",
            // so a pair can be stored as two strings and resolved back through this lookup.
            Dictionary<string, Connector> connectorLookup = getConnectorLookup(elements);

            int connectorCount = connectorLookup.Count;
            ProgressForm progressForm = new ProgressForm("Fixing Connections", "Finding Connectable Connectors" + Environment.NewLine, connectorCount, false, true, true);

            // Stage 1 - Connectors at exact same location
            Dictionary<string, string> connectorIdPairs = getConnectablePairsByProximity_Quick(connectorLookup, progressForm);

            progressForm.SetMessage("Connecting Disconnected Connectors" + Environment.NewLine);
            // The total is the number of pairs because connectConnectorPairs increments once per
            // pair it actually attempts.
            progressForm.SetNewTotal(connectorIdPairs.Count);

            // Passing checkProximity true with a null tolerance makes each pair be checked again
            // against the default IsAlmostEqualTo tolerance before connecting.
            connectConnectorPairs(doc, connectorLookup, progressForm, connectorIdPairs, true, null);
            // Regenerating before the lookup is rebuilt lets the connectors joined in stage 1
            // report IsConnected, so getConnectorLookup leaves them out of stage 2.
            doc.Regenerate();

            // Stage 2 - Connectors within proximity
            connectorLookup = getConnectorLookup(elements);

            progressForm.SetMessage("Finding Connectable Connectors" + Environment.NewLine);
            progressForm.SetNewTotal(connectorLookup.Count);

            // This stage pairs connectors with ConnectorsAreConnectable instead of exact
            // coincidence, so it can join open ends up to five inches apart that have matching
            // shape and size.
            connectorIdPairs = getConnectablePairsByProximity_Slow(connectorLookup, progressForm);

            progressForm.SetMessage("Connecting Disconnected Connectors" + Environment.NewLine);
            progressForm.SetNewTotal(connectorIdPairs.Count * 2);

            // No proximity check is needed here because ConnectorsAreConnectable has already
            // bounded the distance between the paired origins.
            connectConnectorPairs(doc, connectorLookup, progressForm, connectorIdPairs, false, null);

            // Stage 3 - Connect Main Olets and Main Straights
            progressForm.SetMessage("Finding Connectable Connectors" + Environment.NewLine);
            progressForm.SetNewTotal(connectorLookup.Count);

            // The pairs come from the full element list and not from the connector lookup, because
            // this stage looks at olet or tap form types and their primary connectors.
            List<(Element, Element)> mainOletConnectablePairs = getMainOletConnectablePairs(elements);

            foreach ((Element, Element) mainOletConnectablePair in mainOletConnectablePairs) {
                // Each pair is handled on its own, so a failure is logged and the remaining olets
                // are still attempted.
                try {
                    connectOletToMain(mainOletConnectablePair.Item1, mainOletConnectablePair.Item2);
                }
                catch (Exception ex) {
                    Log.Instance.Error(ex);
                    continue;
                }
            }

            progressForm.Close();
        }

        /// <summary>
        /// Groups the elements by form type and collects the ids of every straight. For each olet,
        /// tap or angled tap whose primary connector is unconnected, it searches for straights
        /// around the fitting's bounding box and picks one. The result is a list of (main straight,
        /// olet) tuples, and an empty input gives an empty list.
        /// </summary>
        private static List<(Element mainStraight, Element olet)> getMainOletConnectablePairs(List<Element> elements) {
            List<(Element, Element)> mainOletConnectablePairs = new List<(Element, Element)>();
            Document doc = elements.FirstOrDefault()?.Document;
            // Passing false for the override flag means any form-type override is honoured when
            // grouping.
            Dictionary<FormType, List<Element>> formLookup = elements.GroupBy(p => ElementIdentification.GetFormType(p, ElementIdentification.GetRevitElementType(p), false)).ToDictionary(p => p.Key, p => p.ToList());
            // These straight ids are the filter that limits the bounding-box search below to
            // straight elements.
            List<ElementId> proximityElementFilter = formLookup.Where(p => Elements.FormTypes.IsStraight(p.Key)).SelectMany(p => p.Value).ToList().Select(p => p.Id).ToList();
            foreach (Element olet in formLookup.Where(p => Elements.FormTypes.IsOLet(p.Key) || Elements.FormTypes.IsTap(p.Key) || Elements.FormTypes.IsAngledTap(p.Key)).SelectMany(p => p.Value).ToList()) {
                Connector oletMainConnector = olet.GetPrimaryConnector();
                if (oletMainConnector != null) {
                    if (!(oletMainConnector?.IsConnected ?? false)) {
                        BoundingBoxXYZ oletBBXYZ = olet.get_BoundingBox(null);
                        // The search area is the olet's model bounding box, so only straights
                        // reaching into that box become candidates.
                        List<Element> mainStraightCandidates = ElementSelections.GetElements(doc, oletBBXYZ, proximityElementFilter);

                        // With several straights in range the one whose line projects nearest
                        // to the primary connector is chosen, as OrderBy puts the smallest
                        // distance first; a straight with no location line sorts last.
                        Element mainStraight = mainStraightCandidates.Count == 0 ? null : mainStraightCandidates.Count == 1 ? mainStraightCandidates.First() : mainStraightCandidates.OrderBy(p => p.GetLocationCurveLine()?.Project(oletMainConnector.Origin)?.Distance ?? double.MaxValue).First();
                        // An olet with no straight candidate in range gets no pair and stays
                        // unconnected.
                        if (mainStraight != null)
                            mainOletConnectablePairs.Add((mainStraight, olet));
                    }
                }
            }

            return mainOletConnectablePairs;
        }

        /// <summary>
        /// Seats an olet onto a main straight. It measures where the olet sits along the main run,
        /// temporarily detaches all four end connectors, and places and rotates the tap. Afterwards
        /// it restores every detached link.
        /// </summary>
        private static void connectOletToMain(Element mainStraight, Element olet) {
            Document doc = mainStraight.Document;
            List<Connector> mainStraightConnectorsSortedById = mainStraight.GetConnectorsSortedById();
            Connector mainWayStart = mainStraightConnectorsSortedById.GetPrimaryConnector();
            Connector mainWayEnd = mainStraightConnectorsSortedById.GetSecondaryConnector();
            XYZ mainStraightStart = mainWayStart.Origin;
            XYZ mainStraightEnd = mainWayEnd.Origin;
            // The main run is modelled as the segment from the straight's primary connector origin
            // to its secondary connector origin.
            Line mainWayLine = Line.CreateBound(mainStraightStart, mainStraightEnd);

            List<Connector> oletConnectorsSortedById = olet.GetConnectorsSortedById();
            Connector oletBranchStart = oletConnectorsSortedById.GetPrimaryConnector();
            Connector oletBranchEnd = oletConnectorsSortedById.GetSecondaryConnector();
            XYZ oletBranchStart_XYZ = oletBranchStart.Origin;
            XYZ oletBranchEnd_XYZ = oletBranchEnd.Origin;

            // The offset is the distance from the main start to the branch end's projection onto
            // the run. For example, with a main from (0,0,0) to (10,0,0) and a branch end at
            // (4,1,0), the projection is (4,0,0) and the offset is 4.
            double offset = mainWayLine.Project(oletBranchEnd_XYZ).XYZPoint.DistanceTo(mainStraightStart);

            #region Disconnect Geometry
            // Every link that is broken below is recorded here, so the finally block can restore
            // it once the tap has been placed.
            List<(Connector, Connector)> disconnectedPairs = new List<(Connector, Connector)>();
            if (mainWayStart.IsConnected) {
                foreach (Connector connector in mainWayStart.AllRefs) {
                    disconnectedPairs.Add((mainWayStart, connector));
                    mainWayStart.DisconnectFrom(connector);
                }
            }
            if (mainWayEnd.IsConnected) {
                foreach (Connector connector in mainWayEnd.AllRefs) {
                    disconnectedPairs.Add((mainWayEnd, connector));
                    mainWayEnd.DisconnectFrom(connector);
                }
            }
            if (oletBranchStart.IsConnected) {
                foreach (Connector connector in oletBranchStart.AllRefs) {
                    disconnectedPairs.Add((oletBranchStart, connector));
                    oletBranchStart.DisconnectFrom(connector);
                }
            }
            if (oletBranchEnd.IsConnected) {
                foreach (Connector connector in oletBranchEnd.AllRefs) {
                    disconnectedPairs.Add((oletBranchEnd, connector));
                    oletBranchEnd.DisconnectFrom(connector);
                }
            }
            #endregion

            try {
                // Placement happens only when both elements are fabrication parts. In any other
                // case nothing is moved, but the recorded links are still restored.
                if (olet is FabricationPart oletFabPart && mainStraight is FabricationPart) {
                    // The branch direction is captured before PlaceAsTap so it can be compared
                    // with the direction after placement.
                    System.Numerics.Vector3 oletBranchDir = oletBranchEnd.CoordinateSystem.BasisZ.AsVector3(9);
                    FabricationPart.PlaceAsTap(doc, oletBranchStart, mainWayStart, offset, 0, 0);
                    System.Numerics.Vector3 rotEndDir = oletBranchEnd.CoordinateSystem.BasisZ.AsVector3(9);
                    // The signed angle between the branch direction before and after placement is
                    // passed to RotateConnectedTap in radians.
                    Angle rotationAngle = ScalarFunctions.AngleTo_Signed(oletBranchDir, rotEndDir);
                    FabricationPart.RotateConnectedTap(doc, oletFabPart, rotationAngle[AngleUnits.Radians], 0);
                }
            }
            finally {
                // Reconnect Disconnected OtherSide Connections
                foreach ((Connector, Connector) connectorPair in disconnectedPairs) {
                    // Restoring the links in finally means they are rebuilt even when PlaceAsTap
                    // or RotateConnectedTap throws.
                    connectorPair.Item1.ConnectTo(connectorPair.Item2);
                }
            }
        }

        /// <summary>
        /// Builds the "ownerId-connectorId" to connector lookup from the unconnected End connectors
        /// of each element, skipping elements without a connector manager. Listing the same element
        /// twice makes Add throw on the duplicate key.
        /// </summary>
        private static Dictionary<string, Connector> getConnectorLookup(List<Element> elements) {
            Dictionary<string, Connector> connectorLookup = new Dictionary<string, Connector>();
            foreach (Element element in elements) {
                ConnectorManager connectorManager = element.GetConnectorManager();
                if (connectorManager != null) {
                    List<Connector> unConnectedConnectors_connectorMgr = connectorManager.GetConnectorsSortedById(true).Where(p => p.ConnectorType == ConnectorType.End)
                         .ToList();
                    foreach (Connector unConnectedConnector in unConnectedConnectors_connectorMgr) {
                        if (!unConnectedConnector.IsConnected) {
                            connectorLookup.Add(unConnectedConnector.Owner.Id + "-" + unConnectedConnector.Id.ToString(), unConnectedConnector);
                        }
                    }
                }
            }
            return connectorLookup;
        }

        /// <summary>
        /// Compares each unpaired connector with all others (quadratic in the connector count) and
        /// records the first connector on a different element at the same origin. For example, with
        /// A and B coincident on different elements and C elsewhere, A→B is stored. When B is
        /// reached it is found as a value and skipped, and C gets no pair.
        /// </summary>
        private static Dictionary<string, string> getConnectablePairsByProximity_Quick(Dictionary<string, Connector> connectorLookup, ProgressForm progressForm) {
            Dictionary<string, string> connectorIdPairs = new Dictionary<string, string>();
            foreach (KeyValuePair<string, Connector> connectorData in connectorLookup) {
                // Check if connector is already ppresent in one of the connectablePairs dictionary
                if (!IsDictionaryContains(connectorIdPairs, connectorData.Key)) {
                    foreach (KeyValuePair<string, Connector> remCon in connectorLookup) {
                        // Shape and size are not compared at this stage. Only coincident origins
                        // on different owners qualify, and the domain is checked later in
                        // connectConnectorPairs.
                        if (connectorData.Key != remCon.Key
                            && connectorData.Value.Owner.Id != remCon.Value.Owner.Id // Not part of same owner's loop
                            && !IsDictionaryContains(connectorIdPairs, remCon.Key) && connectorData.Value.Origin.IsAlmostEqualTo(remCon.Value.Origin)) {
                            // The inner loop stops at the first match, so a third connector at the
                            // same point does not add a second entry with the same key.
                            connectorIdPairs.Add(connectorData.Key, remCon.Key);
                            break;
                        }
                    }
                    // Progress advances only for connectors that were still unpaired when reached,
                    // which can be fewer than the total set from the lookup count.
                    progressForm.Increment();
                }
            }
            return connectorIdPairs;
        }

        /// <summary>
        /// For each connector not yet paired, it gathers every unpaired connector that passes
        /// ConnectorsAreConnectable and keeps the nearest one. Because OrderBy is stable, equal
        /// distances keep lookup order. Earlier pairings remove both connectors from later
        /// searches, so the result depends on the order of the lookup.
        /// </summary>
        private static Dictionary<string, string> getConnectablePairsByProximity_Slow(Dictionary<string, Connector> connectorLookup, ProgressForm _progressForm) {
            Dictionary<string, string> connectorIdPairs = new Dictionary<string, string>();
            foreach (KeyValuePair<string, Connector> connectorData in connectorLookup) {
                // Check if connector is already present in one of the connectablePairs dictionary
                if (!IsDictionaryContains(connectorIdPairs, connectorData.Key)) {
                    List<Connector> connectableConnectors = new List<Connector>();
                    foreach (KeyValuePair<string, Connector> remCon in connectorLookup) {
                        if (connectorData.Key != remCon.Key && !IsDictionaryContains(connectorIdPairs, remCon.Key) && ConnectorsAreConnectable(connectorData.Value, remCon.Value)) {
                            connectableConnectors.Add(remCon.Value);
                        }
                    }
                    // FirstOrDefault yields null when no candidate qualified, and the connector is
                    // then left unpaired.
                    Connector closestConnector = connectableConnectors.OrderBy(c => c.Origin.DistanceTo(connectorData.Value.Origin)).FirstOrDefault();
                    if (closestConnector != null) {
                        // The key is rebuilt in the same format as getConnectorLookup, so
                        // connectConnectorPairs can resolve it from the lookup.
                        string closestConnectorKey = closestConnector.Owner.Id + "-" + closestConnector.Id.ToString();
                        connectorIdPairs.Add(connectorData.Key, closestConnectorKey);
                    }
                    _progressForm.Increment();
                }
            }
            return connectorIdPairs;
        }

        /// <summary>
        /// Resolves each key pair through the lookup and connects the two connectors when both are
        /// still open and share a domain, optionally checking that they coincide first. Fabrication
        /// pairs are joined with ConnectAndCouple and all others with ConnectTo.
        /// </summary>
        private static void connectConnectorPairs(
            Document doc,
            Dictionary<string, Connector> _connectorLookup,
            ProgressForm _progressForm,
            Dictionary<string, string> _connectorIdPairs,
            bool checkProximity,
            double? proximityTolerance
            ) {
            foreach (KeyValuePair<string, string> pair in _connectorIdPairs) {
                // Both keys were taken from this same lookup, so indexing cannot miss unless the
                // lookup was rebuilt between pairing and connecting.
                Connector connector1 = _connectorLookup[pair.Key];
                Connector connector2 = _connectorLookup[pair.Value];
                // A pair whose connector was joined earlier in this loop, or whose domains differ,
                // is skipped without advancing progress.
                if (!connector1.IsConnected && !connector2.IsConnected && connector1.Domain == connector2.Domain) {
                    if (checkProximity) {
                        if (proximityTolerance.HasValue) {
                            // An explicit tolerance replaces the default one of IsAlmostEqualTo.
                            // Neither caller in this class supplies one.
                            if (!connector1.Origin.IsAlmostEqualTo(connector2.Origin, proximityTolerance.Value))
                                continue;
                        }
                        else {
                            if (!connector1.Origin.IsAlmostEqualTo(connector2.Origin))
                                continue;
                        }
                    }
                    // A failed connection is logged and the loop goes on, and the progress step
                    // after the catch still runs for that pair.
                    try {
                        if (connector1.Owner is FabricationPart && connector2.Owner is FabricationPart) {
                            FabricationPart.ConnectAndCouple(doc, connector1, connector2);
                        }
                        else {
                            connector1.ConnectTo(connector2);
                        }
                    }
                    catch (Exception ex) {
                        Log.Instance.Error(ex);
                    }
                    _progressForm.Increment();
                }
            }
        }

        /// <summary>
        /// Accepts a pair only when it meets all of these: different owners, the same valid shape,
        /// origins at most five inches apart, not facing the same way, and matching size. For
        /// example, round connectors of radius 0.25 ft that are 0.3 ft apart pass, because 0.3 ≤
        /// 0.5 and 0.3 ≤ 0.4167. At 0.45 ft apart they fail the five-inch cap.
        /// </summary>
        internal static bool ConnectorsAreConnectable(Connector connector, Connector otherConnector) {
            if (connector.Owner.Id == otherConnector.Owner.Id // Cannot connect to second connector on same element
                || connector.Shape == ConnectorProfileType.Invalid // Not a valid connector
                || connector.Shape != otherConnector.Shape) // Cannot connect disimilar connector shapes
                return false;

            // Revit lengths are in feet, and the distance is rounded to ten places before it is
            // compared. Only an angle of zero is rejected, so connectors facing opposite ways, or
            // at right angles, can still pass.
            if (Math.Round(connector.Origin.DistanceTo(otherConnector.Origin), 10) > 0.416666667 // Connector distance > 5 inches
                || ScalarMath.IsAlmostEqualTo(connector.CoordinateSystem.BasisZ.AngleTo(otherConnector.CoordinateSystem.BasisZ), 0.0, 0.000001) // Connector vectors point the same way
                )
                return false;

            double maxSize;

            if (connector.Shape == ConnectorProfileType.Round) {
                // Round connectors must have radii within 1e-9 ft of each other. The allowed gap
                // then becomes the diameter.
                if (Math.Abs(connector.Radius - otherConnector.Radius) <= 0.000000001) {
                    maxSize = connector.Radius * 2;
                }
                else {
                    return false;
                }
            }
            else {
                // Because && binds tighter than ||, this accepts either the same width and height
                // or the two values swapped. For example, 1×0.5 against 0.5×1 matches.
                if (ScalarMath.IsAlmostEqualTo(connector.Height, otherConnector.Height, 0.000000001)
                    && ScalarMath.IsAlmostEqualTo(connector.Width, otherConnector.Width, 0.000000001)
                    || ScalarMath.IsAlmostEqualTo(connector.Width, otherConnector.Height, 0.000000001)
                    && ScalarMath.IsAlmostEqualTo(connector.Height, otherConnector.Width, 0.000000001)) {
                    // For rectangular or oval shapes the allowed gap is the mean of width and
                    // height. For the 1×0.5 example that gives 0.75 ft, so the five-inch cap is
                    // the tighter limit there.
                    maxSize = (connector.Width + connector.Height) * 0.5;
                }
                else {
                    return false; // Width and Height do not match
                }
            }

            // A zero size is rejected. The effective reach is the smaller of this size and the
            // five-inch cap checked earlier.
            return maxSize > 0.000000001 && !(connector.Origin.DistanceTo(otherConnector.Origin) > maxSize); // Stick within same radius
        }

        #region Connector Retrieval
        /// <summary>
        /// Retrieve the closest connector to the given coordinate from the given element.
        /// </summary>
        public static Connector GetClosestConnector(XYZ coordinate, Element element) {
            // Each overload below passes straight through to the extension method of the same name
            // on its first argument.
            return element.GetClosestConnector(coordinate);
        }

        /// <summary>
        /// Retrieve the closest connector to the given coordinate from a list of elements.
        /// </summary>
        public static Connector GetClosestConnector(XYZ coordinate, IEnumerable<Element> elements) {
            return elements.GetClosestConnector(coordinate);
        }

        /// <summary>
        /// Retrieve the closest connector to the given coordinate from a list of elements that have a connector which meets the isConnected bool.
        /// </summary>
        public static Connector GetClosestConnector(XYZ coordinate, IEnumerable<Element> elements, bool? isConnected) {
            return elements.GetClosestConnector(coordinate, isConnected);
        }

        /// <summary>
        /// Retrieve the closest connector to the given coordinate from the given connectormanager.
        /// </summary>
        public static Connector GetClosestConnector(XYZ coordinate, ConnectorManager connectorManager) {
            return connectorManager.GetClosestConnector(coordinate);
        }

        /// <summary>
        /// Retrieve the closest connector to the given coordinate from the given connectormanager that meets the isConnected bool.
        /// </summary>
        public static Connector GetClosestConnector(XYZ coordinate, ConnectorManager connectorManager, bool? isConnected) {
            return connectorManager.GetClosestConnector(coordinate, isConnected);
        }

        /// <summary>
        /// Retrieve the closest connector to the given coordinate from a list of connectors.
        /// </summary>
        public static Connector GetClosestConnector(XYZ coordinate, List<Connector> connectors) {
            return connectors.GetClosestConnector(coordinate);
        }

        /// <summary>
        /// Retrieve the closest connector to the given coordinate from a list of connectors that meets the isConnected bool..
        /// </summary>
        public static Connector GetClosestConnector(XYZ coordinate, List<Connector> connectors, bool? isConnected) {
            return connectors.GetClosestConnector(coordinate, isConnected);
        }
        #endregion

        /// <summary>
        /// Returns the curve name for MEP curves, the family name for family instances and the
        /// fabrication family name for fabrication parts. It returns an empty string for anything
        /// else.
        /// </summary>
        internal static string GetElementName(Element element) {
            if (element is MEPCurve mepCurve)
                return mepCurve.Name;
            else if (element is FamilyInstance ins)
                return ins.Symbol.FamilyName;
            else if (element is FabricationPart fabPart) {
                return fabPart.GetFabPartFamilyName();
            }
            else
                return string.Empty;
        }

        /// <summary>
        /// Returns the connector farthest from the coordinate, out of those that pass
        /// ConnectorHasOriginAndSize. The comparison is strict, so on a tie the first connector
        /// found wins. It returns null when no element yields such a connector.
        /// </summary>
        public static Connector GetFurthestConnector(XYZ coordinate, IEnumerable<Element> elements) {
            Connector furthestConnector = null;
            foreach (Element element in elements) {
                if (element.GetConnectorManager()?.Connectors is ConnectorSet connectorSet) {
                    foreach (Connector connector in connectorSet) {
                        if (connector.ConnectorHasOriginAndSize()) {
                            if (furthestConnector == null)
                                furthestConnector = connector;
                            else if (coordinate.DistanceTo(connector.Origin) > coordinate.DistanceTo(furthestConnector.Origin))
                                furthestConnector = connector;
                        }
                    }
                }
            }
            return furthestConnector;
        }

        /// <summary>
        /// Two passes over the element's non-curve connectors, using the nearest planar face of its
        /// solids to each connector. The first pass finds a horizontal direction shared (parallel
        /// or opposite) by two connectors' side faces, which is taken as the run. The second pass
        /// returns the first connector whose side face direction is not parallel to that run.
        /// Exceptions are logged and null is returned.
        /// </summary>
        internal static Connector GetTeeOrWyeBranchConnector(this BIMProElement_Revit bimProElement) {
            Connector connector = null;
            try {
                Document doc = bimProElement.Element.Document;
                // Missing or empty connector data, ignorable elements and elements not flagged as
                // a tee or wye all return null before any geometry is read.
                if (bimProElement.ConnectorDatas == null || bimProElement.ConnectorDatas.Count == 0 || bimProElement.IsIgnorable || !bimProElement.IsTeeOrWye)
                    return null;
                List<Connector> connectors = bimProElement.ConnectorDatas.OfType<ConnectorData_Revit>().Select(p => p.Connector).Where(p => p.ConnectorType != ConnectorType.Curve).ToList();
                XYZ flatNormal1 = null;
                foreach (Connector connector1 in connectors) {
                    // The nearest planar face across all solid geometry stands in for the
                    // connector's end face.
                    PlanarFace closestFace1 = bimProElement.Geometry.Where(p => p is Solid).Cast<Solid>().ToList().GetClosestFaceByCoord(connector1.Origin);
                    if (closestFace1 != null) {
                        // Faces whose normal is within the angle tolerance of up or down are
                        // skipped, so only side faces count. The normal is then flattened onto the
                        // XY plane; for example, (0.6, 0, 0.8) becomes (1, 0, 0).
                        if (!closestFace1.FaceNormal.IsAlmostEqualTo(XYZ.BasisZ, doc.Application.AngleTolerance) && !closestFace1.FaceNormal.IsAlmostEqualTo(XYZ.BasisZ.Negate(), doc.Application.AngleTolerance)) {
                            XYZ flatNormalDir1 = new XYZ(closestFace1.FaceNormal.X, closestFace1.FaceNormal.Y, 0).Normalize();
                            foreach (Connector remCon1 in connectors) {
                                if (connector1.Id != remCon1.Id) {
                                    PlanarFace closestFace2 = bimProElement.Geometry.Where(p => p is Solid).Cast<Solid>().ToList().GetClosestFaceByCoord(remCon1.Origin);
                                    if (closestFace2 != null) {
                                        if (!closestFace2.FaceNormal.IsAlmostEqualTo(XYZ.BasisZ, doc.Application.AngleTolerance) && !closestFace2.FaceNormal.IsAlmostEqualTo(XYZ.BasisZ.Negate(), doc.Application.AngleTolerance)) {
                                            XYZ flatNormalDir2 = new XYZ(closestFace2.FaceNormal.X, closestFace2.FaceNormal.Y, 0).Normalize();
                                            // Once the first shared direction is stored, later
                                            // matches leave it unchanged. The break leaves only
                                            // the inner loop.
                                            if ((flatNormalDir1.IsAlmostEqualTo(flatNormalDir2) || flatNormalDir1.IsAlmostEqualTo(flatNormalDir2.Negate())) && flatNormal1 == null) {
                                                flatNormal1 = flatNormalDir1;
                                                break;
                                            }
                                            else
                                                continue;
                                        }
                                    }
                                    else
                                        continue;
                                }
                            }
                        }
                    }
                }

                XYZ flatNormal2 = null;
                foreach (Connector connector2 in connectors) {
                    PlanarFace closestFace2 = bimProElement.Geometry.Where(p => p is Solid).Cast<Solid>().ToList().GetClosestFaceByCoord(connector2.Origin);
                    if (closestFace2 != null) {
                        if (!closestFace2.FaceNormal.IsAlmostEqualTo(XYZ.BasisZ, doc.Application.AngleTolerance) && !closestFace2.FaceNormal.IsAlmostEqualTo(XYZ.BasisZ.Negate(), doc.Application.AngleTolerance)) {
                            XYZ flatNormalDir2 = new XYZ(closestFace2.FaceNormal.X, closestFace2.FaceNormal.Y, 0).Normalize();
                            bool connSkip = false;
                            foreach (Connector remCon2 in connectors) {
                                if (connector2.Id != remCon2.Id) {
                                    PlanarFace closestFace3 = bimProElement.Geometry.Where(p => p is Solid).Cast<Solid>().ToList().GetClosestFaceByCoord(remCon2.Origin);
                                    if (closestFace3 != null) {
                                        if (!closestFace3.FaceNormal.IsAlmostEqualTo(XYZ.BasisZ, doc.Application.AngleTolerance) && !closestFace3.FaceNormal.IsAlmostEqualTo(XYZ.BasisZ.Negate(), doc.Application.AngleTolerance)) {
                                            XYZ flatNormalDir3 = new XYZ(closestFace3.FaceNormal.X, closestFace3.FaceNormal.Y, 0).Normalize();
                                            // The test uses connector2's own direction against the
                                            // run. The inner loop only needs one other connector
                                            // with a side face. For example, in a tee running
                                            // along X, the ends give (±1,0,0) and are skipped,
                                            // while a branch at (0,1,0) is returned.
                                            connSkip = flatNormalDir2.IsAlmostEqualTo(flatNormal1) || flatNormalDir2.IsAlmostEqualTo(flatNormal1.Negate());
                                            if (connSkip)
                                                break;
                                            else if (!connSkip && flatNormal2 == null) {
                                                flatNormal2 = flatNormalDir2;
                                                connector = connector2;
                                                break;
                                            }
                                            else
                                                continue;
                                        }
                                    }
                                    else
                                        continue;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex) {
                Log.Instance.Error(ex);
            }
            return connector;
        }

        /// <summary>
        /// Treats a connector as already paired if its key appears on either side of any pair.
        /// ContainsValue scans every value, which keeps both pairing passes quadratic or worse.
        /// </summary>
        private static bool IsDictionaryContains(Dictionary<string, string> dict, string inputString) {
            return dict.ContainsKey(inputString) || dict.ContainsValue(inputString);
        }

        /// <summary>
        /// Unlike getConnectorLookup, this keeps connectors of every connector type, in sorted-id
        /// order per element, as long as they are not connected.
        /// </summary>
        internal static List<Connector> GetUnconnectedConnectors(List<Element> elements) {
            List<Connector> unconnectedConnectors = new List<Connector>();

            foreach (Element element in elements) {
                IEnumerable<Connector> unusedConnectorTemps = element.GetConnectorsSortedById().Where(p => !p.IsConnected);
                unconnectedConnectors.AddRange(unusedConnectorTemps);
            }

            return unconnectedConnectors;
        }

        /// <summary>
        /// Collects the active view's elements that belong to any of the listed fabrication, pipe,
        /// duct, sprinkler, terminal and equipment categories, plus two categories given by raw id.
        /// Walls are added only when asked for.
        /// </summary>
        public static List<Element> GetAllElementsInView(Document doc, bool grabWalls = false) {
            // Only grab relevant elements (not the best approach, but works for now)
            ElementCategoryFilter duct = new ElementCategoryFilter(BuiltInCategory.OST_FabricationDuctwork);
            ElementCategoryFilter pipe = new ElementCategoryFilter(BuiltInCategory.OST_FabricationPipework);
            ElementCategoryFilter hanger = new ElementCategoryFilter(BuiltInCategory.OST_FabricationHangers);
            ElementCategoryFilter ductAccessory = new ElementCategoryFilter(BuiltInCategory.OST_DuctAccessory);
            ElementCategoryFilter pipeAccessory = new ElementCategoryFilter(BuiltInCategory.OST_PipeAccessory);
            ElementCategoryFilter pipe_Fitting = new ElementCategoryFilter(BuiltInCategory.OST_PipeFitting);
            ElementCategoryFilter pipeCurve = new ElementCategoryFilter(BuiltInCategory.OST_PipeCurves);
            ElementCategoryFilter sprinklers = new ElementCategoryFilter(BuiltInCategory.OST_Sprinklers);
            ElementCategoryFilter ductTerminal = new ElementCategoryFilter(BuiltInCategory.OST_DuctTerminal);
            ElementCategoryFilter flexPipeCurve = new ElementCategoryFilter(BuiltInCategory.OST_FlexPipeCurves);
            ElementCategoryFilter flexDuctCurve = new ElementCategoryFilter(BuiltInCategory.OST_FlexDuctCurves);
            ElementCategoryFilter ducts = new ElementCategoryFilter(BuiltInCategory.OST_DuctCurves);
            ElementCategoryFilter ductFitting = new ElementCategoryFilter(BuiltInCategory.OST_DuctFitting);
            ElementCategoryFilter mecahincalEquipment = new ElementCategoryFilter(BuiltInCategory.OST_MechanicalEquipment);
            ElementCategoryFilter additionalCategory1 = new ElementCategoryFilter((BuiltInCategory)(-2000267));
            ElementCategoryFilter additionalCategory2 = new ElementCategoryFilter((BuiltInCategory)(-2008195));
            ElementCategoryFilter walls = new ElementCategoryFilter(BuiltInCategory.OST_Walls);

            List<ElementFilter> colFilters = new List<ElementFilter>();

            List<ElementCategoryFilter> categories = new List<ElementCategoryFilter>() {
                pipeCurve, flexPipeCurve, additionalCategory1, sprinklers, pipe_Fitting, pipeAccessory, mecahincalEquipment, pipe, hanger, duct,
            additionalCategory2, ducts, ductAccessory, ductFitting, ductTerminal, flexDuctCurve
            };
            if (grabWalls)
                categories.Add(walls);

            foreach (ElementCategoryFilter category in categories) {
                if (category != null)
                    colFilters.Add(category);
            }

            // The OR filter lets an element through if it belongs to any one of the collected
            // categories.
            LogicalOrFilter logicalOrFilter = new LogicalOrFilter(colFilters);

            // Passing the active view's id limits the collector to elements visible in that view.
            return new FilteredElementCollector(doc, doc.ActiveView.Id).WherePasses(logicalOrFilter).ToList();
        }

        /// <summary>
        /// Description:    Check if an element is in cropbox
        /// Inputs:         Element, View
        /// Returns:        bool Element is outside cropbox
        /// </summary>
        public static bool IsElementOutsideCropBox(Element e, View v) {
            bool bOutside = v.CropBoxActive;

            if (bOutside) {
                // Create CropBox, Get elements Bounding Box
                BoundingBoxXYZ selectedBox = v.CropBox;
                BoundingBoxXYZ elementBox = e.get_BoundingBox(v);

                // get elements X Y BoundingBox
                Transform trans1 = v.CropBox.Transform.Inverse;
                elementBox.Max = trans1.OfPoint(elementBox.Max);
                elementBox.Min = trans1.OfPoint(elementBox.Min);

                bOutside = (elementBox.Min.X > selectedBox.Max.X || elementBox.Max.X < selectedBox.Min.X || elementBox.Min.Y > selectedBox.Max.Y || elementBox.Max.Y < selectedBox.Min.Y);
            }

            return bOutside;
        }

        #region wip
        /// <summary>
        /// Sends each element kind to its own helper and returns 0 for any element that is not a
        /// fabrication part, pipe or family instance.
        /// </summary>
        public static double GetDiameter(Element element) {
            if (element is FabricationPart fabricationPart) {
                return FabPartUtils.GetDiameter(fabricationPart);
            }
            else if (element is Pipe pipe) {
                return PipeUtils.GetDiameter(pipe);
            }
            else if (element is FamilyInstance familyInstance) {
                Families.FamilyUtils.GetDiameter(familyInstance, out string _, out double diameter);
                return diameter;
            }

            return 0;
        }

        /// <summary>
        /// Resolves a service label by element kind. Fabrication parts use their service name. MEP
        /// curves use their system type name, or "Family: Type" when they have no system. Family
        /// instances use the "System Type" parameter. A blank result becomes "Undefined".
        /// </summary>
        public static string GetElementServiceName(Element element, Document doc) {
            string status = string.Empty;

            if (element is FabricationPart fabPart) {
                status = fabPart.ServiceName;
            }
            else if (element is MEPCurve mepCurve) {
                if (mepCurve.MEPSystem != null) {
                    status = doc.GetElement(mepCurve.MEPSystem.GetTypeId()) is MEPSystemType mep ? mep.Name : string.Empty;
                }
                else if (doc.GetElement(mepCurve.GetTypeId()) is ElementType pipeElementType) {
                    status = pipeElementType.FamilyName + ": " + pipeElementType.Name;
                }
            }
            else if (element is FamilyInstance fi) {
                Parameter statusParam = fi.LookupParameter("System Type");
                if (statusParam != null) {
                    status = statusParam.AsValueString();
                }
            }

            if (string.IsNullOrWhiteSpace(status)) {
                status = "Undefined";
            }

            return status;
        }

        /// <summary>
        /// Fabrication parts use their origin height, pipes the Z of their first end point and
        /// family instances their location point. The casts throw if the location has another type.
        /// double.MinValue marks every other element.
        /// </summary>
        public static double GetElevation(Element element) {
            if (element is FabricationPart fabPart) {
                return fabPart.Origin.Z;
            }
            else if (element is Pipe pipe) {
                return ((LocationCurve)pipe.Location).Curve.GetEndPoint(0).Z;
            }
            else if (element is FamilyInstance fi) {
                return ((LocationPoint)fi.Location).Point.Z;
            }

            return double.MinValue;
        }

        internal static FormType GetFormType(Element element, RevitElementType revitElementType, bool ignoreFormTypeOverride = false) {
            return ElementIdentification.GetFormType(element, revitElementType, ignoreFormTypeOverride);
        }

        /// <summary>
        /// Elements other than fabrication parts, pipes and family instances fall back to the
        /// built-in curve length parameter. Ducts take this path because they are not Pipe, and
        /// anything without that parameter gives 0.
        /// </summary>
        public static double GetLength(Element element) {
            double length = 0;

            if (element is FabricationPart fab) {
                length = FabPartUtils.GetLength(fab); // should evaluate to 0 if not present
            }
            else if (element is Pipe pipe) {
                length = PipeUtils.GetLength(pipe);
            }
            else if (element is FamilyInstance fi) {
                length = Families.FamilyUtils.GetLength(fi);
            }
            else {
                Parameter lenParam = element.get_Parameter(BuiltInParameter.CURVE_ELEM_LENGTH);
                if (lenParam != null) {
                    length = lenParam.AsDouble();
                }
            }
            return length;
        }

        /// <summary>
        /// Groups valid, categorised element ids by service label, using the same rules as
        /// GetElementServiceName but without the "Undefined" fallback, so unresolved elements
        /// collect under an empty or null key. First() throws on an empty input.
        /// </summary>
        public static Dictionary<string, List<Autodesk.Revit.DB.ElementId>> GetServiceMappings(IEnumerable<Element> elements) {
            Dictionary<string, List<Autodesk.Revit.DB.ElementId>> dictionary = new Dictionary<string, List<Autodesk.Revit.DB.ElementId>>();
            Document doc = elements.First().Document;
            // Elements whose category id, read as an integer, is in this set are left out of the
            // mapping.
            HashSet<int> exclusions = new HashSet<int>()
                { -2008123, -2008122, -2008198, -2008221, -2008015, -2008043 };

            foreach (Element element in elements) {
                if (element.IsValidObject
                    && element.Category != null
                    && !exclusions.Contains(element.Category.Id.GetValue_Integer()))
                {
                    string status = string.Empty;
                    if (element is FabricationPart fabPart) {
                        status = fabPart.ServiceName;
                    }
                    else if (element is MEPCurve mepCurve) {
                        if (mepCurve.MEPSystem != null) {
                            status = doc.GetElement(mepCurve.MEPSystem.GetTypeId()) is MEPSystemType mep ? mep.Name : "";
                        }
                        else if (doc.GetElement(mepCurve.GetTypeId()) is ElementType pipeElementType) {
                            status = pipeElementType.FamilyName + ": " + pipeElementType.Name;
                        }
                    }
                    else if (element is FamilyInstance fi) {
                        Parameter statusParam = fi.LookupParameter("System Type");
                        if (statusParam != null) {
                            status = statusParam.AsValueString();
                        }
                    }
                    // Each label gets one list, created the first time that label is seen, and
                    // later ids are appended to it in input order.
                    if (dictionary.ContainsKey(status)) {
                        dictionary[status].Add(element.Id);
                    }
                    else {
                        dictionary.Add(status, new List<Autodesk.Revit.DB.ElementId>() { element.Id });
                    }
                }
            }
            return dictionary;
        }

        /// <summary>
        /// The switch on the inventory item type decides which weight source is used. Fabrication
        /// parts give their own Weight, pipes and family instances use their helpers, and any other
        /// type returns 0.
        /// </summary>
        public static double GetWeight(Element element) {
            double weight = 0;

            switch (InventoryUtils.GetType(element)) {
                case ObroLix.ProjectManagement.ITEM_TYPE.FAB_PART:
                    weight = ((FabricationPart)element).Weight;
                    break;
                case ObroLix.ProjectManagement.ITEM_TYPE.PIPE:
                    weight = PipeUtils.GetWeight(element as Pipe);
                    break;
                case ObroLix.ProjectManagement.ITEM_TYPE.FAMILY_INSTANCE:
                    weight = Families.FamilyUtils.GetWeight(element as FamilyInstance);
                    break;
                default:
                    break;
            }

            return weight;
        }
        #endregion
    }
}
