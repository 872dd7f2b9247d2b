/*
 * Runs an interactive loop that moves one straight element so its location line meets or lines up
 * with another's. Each pass picks a base element and then a second element through
 * AlignBranchSelectionMode. alignElements then moves the second element, in its own transaction,
 * by the vector that getVector computes. Committed moves are assimilated into a transaction group,
 * which is restarted for the next pair, and the loop ends when either pick yields nothing.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using BradeLia.Logging;
using BradeLia.Revit.Application;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Utilities;
using Revit_Core.Commands;
using System;
using System.Linq;

namespace ProductivityTools_Revit.AlignBranch
{
    class AlignBranch : IGetsRevitResult
    {
        private UIApplication UIApp { get; }
        private UIDocument UIDoc { get; }
        private Document Doc { get; }

        public AlignBranch(UIApplication uiApp, UIDocument uiDoc)
        {
            UIApp = uiApp;
            UIDoc = uiDoc;
            Doc = UIDoc.Document;
        }

        public Result GetResult()
        {
            return runAlignBranch();
        }

        private Result runAlignBranch()
        {
            // The suppression object stays alive for the whole pick loop and is disposed when the
            // loop ends.
            using (WarningSuppressions.SuppressDuplicateValueWarning(UIApp))
            {
                AlignBranchItems();
            }
            // Succeeded is returned whether moves were made or the first pick was cancelled.
            return Result.Succeeded;
        }

        private void AlignBranchItems()
        {
            using (TransactionGroup tg = new TransactionGroup(Doc, "Align Branch"))
            {
                using (AlignBranchSelectionMode selectionMode = new AlignBranchSelectionMode(UIDoc))
                {
                    while (true)
                    {
                        // Assimilate leaves the group no longer started, so it is restarted here
                        // for the next pair; after an uncommitted move it is still started and is
                        // left as is.
                        if (tg.GetStatus() != TransactionStatus.Started)
                        {
                            tg.Start();
                        }

                        (Element firstElement, XYZ p)? firstElementData = selectionMode.SelectFirtsElement();
                        if (!firstElementData.HasValue)
                        {
                            break;
                        }

                        Element secondElement = selectionMode.SelectSecondElement(firstElementData.Value.firstElement.Id);
                        if (secondElement == null)
                        {
                            break;
                        }

                        var result = alignElements(firstElementData.Value.firstElement, secondElement);
                        if (result == TransactionStatus.Committed)
                        {
                            // Merges the committed move into a single Align Branch entry for this
                            // pair.
                            tg.Assimilate();
                            continue;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns Error without opening a transaction when no vector is available; otherwise it
        /// returns the move's transaction status, which is also logged with both element ids.
        /// </summary>
        private TransactionStatus alignElements(Element firstElement, Element secondElement)
        {
            XYZ movementVector = getVector(firstElement.GetLocationCurveLine(), secondElement.GetLocationCurveLine());

            if (movementVector == null)
            {
                return TransactionStatus.Error;
            }

            var result = TransactionUtils.WrapInTransaction(Doc, () =>
            {
                ElementTransformUtils.MoveElement(Doc, secondElement.Id, movementVector);
            },
            "Align Branch");

            Log.Instance.Info(
                $"Productivity Tool [Align Branch]: Result: {result == TransactionStatus.Committed} " +
                $"Alignment base on element: {firstElement.Id} " +
                $"Element for alignment: {secondElement.Id} ");

            return result;
        }

        /// <summary>
        /// Builds the translation that brings the second line onto the first. For parallel lines it
        /// is the offset between them; otherwise it is the gap between the closest points of the
        /// two infinite lines, cut down to its single largest axis component.
        /// </summary>
        private XYZ getVector(Line firstElementLine, Line secondElementLine)
        {
            var p1 = firstElementLine.GetEndPoint(0);
            var p2 = firstElementLine.GetEndPoint(1);

            var p3 = secondElementLine.GetEndPoint(0);
            var p4 = secondElementLine.GetEndPoint(1);

            var line1Direction = p2 - p1;
            var line2Direction = p4 - p3;

            // Check if the lines are parallel
            if (line1Direction.IsAlmostEqualTo(line2Direction.Normalize()) || line1Direction.IsAlmostEqualTo(-line2Direction.Normalize()))
            {
                // Removes from p1 - p3 its part along the second line, leaving the perpendicular
                // offset. Example: first line (0,0,0)-(1,0,0), second (0,2,0)-(3,2,0): p1 - p3 =
                // (0,-2,0) and its projection is zero, so the move is (0,-2,0) and the second line
                // lands on y = 0.
                XYZ diagonal = p1 - p3;
                XYZ dir = line2Direction.Normalize() * diagonal.DotProduct(line2Direction.Normalize());
                return diagonal - dir;
            }

            // Compute the dot products of the two lines' direction vectors
            var w0 = p1 - p3;
            var aG = line1Direction.DotProduct(line1Direction);
            var bG = line1Direction.DotProduct(line2Direction);
            var cG = line2Direction.DotProduct(line2Direction);
            var dG = line1Direction.DotProduct(w0);
            var eG = line2Direction.DotProduct(w0);

            // Zero exactly when the directions are parallel; the 1e-6 cutoff on this product of
            // squared lengths also catches near-parallel pairs that reach this point.
            var denominator = aG * cG - bG * bG;
            if (Math.Abs(denominator) < 0.000001)
            {
                // The lines are close to parallel or collinear, use a fallback method
                XYZ diagonal = p1 - p3;
                XYZ dir = line2Direction.Normalize() * diagonal.DotProduct(line2Direction.Normalize());
                return diagonal - dir;
            }


            // Compute the line parameters of the closest points
            var t1 = (bG * eG - cG * dG) / denominator;
            var t2 = (aG * eG - bG * dG) / denominator;

            // Compute the closest points
            var intersectionPoint1 = p1 + t1 * line1Direction;
            var intersectionPoint2 = p3 + t2 * line2Direction;

            var differenceVector = intersectionPoint1 - intersectionPoint2;

            // Only the axis with the largest gap is kept, so the element moves along one global
            // axis. In the example the difference (0,0,-5) becomes a move of 5 straight down. Ties
            // go to X first, then Y.
            double xDifference = Math.Abs(differenceVector.X);
            double yDifference = Math.Abs(differenceVector.Y);
            double zDifference = Math.Abs(differenceVector.Z);

            double diffMax = Math.Max(Math.Max(xDifference, yDifference), zDifference);

            // Determine which component has the biggest difference
            if (diffMax == xDifference)
            {
                // The X component has the biggest difference
                return new XYZ(differenceVector.X, 0, 0);
            }
            else if (diffMax == yDifference)
            {
                // The Y component has the biggest difference
                return new XYZ(0, differenceVector.Y, 0);
            }
            else
            {
                // The Z component has the biggest difference
                return new XYZ(0, 0, differenceVector.Z);
            }
        }
    }
}
