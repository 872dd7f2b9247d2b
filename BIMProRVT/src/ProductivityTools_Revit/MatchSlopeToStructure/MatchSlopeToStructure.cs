/*
 * Aligns a fabrication element and everything connected to it with the slope of a picked
 * reference, repeating for new picks until the user cancels a selection. Each round runs in its
 * own transaction group. MatchSlopeViewController supplies the reference and target,
 * AlignFabricationToReference rotates inside one transaction, and the controller's apply-or-cancel
 * choice decides whether the group is assimilated or rolled back. The reference direction comes
 * from a straight location line, transformed from a linked model when needed, or otherwise from
 * the largest face of the element's solids. The target's two farthest connectors define its
 * current direction, and the rotation turns one onto the other.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DirectShapeControl.Geometry.Utils;
using ObroLix.HELPERS;
using BradeLia.Common.Enumerations;
using BradeLia.Logging;
using BradeLia.Net.Extensions;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Revit.Application;
using BradeLia.Revit.Controllers;
using BradeLia.Revit.Data;
using BradeLia.Revit.ElementData;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Utilities;
using ProductivityTools_Revit.ElementRotation;
using Revit_Core.Commands;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProductivityTools_Revit.MatchSlopeToStructure
{
    internal class MatchSlopeToStructure : IGetsRevitResult
    {
        private UIApplication UIApp { get; }

        private UIDocument UIDoc { get; }

        private Document Doc { get; }

        public MatchSlopeToStructure(UIApplication uiApp, UIDocument uiDoc)
        {
            UIApp = uiApp;
            UIDoc = uiDoc;
            Doc = UIDoc.Document;
        }

        public Result GetResult()
        {
            return this.runMatchSlopeToStructure();
        }

        private Result runMatchSlopeToStructure()
        {
            using (WarningSuppressions.SuppressDuplicateValueWarning(UIApp))
            {
                RunMatchSlopeToStructure();
            }

            return Result.Succeeded;
        }

        private Result RunMatchSlopeToStructure()
        {
            MatchSlopeViewController matchSlopeViewController = new MatchSlopeViewController(UIDoc);
            using (TransactionGroup transactionGroup = new TransactionGroup(UIDoc.Document, "Match Slope To Structure"))
            {
                try
                {
                    // The loop ends only when selection is cancelled or an exception is thrown;
                    // the group is started again at the top of each round, after the previous
                    // round was assimilated or rolled back.
                    while (true)
                    {
                        transactionGroup.Start();
                        if (matchSlopeViewController.SelectElements() == Result.Cancelled)
                        {
                            transactionGroup.RollBack();
                            return Result.Succeeded;
                        }
                        // The bool result of the alignment is dropped, so a round where no
                        // direction or connector pair is found still reaches the apply-or-cancel
                        // step with nothing rotated.
                        TransactionUtils.WrapInTransaction(
                            Doc,
                            () => { AlignFabricationToReference(matchSlopeViewController.ReferenceElement, matchSlopeViewController.TargetElement); },
                            "Match Slope To Structure");
                        // Cancelling here undoes only this round's rotation and goes back to
                        // selection instead of ending the command.
                        if (matchSlopeViewController.ApplyCancelAction() == Result.Cancelled)
                        {
                            transactionGroup.RollBack();
                            continue;
                        }
                        transactionGroup.Assimilate();
                    }
                }
                catch (Exception e)
                {
                    // Any exception ends the command after logging and rolling back the open
                    // group, and the method still returns Succeeded.
                    Log.Instance.Error(e);
                    transactionGroup.RollBack();
                }
            }

            return Result.Succeeded;
        }

        /// <summary>
        /// Rotates a fabrication element, together with all elements connected to it, about the midpoint
        /// of its two farthest connectors so that the direction between those connectors matches
        /// the direction vector of the selected reference element (Line or Floor).
        /// </summary>
        private bool AlignFabricationToReference(Element referenceElement, Element targetElement)
        {
            if (!TryGetReferenceDirection(referenceElement, out XYZ directionUnit))
            {
                return false;
            }

            if (!TryGetFarthestConnectorPair(targetElement, out Connector c0, out Connector c1))
            {
                return false;
            }

            double fabricationLength = c0.Origin.DistanceTo(c1.Origin);
            // Coincident farthest connectors give no direction to align, so the element is left as
            // it is.
            if (fabricationLength < 1e-9)
            {
                return false;
            }

            // Directed fabrication vector (from smaller s to larger s): direction * fabricationLength
            XYZ fromVec = directionUnit.Multiply(fabricationLength);

            // s0 and s1 are the connector positions projected onto the reference direction. Taking
            // cStart as the smaller one makes currentVec point the same way along directionUnit as
            // fromVec, so their dot product is never negative and the turn is at most 90 degrees,
            // which keeps the element from flipping end for end. It also makes the result
            // independent of the sign of the reference direction: flipping that sign swaps cStart
            // and cEnd and negates fromVec, giving the same rotation.
            double s0 = c0.Origin.DotProduct(directionUnit);
            double s1 = c1.Origin.DotProduct(directionUnit);

            // Determine which connector has smaller coordinate along referenceDir
            Connector cStart = s0 <= s1 ? c0 : c1; // target conceptual start (s smaller)
            Connector cEnd = s0 <= s1 ? c1 : c0;

            // Current vector from smaller to larger
            XYZ currentVec = cEnd.Origin - cStart.Origin;

            // Compute axis/angle to rotate currentVec into fromVec
            if (currentVec.GetLength() < 1e-9)
            {
                return false;
            }

            // Worked example: connectors at (0,0,0) and (10,0,0) with direction (0.8,0,0.6) give
            // fromVec (8,0,6) and currentVec (10,0,0). The angle is acos(0.8), about 0.6435 rad,
            // and the axis is (0,-1,0), which turns (10,0,0) into (8,0,6).
            if (TryComputeRotation(currentVec, fromVec, out XYZ axisDir, out double angle) == false)
            {
                return false; // can't determine axis
            }

            // Build an axis line at the midpoint between the two connectors along the axis direction
            XYZ axisPoint = (c0.Origin + c1.Origin) * 0.5;
            // The axis passes through the midpoint of the two connectors, so that point stays
            // fixed; in the example it is (5,0,0).
            Line axis = Line.CreateUnbound(axisPoint, axisDir);

            // Collect all connected elements and rotate them together about that axis
            List<ElementId> idsToRotate = ProductivityToolUtils.GetAllConnectedElements(targetElement);
            idsToRotate.Add(targetElement.Id);

            try
            {
                ElementTransformUtils.RotateElements(Doc, idsToRotate, axis, angle);
            }
            catch (Exception)
            {
                // A failed rotation returns false instead of throwing, so the round goes on to the
                // apply-or-cancel step.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks whether the reference element is a line element (e.g., pipe/duct/conduit) and
        /// returns its direction as a unit vector.
        /// </summary>
        private bool TryGetReferenceDirectionFromElementLine(Element referenceElement, out XYZ directionUnit)
        {
            directionUnit = null;
            if (!(referenceElement.Location is LocationCurve lc))
            {
                return false;
            }

            if (!(lc.Curve is Line line))
            {
                return false;
            }

            XYZ dir = XYZ.Zero;

            // The element counts as host-document geometry when its document title matches the
            // active one. Otherwise it is treated as coming from a link, and its end points are
            // moved into host coordinates with the link instance transform before the direction is
            // taken.
            if (Doc.Title == referenceElement.Document.Title)
            {
                dir = line.Direction;
            }
            else
            {
                var revitLinkInstance = GeometryUtils.GetRevitLinkInstanceForElement(Doc, referenceElement);
                if (revitLinkInstance == null)
                {
                    return false;
                }

                var transform = revitLinkInstance.GetTransform();
                XYZ startPoint = transform.OfPoint(line.GetEndPoint(0));
                XYZ endPoint = transform.OfPoint(line.GetEndPoint(1));
                dir = Line.CreateBound(startPoint, endPoint).Direction;
            }

            if (dir == null)
            {
                return false;
            }
            if (dir.GetLength() < 1e-9)
            {
                return false;
            }

            directionUnit = dir.Normalize();
            return true;
        }

        /// <summary>
        /// Treats the reference element as a floor and returns a direction vector computed from
        /// its highest-area face (face with maximum area): the direction from the midpoint of the
        /// shortest straight edge toward the midpoint of the second shortest straight edge.
        /// </summary>
        private bool TryGetReferenceDirectionFromFloor(Document hostDoc, Element referenceElement, out XYZ direction)
        {
            direction = XYZ.Zero;
            Face face = GetFlorFace(referenceElement);
            if (face == null)
            {
                return false;
            }

            // Only straight edges are kept, taken from every loop of the face, so openings in the
            // slab also supply candidate edges.
            var lines = GetLinesFromFace(face);

            if (lines.IsNullOrEmpty())
            {
                return false;
            }

            // OrderBy is stable, so edges of equal length keep their loop order. Example: a 20 by
            // 5 rectangular top face gives the two 5-long end edges, whose midpoints are 20 apart,
            // so the direction runs along the long side and follows its slope.
            List<Line> filteredLines = lines
                .Where(l => l != null)
                .OrderBy(l => l.Length)
                .Take(2)
                .ToList();

            if (filteredLines.IsNullOrEmpty() || filteredLines.Count != 2)
            {
                return false;
            }

            XYZ pointOnLineDirecation = null;


            XYZ point0 = XYZ.Zero;
            XYZ point1 = XYZ.Zero;

            if (Doc.Title == referenceElement.Document.Title)
            {
                // Evaluate with the normalized parameter 0.5 gives each edge's midpoint.
                point0 = filteredLines.First().Evaluate(0.5, true);
                point1 = filteredLines.Last().Evaluate(0.5, true);
            }
            else
            {
                var revitLinkInstance = GeometryUtils.GetRevitLinkInstanceForElement(Doc, referenceElement);
                if (revitLinkInstance == null)
                {
                    return false;
                }
                var transform = revitLinkInstance.GetTransform();
                // Linked edges are rebuilt from transformed end points so that their midpoints are
                // in host coordinates.
                point0 = Line.CreateBound(
                    transform.OfPoint(filteredLines.First().GetEndPoint(0)),
                    transform.OfPoint(filteredLines.First().GetEndPoint(1))).Evaluate(0.5, true);

                point1 = Line.CreateBound(
                   transform.OfPoint(filteredLines.Last().GetEndPoint(0)),
                   transform.OfPoint(filteredLines.Last().GetEndPoint(1))).Evaluate(0.5, true);
            }

            pointOnLineDirecation = point1 - point0;
            if (pointOnLineDirecation.GetLength() < 1e-9)
            {
                return false;
            }

            direction = pointOnLineDirecation.Normalize();
            return true;
        }

        private bool TryGetReferenceDirection(Element referenceElement, out XYZ directionUnit)
        {
            directionUnit = null;

            // An element with a location curve only uses the line path; if that curve is not a
            // straight line, there is no fallback to the floor path.
            if (referenceElement != null && referenceElement.Location is LocationCurve lc)
            {
                if (TryGetReferenceDirectionFromElementLine(referenceElement, out directionUnit))
                {
                    return true;
                }
            }
            else
            {
                if (TryGetReferenceDirectionFromFloor(Doc, referenceElement, out directionUnit))
                {
                    return true;
                }
            }

            return false;
        }

        private bool TryGetFarthestConnectorPair(Element fp, out Connector c0, out Connector c1)
        {
            c0 = null;
            c1 = null;

            var cm = fp.GetConnectorManager();
            if (cm == null || cm.Connectors == null || cm.Connectors.Size < 2)
            {
                return false;
            }

            var allConnectors = cm.Connectors.Cast<Connector>().ToList();
            // End connectors are preferred when there are at least two, so other connector types
            // affect the pair only on elements with fewer end connectors.
            var preferred = allConnectors.Where(connector => connector.ConnectorType == ConnectorType.End).ToList();
            var candidates = preferred.Count >= 2 ? preferred : allConnectors;

            double maxD = -1.0;
            // Every pair is compared once, and with ties the first pair found wins because the
            // comparison is strict. Example: connectors at (0,0,0), (4,0,0) and (0,3,0) give
            // distances 4, 3 and 5, so the second and third are chosen.
            for (int i = 0; i < candidates.Count; i++)
            {
                for (int j = i + 1; j < candidates.Count; j++)
                {
                    var d = candidates[i].Origin.DistanceTo(candidates[j].Origin);
                    if (d > maxD)
                    {
                        maxD = d;
                        c0 = candidates[i];
                        c1 = candidates[j];
                    }
                }
            }

            if (c0 == null || c1 == null)
            {
                return false;
            }

            return true;
        }

        // Computes minimal rotation (axis and angle) that rotates vector 'fromVec' onto 'toVec'.
        // Returns true if a rotation should occur; axisDir is a unit vector; angle in radians.
        private bool TryComputeRotation(XYZ fromVec, XYZ toVec, out XYZ axisDir, out double angle)
        {
            axisDir = null;
            angle = 0.0;

            double fromLen = fromVec.GetLength();
            double toLen = toVec.GetLength();
            if (fromLen < 1e-9 || toLen < 1e-9)
            {
                return false;
            }

            var u = fromVec.Divide(fromLen);
            var v = toVec.Divide(toLen);

            double dot = u.DotProduct(v);
            // Clamp for numerical stability
            dot = Math.Max(-1.0, Math.Min(1.0, dot));
            // Math.Acos returns NaN for inputs outside -1 to 1, which rounding could otherwise
            // produce; the resulting angle lies between 0 and pi.
            angle = Math.Acos(dot);

            // The cross product's length equals the sine of the angle between the unit vectors,
            // and its direction gives the axis about which a positive rotation by angle turns u
            // onto v.
            XYZ cross = u.CrossProduct(v);
            double crossLen = cross.GetLength();

            if (crossLen < 1e-9)
            {
                // Vectors are parallel or anti-parallel
                if (dot > 0.999999)
                {
                    // Already aligned
                    axisDir = XYZ.BasisZ; // axis doesn't matter; angle is zero
                    angle = 0.0;
                    return true;
                }
                else
                {
                    // Opposite directions: choose any axis perpendicular to u
                    var perp = u.CrossProduct(XYZ.BasisZ);
                    if (perp.GetLength() < 1e-9)
                    {
                        // BasisX is used when u lies along the Z axis, where the cross product
                        // with BasisZ vanishes.
                        perp = u.CrossProduct(XYZ.BasisX);
                        if (perp.GetLength() < 1e-9)
                        {
                            return false;
                        }
                    }
                    axisDir = perp.Normalize();
                    angle = Math.PI;
                    return true;
                }
            }

            // Normalized axis
            axisDir = cross.Divide(crossLen);
            return true;
        }

        private Face GetFlorFace(Element element)
        {
            Options geomOptions = new Options
            {
                ComputeReferences = true,
                DetailLevel = ViewDetailLevel.Fine
            };
            GeometryElement geomElement = element.get_Geometry(geomOptions);

            if (geomElement == null)
            {
                return null;
            }

            // Retrieve both direct solids and solids from geometry instances.
            List<Solid> solids = new List<Solid>();
            foreach (var geomObj in geomElement)
            {
                if (geomObj is Solid directSolid)
                {
                    solids.Add(directSolid);
                }
                else if (geomObj is GeometryInstance instance)
                {
                    solids.AddRange(GetSolidsFromGeometryInstance(instance));
                }
            }

            if (!solids.Any())
            {
                return null;   // Exit if no solids found.
            }

            // Flatten the faces from all valid solids.
            List<Face> faces = solids.SelectMany(solid => GetGeometryInfo(solid)).ToList();
            if (!faces.Any())
            {
                return null;
            }

            // The largest face across all solids is returned; for a slab this is normally a top or
            // bottom face rather than an edge face.
            return faces.OrderByDescending(f => f.Area).FirstOrDefault();
        }

        private List<Line> GetLinesFromFace(Face face)
        {
            var outline = new List<Line>();
            var edges = face.GetEdgesAsCurveLoops();
            foreach (CurveLoop curveLoop in edges)
            {
                foreach (Curve curve in curveLoop)
                {
                    if (!(curve is Arc) && curve is Line)
                    {
                        outline.Add(curve as Line);
                    }
                }
            }
            return outline;
        }

        /// <summary>
        /// Retrieves solid objects from a GeometryInstance.
        /// </summary>
        private List<Solid> GetSolidsFromGeometryInstance(GeometryInstance inputGeometryInstance)
        {
            List<Solid> solids = new List<Solid>();
            // GetInstanceGeometry returns the instance's geometry already placed in model
            // coordinates, and nested instances are unpacked recursively.
            foreach (GeometryObject geomObj in inputGeometryInstance.GetInstanceGeometry())
            {
                if (geomObj is Solid solid)
                {
                    solids.Add(solid);
                }
                else if (geomObj is GeometryInstance nestedInstance)
                {
                    solids.AddRange(GetSolidsFromGeometryInstance(nestedInstance));
                }
            }
            return solids;
        }

        private List<Face> GetGeometryInfo(Solid solid)
        {

            List<Face> results = new List<Face>();
            // Each item of the face array is cast to Face so that the caller can flatten the faces
            // of all solids into one list.
            foreach (var item in solid.Faces)
            {
                results.Add((Face)item);
            }
            return results;
        }
    }
}
