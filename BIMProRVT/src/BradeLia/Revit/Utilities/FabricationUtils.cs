/*
 * Extension methods that give the lowest elevation of straight fabrication parts at the point
 * nearest a given location. That elevation is the projected centerline height minus a section
 * radius read from edge geometry and minus the insulation thickness. The list version takes the
 * minimum of the per-part results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
// ReSharper disable UnusedMember.Global

namespace BradeLia.Revit.Utilities
{
    internal static class FabricationUtils
    {
        /// <summary>
        /// Returned for parts that are not straight lines, and used as the upper cap on every
        /// per-part result.
        /// </summary>
        public const double LowestAcceptableElevation = 1000000;
        internal static double GetLowestElevationAtPoint(this List<FabricationPart> fabParts, XYZ point)
        {
            // Enumerable.Min throws on an empty list.
            return fabParts.Min(x => GetLowestElevationAtPoint(x, point));
        }

        internal static double GetLowestElevationAtPoint(this FabricationPart fabPart, XYZ point)
        {
            // Parts without a straight location line return the cap value, so they never pull the
            // list minimum below a real result.
            if (!((fabPart.Location as LocationCurve)?.Curve is Line line)) return LowestAcceptableElevation;
            var projPt = line.Project(point).XYZPoint;
            var thickness = fabPart.InsulationThickness;
            var radius = 0.0;
            var solids = ObroLix.HELPERS.GeometryUtils_4_4_2_2.GetSolids(fabPart);
            foreach (var solid in solids)
            {
                foreach (var obj in solid.Edges)
                {
                    // The radius comes from the first arc edge, or else half the length of the
                    // first line edge whose direction has a positive Z component. The break leaves
                    // only the edge loop, so a later solid with a matching edge overwrites the
                    // radius.
                    var curve = ((Edge)obj).AsCurve();
                    if (curve is Arc circle)
                    {
                        radius = circle.Radius;
                        break;
                    }

                    if (!(curve is Line myLine) || !(myLine.Direction.Z > 1.0E-09)) continue;
                    radius = myLine.Length / 2;
                    break;
                }
            }
            // For example, projected Z 10, radius 0.25 and insulation 0.1 give 9.65, provided that
            // is below the cap.
            return Math.Min(projPt.Z - radius - thickness, LowestAcceptableElevation);
        }
    }
}
