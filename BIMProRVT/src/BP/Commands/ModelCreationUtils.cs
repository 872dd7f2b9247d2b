using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Fabrication;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.FabParts;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BP.Commands
{
    /// <summary>
    /// Model edits shared by Auto Joint and the legacy Auto Spool: a straight is cut at given
    /// points into pieces, the pieces are shortened to leave room for the joints, joints (and
    /// couplings) are inserted in the gaps, and the run is connected again to what the straight
    /// was connected to.
    /// </summary>
    internal static class ModelCreationUtils
    {
        /// <summary>
        /// Connector origins closer than this are taken as the same point.
        /// </summary>
        private const double ConnectTolerance = 0.001;

        /// <summary>
        /// Elements connected to the straight, each with the distance from the straight's first
        /// end to the connection. Ignorable elements (reference points and the like) are left out.
        /// </summary>
        internal static Dictionary<ElementId, double> GetConnectedParts(Element straight, BIMProElementPool elementPool)
        {
            var connectedParts = new Dictionary<ElementId, double>();

            var ends = getEndConnectors(straight);
            if (ends.Count == 0)
            {
                return connectedParts;
            }

            XYZ start = ends.First().Origin;
            foreach (var connector in ends.Where(c => c.IsConnected))
            {
                foreach (Connector other in connector.AllRefs)
                {
                    Element owner = other.Owner;
                    if (owner == null || owner.Id == straight.Id || connectedParts.ContainsKey(owner.Id))
                    {
                        continue;
                    }
                    if (elementPool?[owner] is BIMProElement_Revit bimProElement && bimProElement.IsIgnorable)
                    {
                        continue;
                    }
                    connectedParts.Add(owner.Id, start.DistanceTo(connector.Origin));
                }
            }

            return connectedParts;
        }

        /// <summary>
        /// Cuts a fabrication straight at the points, first end first. The original straight
        /// becomes the first piece; each further piece is a copy of it.
        /// </summary>
        internal static List<FabricationPart> CutStraights(FabricationRoutingData routingData, FabricationPart straight, List<XYZ> cutPoints)
        {
            return cutStraight(straight, cutPoints);
        }

        internal static List<MEPCurve> CutStraights(FamilyRoutingData routingData, MEPCurve straight, List<XYZ> cutPoints)
        {
            return cutStraight(straight, cutPoints);
        }

        [Obsolete("To Be Replaced By CutStraights which is family type agnostic")]
        internal static List<MEPCurve> CutStraights_OLD(FamilyRoutingData routingData, MEPCurve straight, List<XYZ> cutPoints)
        {
            return cutStraight(straight, cutPoints);
        }

        /// <summary>
        /// Shortens the pieces at every cut by half the cut thickness on each side, so the gap
        /// between two pieces is the cut thickness. The outer ends of the run are not moved.
        /// </summary>
        internal static void TrimCutStraights(ElementRoutingData routingData, List<Element> cutStraights)
        {
            double halfCut = routingData.CutThickness / 2;
            if (halfCut <= 0)
            {
                return;
            }

            for (int i = 0; i < cutStraights.Count; i++)
            {
                var ends = getEndConnectors(cutStraights[i]);
                if (ends.Count != 2)
                {
                    continue;
                }

                XYZ direction = (ends[1].Origin - ends[0].Origin).Normalize();
                XYZ startOrigin = ends[0].Origin;
                XYZ endOrigin = ends[1].Origin;
                if (i > 0)
                {
                    ends[0].Origin = startOrigin + direction * halfCut;
                }
                if (i < cutStraights.Count - 1)
                {
                    ends[1].Origin = endOrigin - direction * halfCut;
                }
            }
        }

        /// <summary>
        /// Inserts a joint in each gap (joint, coupling, joint when couplings are wanted and
        /// their buttons are known), sized from the straight and aligned to the piece before the
        /// gap. Returns the pieces and the inserted parts in run order.
        /// </summary>
        internal static List<FabricationPart> InsertAndAlignElements(bool insertCouplings, FabricationRoutingData routingData, ConnectorSizeData connectorSizeData, List<FabricationPart> cutStraights)
        {
            var run = new List<FabricationPart>();
            if (cutStraights.Count == 0)
            {
                return run;
            }

            Document doc = cutStraights.First().Document;
            var buttons = new List<FabricationServiceButton>();
            if (insertCouplings && routingData.CouplingButton != null)
            {
                if (routingData.JointButton != null) buttons.Add(routingData.JointButton);
                buttons.Add(routingData.CouplingButton);
                if (routingData.JointButton != null) buttons.Add(routingData.JointButton);
            }
            else if (routingData.JointButton != null)
            {
                buttons.Add(routingData.JointButton);
            }

            for (int i = 0; i < cutStraights.Count; i++)
            {
                run.Add(cutStraights[i]);
                if (i == cutStraights.Count - 1)
                {
                    break;
                }

                // Each inserted part is aligned onto the free end of the part before it.
                Connector previousEnd = getEndConnectors(cutStraights[i]).LastOrDefault();
                foreach (var button in buttons)
                {
                    double width = connectorSizeData.Diameter > 0 ? connectorSizeData.Diameter : connectorSizeData.Width;
                    double depth = connectorSizeData.Diameter > 0 ? connectorSizeData.Diameter : connectorSizeData.Height;
                    FabricationPart part = FabricationPart.Create(doc, button, width, depth, cutStraights[i].LevelId);
                    if (part == null)
                    {
                        continue;
                    }

                    var partEnds = getEndConnectors(part);
                    if (previousEnd != null && partEnds.Count > 0)
                    {
                        FabricationPart.AlignPartByConnectors(doc, partEnds.First(), previousEnd, 0);
                    }
                    run.Add(part);
                    previousEnd = partEnds.LastOrDefault();
                }
            }

            return run;
        }

        /// <summary>
        /// Places a joint family in each gap (joint, coupling, joint when couplings are wanted
        /// and their types are known), turned to the placement direction and sized from the
        /// straight. Returns the pieces and the placed joints in run order.
        /// </summary>
        internal static List<Element> InsertAndAlignElements(bool insertCouplings, FamilyRoutingData routingData, ConnectorSizeData connectorSizeData, List<MEPCurve> cutStraights, XYZ placementDirection)
        {
            var run = new List<Element>();
            if (cutStraights.Count == 0)
            {
                return run;
            }

            Document doc = cutStraights.First().Document;
            var symbols = new List<(FamilySymbol symbol, double thickness, double offset)>();
            if (insertCouplings && routingData.CouplingType != null)
            {
                if (routingData.JointType != null) symbols.Add((routingData.JointType, routingData.JointThickness, routingData.JointOffset));
                symbols.Add((routingData.CouplingType, routingData.CouplingThickness, routingData.CouplingOffset));
                if (routingData.JointType != null) symbols.Add((routingData.JointType, routingData.JointThickness, routingData.JointOffset));
            }
            else if (routingData.JointType != null)
            {
                symbols.Add((routingData.JointType, routingData.JointThickness, routingData.JointOffset));
            }

            for (int i = 0; i < cutStraights.Count; i++)
            {
                run.Add(cutStraights[i]);
                if (i == cutStraights.Count - 1)
                {
                    break;
                }

                var pieceEnds = getEndConnectors(cutStraights[i]);
                if (pieceEnds.Count != 2)
                {
                    continue;
                }

                // The gap starts at the end of this piece and runs along the straight.
                XYZ runDirection = (pieceEnds[1].Origin - pieceEnds[0].Origin).Normalize();
                XYZ gapPoint = pieceEnds[1].Origin;
                foreach (var (symbol, thickness, offset) in symbols)
                {
                    if (!symbol.IsActive)
                    {
                        symbol.Activate();
                    }

                    FamilyInstance joint = doc.Create.NewFamilyInstance(gapPoint + runDirection * offset, symbol, StructuralType.NonStructural);
                    if (joint == null)
                    {
                        continue;
                    }
                    rotateToDirection(joint, gapPoint + runDirection * offset, placementDirection);
                    connectorSizeData.Write(getEndConnectors(joint));
                    run.Add(joint);
                    gapPoint = gapPoint + runDirection * thickness;
                }
            }

            return run;
        }

        [Obsolete("To Be Replaced By InsertAndAlignElements which is family type agnostic")]
        internal static List<Element> InsertAndAlignElements_OLD(bool insertCouplings, FamilyRoutingData routingData, ConnectorSizeData connectorSizeData, List<MEPCurve> cutStraights, XYZ placementDirection)
        {
            return InsertAndAlignElements(insertCouplings, routingData, connectorSizeData, cutStraights, placementDirection);
        }

        /// <summary>
        /// Connects each part to the next where their free connectors meet.
        /// </summary>
        internal static void ConnectAlignedFabParts(List<FabricationPart> alignedParts)
        {
            for (int i = 0; i < alignedParts.Count - 1; i++)
            {
                var pair = findTouchingConnectors(alignedParts[i], alignedParts[i + 1]);
                if (pair.HasValue)
                {
                    FabricationPart.ConnectAndCouple(alignedParts[i].Document, pair.Value.Item1, pair.Value.Item2);
                }
            }
        }

        internal static void ConnectAlignedFamilyParts(List<Element> alignedParts)
        {
            for (int i = 0; i < alignedParts.Count - 1; i++)
            {
                var pair = findTouchingConnectors(alignedParts[i], alignedParts[i + 1]);
                if (pair.HasValue)
                {
                    pair.Value.Item1.ConnectTo(pair.Value.Item2);
                }
            }
        }

        /// <summary>
        /// Puts the insulation and lining the original straight carried back on every piece.
        /// </summary>
        internal static void AppendInsulationOrLining(List<Element> alignedParts, List<InsulationLiningBaseModel> insulations)
        {
            if (insulations == null || insulations.Count == 0)
            {
                return;
            }

            foreach (var straight in alignedParts.OfType<MEPCurve>())
            {
                Document doc = straight.Document;
                foreach (var insulation in insulations)
                {
                    switch (insulation.InsulationOrLining)
                    {
                        case InsulationOrLining.PipeInsulation:
                            PipeInsulation.Create(doc, straight.Id, insulation.TypeId, insulation.Thickness);
                            break;
                        case InsulationOrLining.DuctInsulation:
                            DuctInsulation.Create(doc, straight.Id, insulation.TypeId, insulation.Thickness);
                            break;
                        case InsulationOrLining.DuctLining:
                            DuctLining.Create(doc, straight.Id, insulation.TypeId, insulation.Thickness);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Connects the elements the straight was connected to before the cut to the run again:
        /// each one to the free end of the run nearest to its own free connector, when the two
        /// are no further apart than the cut thickness.
        /// </summary>
        internal static void ReconnectStraightEnds(List<Element> alignedParts, Dictionary<ElementId, double> connectedParts, double cutThickness)
        {
            if (alignedParts.Count == 0)
            {
                return;
            }

            Document doc = alignedParts.First().Document;
            var freeRunEnds = alignedParts.SelectMany(getEndConnectors).Where(c => !c.IsConnected).ToList();

            foreach (var connectedId in connectedParts.Keys)
            {
                Element connectedElement = doc.GetElement(connectedId);
                if (connectedElement == null)
                {
                    continue;
                }

                var nearest = getEndConnectors(connectedElement)
                    .Where(c => !c.IsConnected)
                    .SelectMany(c => freeRunEnds.Where(r => !r.IsConnected).Select(r => (own: c, run: r, distance: c.Origin.DistanceTo(r.Origin))))
                    .OrderBy(x => x.distance)
                    .FirstOrDefault();

                if (nearest.own != null && nearest.distance <= cutThickness + ConnectTolerance)
                {
                    if (connectedElement is FabricationPart && nearest.run.Owner is FabricationPart)
                    {
                        FabricationPart.ConnectAndCouple(doc, nearest.own, nearest.run);
                    }
                    else
                    {
                        nearest.own.ConnectTo(nearest.run);
                    }
                }
            }
        }

        #region Helpers

        private static List<Connector> getEndConnectors(Element element)
        {
            return element.GetConnectorsSortedById(true).Where(c => c.ConnectorType == ConnectorType.End).ToList();
        }

        private static List<T> cutStraight<T>(T straight, List<XYZ> cutPoints) where T : Element
        {
            var pieces = new List<T> { straight };
            var ends = getEndConnectors(straight);
            if (ends.Count != 2 || cutPoints == null || cutPoints.Count == 0)
            {
                return pieces;
            }

            Document doc = straight.Document;
            XYZ start = ends[0].Origin;
            XYZ end = ends[1].Origin;
            var bounds = new List<XYZ> { start };
            bounds.AddRange(cutPoints.OrderBy(p => start.DistanceTo(p)));
            bounds.Add(end);

            for (int i = 1; i < bounds.Count - 1; i++)
            {
                var copyId = ElementTransformUtils.CopyElements(doc, new List<ElementId> { straight.Id }, XYZ.Zero).FirstOrDefault();
                if (doc.GetElement(copyId) is T copy)
                {
                    pieces.Add(copy);
                }
            }

            // Each piece spans from one bound to the next; the far end is set first so the piece
            // never passes through zero length.
            for (int i = 0; i < pieces.Count; i++)
            {
                var pieceEnds = getEndConnectors(pieces[i]);
                if (pieceEnds.Count != 2)
                {
                    continue;
                }
                pieceEnds[1].Origin = bounds[i + 1];
                pieceEnds[0].Origin = bounds[i];
            }

            return pieces;
        }

        private static (Connector, Connector)? findTouchingConnectors(Element first, Element second)
        {
            foreach (var own in getEndConnectors(first).Where(c => !c.IsConnected))
            {
                foreach (var other in getEndConnectors(second).Where(c => !c.IsConnected))
                {
                    if (own.Origin.DistanceTo(other.Origin) <= ConnectTolerance)
                    {
                        return (own, other);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Turns a placed joint about the vertical axis through its insertion point so that its
        /// own direction (its x axis) follows the placement direction.
        /// </summary>
        private static void rotateToDirection(FamilyInstance joint, XYZ point, XYZ placementDirection)
        {
            XYZ facing = joint.HandOrientation;
            if (facing == null || placementDirection == null || facing.IsAlmostEqualTo(placementDirection))
            {
                return;
            }

            double angle = facing.AngleOnPlaneTo(placementDirection, XYZ.BasisZ);
            ElementTransformUtils.RotateElement(joint.Document, joint.Id, Line.CreateBound(point, point + XYZ.BasisZ), angle);
        }

        #endregion
    }
}
