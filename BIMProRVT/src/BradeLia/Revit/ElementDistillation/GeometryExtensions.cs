/*
 * Estimates an element's diameter, width or height from the edges of its solids, returning the raw
 * edge measure wrapped in a Length. Each method walks every solid and takes the first qualifying
 * edge within it. The break only leaves the edge loop, so a match in a later solid overwrites an
 * earlier one, and the last solid with a match wins. With no match the result is zero.
 */
using Autodesk.Revit.DB;
using Elements;
using BradeLia.Maths.Units;
using BradeLia.Revit.Utilities;
using System;

namespace BradeLia.Revit.ElementDistillation
{
    internal static class GeometryExtensions
    {
        internal static Length GetDiameterByMesh(this Element element)
        {
            double diameter = 0;
            foreach (Solid solid in ObroLix.HELPERS.GeometryUtils_4_4_2_2.GetSolids(element))
            {
                foreach (Edge edge in solid.Edges)
                {
                    if (edge.AsCurve() is Arc arc)
                    {
                        // The first arc edge gives the diameter as twice its radius. For example,
                        // a radius of 0.25 gives 0.5.
                        diameter = arc.Radius * 2;
                        break;
                    }
                }
            }

            return new Length(diameter);
        }

        internal static Length GetWidthByMesh(this Element element)
        {
            double width = 0;
            foreach (Solid solid in ObroLix.HELPERS.GeometryUtils_4_4_2_2.GetSolids(element))
            {
                foreach (Edge edge in solid.Edges)
                {
                    if (edge.AsCurve() is Line line)
                    {
                        // Width takes the first edge lying flat, skipping any edge whose direction
                        // has a Z part above 1e-9.
                        if (Math.Abs(line.Direction.Z) > 0.000000001)
                        {
                            continue;
                        }

                        width = line.Length;
                        break;
                    }
                }
            }

            return new Length(width);
        }

        internal static Length GetHeightByMesh(this Element element)
        {
            double height = 0;
            foreach (Solid solid in ObroLix.HELPERS.GeometryUtils_4_4_2_2.GetSolids(element))
            {
                foreach (Edge edge in solid.Edges)
                {
                    if (edge.AsCurve() is Line line)
                    {
                        // Height uses the opposite test. The first edge with any Z part above the
                        // tolerance counts, so a sloped edge qualifies, and its full length is
                        // used rather than its vertical rise.
                        if (Math.Abs(line.Direction.Z) <= 0.000000001)
                        {
                            continue;
                        }

                        height = line.Length;
                        break;
                    }
                }
            }

            return new Length(height);
        }
    }
}
