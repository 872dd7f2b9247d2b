/*
 * Lets the user repeatedly pick a source element and a set of targets, then turns each target
 * about a vertical axis through its own reference point so that its plan direction lines up with
 * the source's. The selection helper supplies the elements, and getVectorAndOrigin derives a
 * direction and a pivot for each one. getRotationAngleByTwoVectors gives the signed turn, and each
 * target is rotated together with every element reachable through its connectors plus the hangers
 * found by a shared utility. All rounds run in one transaction group: a committed round is
 * assimilated, and the loop ends when either pick returns null.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ObroLix.HELPERS;
using BradeLia.Logging;
using BradeLia.Maths;
using BradeLia.Revit.Application;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Utilities;
using Revit_Core.Commands;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProductivityTools_Revit.MatchRotation
{
    /// <summary>
    /// Command object whose GetResult drives one run of the tool; it keeps the UI application, the
    /// active UI document and that document's Document for the whole run.
    /// </summary>
    internal class MatchRotation : IGetsRevitResult
    {
        private UIApplication UIApp { get; }
        private UIDocument UIDoc { get; }
        private Document Doc { get; }

        public MatchRotation(UIApplication uiApp, UIDocument uiDoc)
        {
            UIApp = uiApp;
            UIDoc = uiDoc;
            Doc = UIDoc.Document;
        }

        public Result GetResult()
        {
            return runMatchRotation();
        }

        private Result runMatchRotation()
        {
            // The warning suppression is disposed when the pick loop exits, so normal warnings
            // come back once the user leaves the tool; Succeeded is returned even when rounds
            // failed or were cancelled.
            using (UIApp.SuppressDuplicateValueWarning())
            {
                MatchElementsRotation();
            }

            return Result.Succeeded;
        }

        private void MatchElementsRotation()
        {
            // Assimilate closes the group, which is why the group is started again at the top of
            // each round; each committed round becomes a single undo entry named Match Rotation.
            using (TransactionGroup tg = new TransactionGroup(Doc, "Match Rotation"))
            {
                // Disposing the selection mode clears the selection and resets the source
                // highlight on every way out of the loop, including both breaks.
                using (MatchRotationSelectionMode select = new MatchRotationSelectionMode(UIDoc))
                {
                    while (true)
                    {
                        if (tg.GetStatus() != TransactionStatus.Started)
                        {
                            tg.Start();
                        }
                        // A null source ends the loop at once, and so does a null target list
                        // below.
                        Element sourceElement = select.SelectElement();
                        if (sourceElement == null)
                        {
                            break;
                        }

                        List<Element> elementsForRotation = select.SelectElementsForRotation();
                        if (elementsForRotation == null)
                        {
                            break;
                        }

                        // Only a committed transaction is assimilated; on any other status the
                        // group stays started and the next round reuses it without starting it
                        // again.
                        if (matchRotation(sourceElement, elementsForRotation) == TransactionStatus.Committed)
                        {
                            tg.Assimilate();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns Error without opening a transaction when the source direction can't be read;
        /// otherwise it returns whatever WrapInTransaction reports. Targets whose direction can't
        /// be read are skipped inside the transaction.
        /// </summary>
        private TransactionStatus matchRotation(Element sourceElement, List<Element> elementsForRotation)
        {
            TransactionStatus result;
            // Only the source's direction is used; its pivot point is ignored.
            XYZ sourceVector = getVectorAndOrigin(sourceElement)?.Item1;
            if (sourceVector == null)
            {
                Log.Instance.Info(string.Format("Productivity Tool [Match Rotation]: Get source vector error. ElementId: {0}", sourceElement.Id));
                return TransactionStatus.Error;
            }
            result = Doc.WrapInTransaction(() =>
            {
                foreach (Element element in elementsForRotation)
                {
                    (XYZ vector, XYZ origin)? vectorAndOrigin = getVectorAndOrigin(element);
                    if (vectorAndOrigin != null)
                    {
                        // A unit-length vertical line through the target's own pivot, so each
                        // target turns in place rather than about the source.
                        Line axis = Line.CreateBound(vectorAndOrigin?.origin, vectorAndOrigin?.origin + XYZ.BasisZ);
                        double angle = getRotationAngleByTwoVectors(sourceVector, vectorAndOrigin?.vector, axis);
                        // Turns smaller than 1e-6 radians count as already aligned, so neither the
                        // connector search nor the rotation runs.
                        if (!ScalarMath.IsAlmostEqualTo(angle, 0, 0.000001))
                        {
                            // The whole connected run and its hangers are rotated as one set about
                            // the same axis, so they keep their positions relative to the target.
                            var connectedElementsId = findAllConnectedElementIds(element);
                            ElementTransformUtils.RotateElements(Doc, connectedElementsId, axis, angle);
                        }
                    }
                }
            }, "Match Rotation");
            // Logs True only for a committed transaction, followed by every target id, including
            // targets that were skipped.
            Log.Instance.Info(string.Format("Productivity Tool [Match Rotation]: Result: {0} ", result == TransactionStatus.Committed) + "ElementIds: " + string.Join(",", elementsForRotation.Select(e => e.Id)));
            return result;
        }

        /// <summary>
        /// Tries, in order: a line location curve, a text note's base direction and anchor, a
        /// dependent 3D view's section box, a dependent section's right direction, a dependent plan
        /// view's box, and finally the element's own box in the active view. The first dependent
        /// view is used only when it isn't the element itself. Any exception, including a null
        /// bounding box being read, gives null, which callers treat as not matchable.
        /// </summary>
        private (XYZ vector, XYZ origin)? getVectorAndOrigin(Element element)
        {
            try
            {
                var allSections = element.GetDependentElements(new ElementClassFilter(typeof(ViewSection))).ToList();
                var allPlans = element.GetDependentElements(new ElementClassFilter(typeof(ViewPlan))).ToList();
                var all3Ds = element.GetDependentElements(new ElementClassFilter(typeof(View3D))).ToList();

                var curveLine = ElementLocation.GetLocationCurveLine(element);
                if (curveLine != null)
                {
                    // The direction is end minus start, so its length is the line's length; only
                    // its direction matters, because the angle is computed from normalized dot and
                    // cross products.
                    return (curveLine.GetEndPoint(1) - curveLine.GetEndPoint(0), curveLine.Origin);
                }
                else if (element is TextNote textNote)
                {
                    return (textNote.BaseDirection, textNote.Coord);
                }
                else if (all3Ds.Any() && all3Ds[0] != element.Id)
                {
                    // The longest local axis of the section box and the box centre are both mapped
                    // into model coordinates through the box transform.
                    var bbxyz = (Doc.GetElement(all3Ds[0]) as View3D).GetSectionBox();
                    return (bbxyz.Transform.OfVector(getLongestVector(bbxyz)), bbxyz.Transform.OfPoint((bbxyz.Min + bbxyz.Max) / 2));
                }
                else if (allSections.Any() && allSections[0] != element.Id)
                {
                    var bbxyz = element.get_BoundingBox(Doc.ActiveView);
                    // The view's RightDirection supplies the direction, while the pivot is the
                    // centre of the element's own box in the active view.
                    return ((Doc.GetElement(allSections[0]) as ViewSection).RightDirection, (bbxyz.Min + bbxyz.Max) / 2);
                }
                else if (allPlans.Any() && allPlans[0] != element.Id)
                {
                    var bbxyz = (Doc.GetElement(allPlans[0]) as ViewPlan).GetBoundingBoxXYZ();
                    return (bbxyz.Transform.OfVector(getLongestVector(bbxyz)), bbxyz.Transform.OfPoint((bbxyz.Min + bbxyz.Max) / 2));
                }
                else
                {
                    // For any other element, the direction is the longest axis-aligned edge of the
                    // box in model coordinates, so it always lies along X, Y or Z. For example,
                    // extents of 10 × 4 × 2 give (10, 0, 0).
                    BoundingBoxXYZ bb = element.get_BoundingBox(Doc.ActiveView);
                    return (getLongestVector(bb), (bb.Min + bb.Max) / 2);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Keeps only the largest single-axis component of the box diagonal as a vector along that
        /// axis; on ties the earlier axis wins, X before Y before Z. For example, Max − Min = (2,
        /// 5, 5) returns (0, 5, 0).
        /// </summary>
        private XYZ getLongestVector(BoundingBoxXYZ bbox)
        {
            XYZ bboxVector = bbox.Max - bbox.Min;
            XYZ x = new XYZ(bboxVector.X, 0, 0);
            XYZ y = new XYZ(0, bboxVector.Y, 0);
            XYZ z = new XYZ(0, 0, bboxVector.Z);
            XYZ longest = x;
            if (y.GetLength() > longest.GetLength())
            {
                longest = y;
            }

            // If Z wins, the direction is vertical, and the angle function returns 0 for it, so
            // such an element is left unturned.
            if (z.GetLength() > longest.GetLength())
            {
                longest = z;
            }

            return longest;
        }

        private XYZ getScopeVector(Element scopeBox)
        {
            Options options = new Options();
            var geometry = scopeBox.get_Geometry(options);
            XYZ v1 = null;
            XYZ v2 = null;
            XYZ v3 = null;
            XYZ v4 = null;

            foreach (var item in geometry)
            {
                var line = item as Line;
                var start = line.GetEndPoint(0);
                var end = line.GetEndPoint(1);
                var vec = end - start;

                if (v1 == null)
                {
                    v1 = start;
                    v2 = vec;
                }
                else
                {
                    if (start.IsAlmostEqualTo(v1) || end.IsAlmostEqualTo(v1))
                    {
                        if (end.IsAlmostEqualTo(v1))
                        {
                            vec = vec.Negate();
                        }

                        if (v3 == null)
                        {
                            v3 = vec;
                        }
                        else
                        {
                            v4 = vec;
                            if (!(v2.CrossProduct(v3).DotProduct(v4) > 0))
                            {
                                XYZ help = v4;
                                v4 = v3;
                                v3 = help;
                            }

                            break;
                        }
                    }
                }
            }

            return v3;
        }

        /// <summary>
        /// Returns the signed angle in radians, within [-π, π], that turns end onto start about the
        /// axis. The sign follows the right-hand rule about the axis direction.
        /// </summary>
        private static double getRotationAngleByTwoVectors(XYZ start, XYZ end, Line rotationAxis)
        {
            // Only the plan parts of the two directions count, since the turn is about the axis.
            XYZ axis = rotationAxis.Direction;
            start = start - axis.Multiply(start.DotProduct(axis));
            end = end - axis.Multiply(end.DotProduct(axis));
            // A vector along the axis has no plan direction, so it gives no turn.
            if (start.IsZeroLength() || end.IsZeroLength())
            {
                return 0;
            }
            // The cosine is clamped to [-1, 1] because rounding can push it just outside, which
            // would make Acos return NaN.
            double angle = Math.Acos(Math.Max(-1.0, Math.Min(1.0, start.DotProduct(end) / (start.GetLength() * end.GetLength()))));
            // For example, with start (1,0,0), end (0,1,0) and the axis +Z, the cross product is
            // (0,0,1), so the angle becomes −π/2. Turning end by −π/2 about +Z brings it to
            // (1,0,0).
            XYZ cross = start.CrossProduct(end);
            if (cross.DotProduct(axis) > 0)
            {
                angle = -angle;
            }

            return angle;
        }

        /// <summary>
        /// The element comes first, then everything reachable through its connectors. Its own
        /// hangers are added next, then the hangers of every collected element. That second pass
        /// walks the list after the first hangers were appended, so hangers attached to those
        /// hangers are collected too.
        /// </summary>
        private List<ElementId> findAllConnectedElementIds(Element element)
        {
            List<Element> connectedElements = new List<Element>();
            findConnectedElements(element, ref connectedElements);
            connectedElements.AddRange(getConnectedHangers(element));
            connectedElements.AddRange(getConnectedHangers(connectedElements));
            return connectedElements.Select(el => el.Id).ToList();
        }

        private List<Element> getConnectedHangers(Element element)
        {
            List<Element> hangers = new List<Element>();
            var hanger = ProductivityToolUtils.GetConnectedHangers(Doc, element);
            hangers.AddRange(hanger);
            return hangers;
        }

        /// <summary>
        /// Does the same lookup for each element in turn; the results are joined in list order
        /// without removing repeats.
        /// </summary>
        private List<Element> getConnectedHangers(List<Element> elements)
        {
            List<Element> hangers = new List<Element>();
            foreach (var item in elements)
            {
                var hanger = ProductivityToolUtils.GetConnectedHangers(Doc, item);
                hangers.AddRange(hanger);
            }

            return hangers;
        }

        /// <summary>
        /// Depth-first walk over connector references. Each element is added before its neighbours
        /// are visited, and neighbours already in the list are skipped, so loops in a connected
        /// network still end.
        /// </summary>
        private void findConnectedElements(Element element, ref List<Element> connectedElements)
        {
            if (!connectedElements.Any(el => el.Id == element.Id))
            {
                connectedElements.Add(element);
            }

            // An element with no connector manager ends the walk at itself.
            ConnectorManager manager = element.GetConnectorManager();
            if (manager == null)
            {
                return;
            }

            foreach (Connector conn in manager.Connectors.OfType<Connector>())
            {
                foreach (Connector refConnector in conn.AllRefs.OfType<Connector>())
                {
                    if (!connectedElements.Any(el => el.Id == refConnector.Owner.Id))
                    {
                        findConnectedElements(refConnector.Owner, ref connectedElements);
                    }
                }
            }
        }
    }
}
