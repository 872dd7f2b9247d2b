/*
 * Provides geometry helpers for Revit elements: merging and enlarging bounding boxes, finding
 * element and fitting centers, sampling surface coordinates, snapping a coordinate to the nearest
 * face, line or point, and extruding a rectangular prism. Most lookups read geometry through
 * GetGeometryObjects, which flattens geometry instances one level. GetSolids, GetLines, GetPoints
 * and GetMeshes filter that list lazily, and GetFaceByCoord and GetPointByCoord pick the nearest
 * match. Fitting centers come from crossing lines built along connector axes or end-face normals,
 * falling back to a bounding-box center or a face origin. A nested Point class adds
 * tolerance-based vector math and XY-plane segment and polygon tests that share the static
 * Fuzzyzero.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Fabrication;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using BradeLia.Common.Enumerations;
using BradeLia.Logging;
using BradeLia.Maths.Vectors;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.VectorMath;
using BradeLia.Maths.Units;
using BradeLia.Revit;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Point = ObroLix.HELPERS.GeometryUtils_4_4_2_2.Point;


namespace ObroLix.HELPERS
{
    using Elements = global::Elements;
    internal static class GeometryUtils_4_4_2_2
    {
        #region Declarations
        /// <summary>
        /// Resolves each member id through the assembly's document and merges the members' boxes
        /// with GetElementsBBox. The result therefore spans the members rather than the assembly
        /// instance's own box, and a member that is itself an assembly is expanded the same way.
        /// </summary>
        public static BoundingBoxXYZ GetAssemblyElementsBBox(this AssemblyInstance assembly)
        {
            List<Element> elements = new List<Element>();
            foreach (var assId in assembly.GetMemberIds())
            {
                var element = assembly.Document.GetElement(assId);
                elements.Add(element);
            }
            return GetElementsBBox(elements);
        }
        /// <summary>
        /// Returns the midpoint of Min and Max, e.g. Min (0,0,0) and Max (4,2,6) give (2,1,3). Only
        /// Min and Max are used; the box's Transform is not applied. A null box throws inside the
        /// try, is logged and gives null, so callers must handle a null center.
        /// </summary>
        public static XYZ GetBBoxCenter(this BoundingBoxXYZ bBox)
        {
            try
            {
                return bBox.Min.Add(bBox.Max).Divide(2.0);
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
            return null;
        }
        /// <summary>
        /// Returns a representative point of the element, choosing the route by formType rather
        /// than by the element's runtime type; null comes back when no route applies.
        /// </summary>
        public static XYZ GetCenter(this Element element, FormType formType)
        {
            // Fabrication parts take the Coord of the geometry Point picked by GetFittingCenter.
            // Other family instances take the connector-axis crossing from
            // CalculateFittingCenterCoordinate, and any other element yields null.
            XYZ _getMultiDirectionCenter()
            {
                FabricationPart fittingElement = element as FabricationPart;
                if (fittingElement == null)
                {
                    FamilyInstance fittingFamilyInstance = element as FamilyInstance;
                    if (fittingFamilyInstance == null)
                    {
                        return null;
                    }
                    return CalculateFittingCenterCoordinate(fittingFamilyInstance);
                }
                return GeometryUtils_4_4_2_2.GetFittingCenter(fittingElement)?.Coord;
            }

            BoundingBoxXYZ bBox = element.get_BoundingBox(null);
            // For form types that Elements.FormTypes.IsMultiDirection rejects, the bounding-box
            // center comes first. Without a model box the location curve is tried, then the
            // location point, and an element with neither yields null.
            if (!Elements.FormTypes.IsMultiDirection(formType))
            {
                if (bBox == null)
                {
                    LocationCurve elementLocationCurve = element.Location as LocationCurve;
                    if (elementLocationCurve == null)
                    {
                        LocationPoint elementLocationPoint = element.Location as LocationPoint;
                        if (elementLocationPoint == null)
                        {
                            return null;
                        }
                        return elementLocationPoint.Point;
                    }
                    // With normalized set to true, 0.5 is the middle of the curve's parameter
                    // range, so a line from (0,0,0) to (10,0,0) gives (5,0,0) whatever its raw
                    // parameters are.
                    return elementLocationCurve.Curve.Evaluate(0.5, true);
                }
                return GetBBoxCenter(bBox);
            }
            return _getMultiDirectionCenter();
        }
        public static BoundingBoxXYZ GetElementsBBox(this Document doc, IEnumerable<ElementId> elementIds)
        {
            return GetElementsBBox(Selections.GetElements(doc, elementIds, false));
        }
        /// <summary>
        /// Builds one box per element and merges them with MergeBBoxes. Assemblies contribute their
        /// members' boxes through GetAssemblyElementsBBox, and other elements contribute their
        /// model box. Elements without a box add nothing, and an input with no usable box gives the
        /// inverted box described at MergeBBoxes.
        /// </summary>
        public static BoundingBoxXYZ GetElementsBBox(this IEnumerable<Element> elements)
        {
            List<BoundingBoxXYZ> list = new List<BoundingBoxXYZ>();
            foreach (Element item in elements)
            {
                // Elements whose category id is -2000500 are left out of the extent; elements
                // without a category are kept.
                if (item.Category == null || item.Category.Id.GetValue_Integer() != -2000500)
                {
                    BoundingBoxXYZ boundingBoxXYZ = null;
                    AssemblyInstance assembly = item as AssemblyInstance;
                    if (assembly != null)
                    {
                        boundingBoxXYZ = assembly.GetAssemblyElementsBBox();
                    }
                    else
                    {
                        boundingBoxXYZ = item.get_BoundingBox(null);
                    }
                    if (boundingBoxXYZ != null)
                    {
                        list.Add(boundingBoxXYZ);
                    }
                }
            }
            return MergeBBoxes(list);
        }
        /// <summary>
        /// Same filtering and merging as the overload above, except that non-assembly elements use
        /// their box in the given view. Assemblies still use the model boxes of their members, so
        /// the view has no effect on them.
        /// </summary>
        public static BoundingBoxXYZ GetElementsBBox(IEnumerable<Element> elements, View view)
        {
            List<BoundingBoxXYZ> list = new List<BoundingBoxXYZ>();
            foreach (Element item in elements)
            {
                if (item.Category == null || item.Category.Id.GetValue_Integer() != -2000500)
                {
                    BoundingBoxXYZ boundingBoxXYZ = null;
                    AssemblyInstance assembly = item as AssemblyInstance;
                    if (assembly != null)
                    {
                        boundingBoxXYZ = assembly.GetAssemblyElementsBBox();
                    }
                    else
                    {
                        boundingBoxXYZ = item.get_BoundingBox(view);
                    }
                    // Null view boxes are added here too; MergeBBoxes skips null entries, so the
                    // result matches the overload that filters them first.
                    list.Add(boundingBoxXYZ);
                }
            }
            return MergeBBoxes(list);
        }
        /// <summary>
        /// Merges the model boxes of every instance element that is not owned by a view, so
        /// view-owned elements do not widen the extent. The category and assembly rules of
        /// GetElementsBBox still apply.
        /// </summary>
        public static BoundingBoxXYZ GetModelBBox(Document doc)
        {
            return new FilteredElementCollector(doc)
                .WhereElementIsNotElementType()
                .WhereElementIsViewIndependent()
                .ToList()
                .GetElementsBBox();
        }
        /// <summary>
        /// Reads the distance from the Length value under LengthUnits.DecimalFeet and enlarges the
        /// element's model box with the double overload. An element without a model box passes null
        /// on, and the double overload then throws when it reads Min.
        /// </summary>
        public static BoundingBoxXYZ GetEnlargedBBox(this Element source, Length enlargeDistance)
        {
            return source.get_BoundingBox(null).GetEnlargedBBox(enlargeDistance[LengthUnits.DecimalFeet]);
        }
        /// <summary>
        /// Moves each face of the box outward by half the distance, so every axis grows by the full
        /// distance. Example: Min (0,0,0), Max (2,2,2) and a distance of 1 give Min
        /// (-0.5,-0.5,-0.5) and Max (2.5,2.5,2.5). A negative distance shrinks the box. The new box
        /// carries only Min and Max, not the source Transform.
        /// </summary>
        public static BoundingBoxXYZ GetEnlargedBBox(this BoundingBoxXYZ source, double enlargeDistance)
        {
            return new BoundingBoxXYZ()
            {
                Min = new XYZ(source.Min.X - 0.5 * enlargeDistance, source.Min.Y - 0.5 * enlargeDistance, source.Min.Z - 0.5 * enlargeDistance),
                Max = new XYZ(source.Max.X + 0.5 * enlargeDistance, source.Max.Y + 0.5 * enlargeDistance, source.Max.Z + 0.5 * enlargeDistance)
            };
        }
        /// <summary>
        /// Takes the componentwise minimum of all Min corners and the maximum of all Max corners,
        /// skipping null boxes. Example: Min (0,0,0)-Max (1,1,1) and Min (2,-1,0)-Max (3,0,4) give
        /// Min (0,-1,0) and Max (3,1,4).
        /// </summary>
        public static BoundingBoxXYZ MergeBBoxes(this IEnumerable<BoundingBoxXYZ> bBoxes)
        {
            // The seeds are 1e7 and -1e7, so an empty or all-null input returns Min (1e7,1e7,1e7)
            // above Max (-1e7,-1e7,-1e7); callers can detect that inverted box.
            double minX = 1e7;
            double minY = 1e7;
            double minZ = 1e7;
            double maxX = -1e7;
            double maxY = -1e7;
            double maxZ = -1e7;
            foreach (var bBox in bBoxes)
            {
                if (bBox != null)
                {
                    if (bBox.Min.X < minX) minX = bBox.Min.X;
                    if (bBox.Min.Y < minY) minY = bBox.Min.Y;
                    if (bBox.Min.Z < minZ) minZ = bBox.Min.Z;
                    if (bBox.Max.X > maxX) maxX = bBox.Max.X;
                    if (bBox.Max.Y > maxY) maxY = bBox.Max.Y;
                    if (bBox.Max.Z > maxZ) maxZ = bBox.Max.Z;
                }
            }
            return new BoundingBoxXYZ()
            {
                Min = new XYZ(minX, minY, minZ),
                Max = new XYZ(maxX, maxY, maxZ)
            };
        }
        #endregion
        #region XYZ Read/Retrieve



        /// <summary>
        /// Mutable 3D vector with public fields, used for tolerance-based vector math and XY-plane
        /// segment and polygon tests without Revit's XYZ. Operators return new instances, while
        /// Normalize changes the instance in place. Equality compares components within Fuzzyzero.
        /// </summary>
        internal class Point
        {
            public double X, Y, Z;

            public Point(double x = 0.0, double y = 0.0, double z = 0.0) { X = x; Y = y; Z = z; }
            public Point(Point duplicate)
            {
                X = duplicate.X;
                Y = duplicate.Y;
                Z = duplicate.Z;
            }
            #region ToString
            /// <summary>
            /// Formats with sixteen fixed decimals in a parenthesised, comma-space layout that
            /// TryParse matches. Example: (1, 2, 3) becomes "(1.0000000000000000,
            /// 2.0000000000000000, 3.0000000000000000)".
            /// </summary>
            public override string ToString() => '(' + X.ToString("0.0000000000000000") + ", " + Y.ToString("0.0000000000000000") + ", " + Z.ToString("0.0000000000000000") + ')';
            #endregion
            #region Operators
            //UNARY OPERATORS
            public static Point operator -(Point p) => new Point(-p.X, -p.Y, -p.Z);

            //BINARY OPERATORS
            public static Point operator -(Point p1, Point p2) => new Point(p1.X - p2.X, p1.Y - p2.Y, p1.Z - p2.Z);
            public static Point operator +(Point p1, Point p2) => new Point(p1.X + p2.X, p1.Y + p2.Y, p1.Z + p2.Z);
            /// <summary>
            /// A factor of exactly zero returns a fresh zero point, and any other factor scales
            /// each component. The reversed operator below forwards here, so 2 * p and p * 2 agree.
            /// </summary>
            public static Point operator *(Point p, double r) =>
                 r == 0.0 ? new Point(0.0, 0.0, 0.0) : new Point(p.X * r, p.Y * r, p.Z * r);
            /// <summary>
            /// Only an exact zero divisor throws DivideByZeroException; a tiny nonzero divisor
            /// still divides.
            /// </summary>
            public static Point operator /(Point p, double r)
            {
                if (r != 0.0) return new Point(p.X / r, p.Y / r, p.Z / r);
                throw new DivideByZeroException();
            }
            public static Point operator *(double r, Point p) => p * r;
            #endregion
            #region Parse
            /// <summary>
            /// Each component must consist of digits and dots only, separated by a comma and one
            /// space inside parentheses. The match is not anchored, so surrounding text is allowed
            /// and the first matching triple is used.
            /// </summary>
            private static string _parsePattern = @"\((?<x>[0-9\.]+?), (?<y>[0-9\.]+?), (?<z>[0-9\.]+?)\)";
            private static Regex _parseRegex = new Regex(_parsePattern);
            /// <summary>
            /// Returns false with a null result for blank input, a failed match, or a component
            /// that double.TryParse rejects; "1.2.3", for example, matches the pattern but fails
            /// conversion. A sign or exponent in a component stops the pattern from matching. On
            /// success the three values build a new Point.
            /// </summary>
            public static bool TryParse(string s, out Point result)
            {
                if (string.IsNullOrWhiteSpace(s))
                {
                    result = null;
                    return false;
                }
                var m = _parseRegex.Match(s);
                if (!m.Success)
                {
                    result = null;
                    return false;
                }
                var finalX = double.TryParse(m.Groups["x"].Value, out double x);
                var finalY = double.TryParse(m.Groups["y"].Value, out double y);
                var finalZ = double.TryParse(m.Groups["z"].Value, out double z);
                if (!(finalX && finalY && finalZ))
                {
                    result = null;
                    return false;
                }
                result = new Point(x, y, z);
                return true;
            }
            #endregion
            #region Vector analysis

            /// <summary>
            /// Standard right-handed cross product, written with the middle term negated. (1,0,0)
            /// crossed with (0,1,0) gives (0,0,1), and swapping the operands gives (0,0,-1).
            /// </summary>
            public Point CrossProd(Point p)
            {
                return new Point(Y * p.Z - p.Y * Z, (X * p.Z - p.X * Z) * -1, X * p.Y - p.X * Y);
            }

            /// <summary>
            /// Normalizes the direction from point to this and the line vector, then tests whether
            /// they are parallel or antiparallel with a fixed componentwise tolerance of 1e-5.
            /// Example: this (2,0,0), point (0,0,0) and line (-5,0,0) normalize to (1,0,0) and
            /// (-1,0,0), and the negated match returns true.
            /// </summary>
            public bool IsOnLine(Point point, Point line)
            {
                Point Point1 = (this - point);
                Point1.Normalize();
                // Normalize changes the caller's line object in place, so the argument comes back
                // as a unit vector. IsBetweenPoints passes a fresh difference, so its own inputs
                // are untouched.
                line.Normalize();
                if (Point1.AlmostEquals(line, 1e-5) || Point1.AlmostEquals(-line, 1e-5)) return true;
                return false;
            }
            #endregion
            /// <summary>
            /// Shared tolerance for Equals, IsZero, IsColinear, IsBetweenPoints, Sort,
            /// ArcTangent_2D and IsPointAlmostInExtents. It is a writable static field, so
            /// assigning it changes all of these at once. The explicit 1e-5 arguments passed to
            /// AlmostEquals do not follow it.
            /// </summary>
            static public double Fuzzyzero = 0.00001;
            #region Intersection

            /// <summary>
            /// Tests segments a-b and c-d in the XY plane, with Z dropped from the direction
            /// vectors. Example: a (0,0), b (2,0), c (1,-1) and d (1,1) give cross products 2, 2
            /// and 4, so both ratios are 0.5, the intersection is (1,0) and the result is true. The
            /// ratio tests are strict, so a crossing exactly at an endpoint counts only through
            /// includeEndpoints.
            /// </summary>
            public static bool Intersects(Point a, Point b, Point c, Point d, out Point intersection, bool includeEndpoints = false)
            {
                // An endpoint lying on the other segment, or coinciding with one of its ends, is
                // returned as the intersection before any cross products are taken; c and d are
                // tried before a and b. IsBetweenPoints works in 3D, so differing Z values prevent
                // these matches.
                if (includeEndpoints)
                {
                    if (c.IsBetweenPoints(a, b) || c.AlmostEquals(a, 1e-5) || c.AlmostEquals(b, 1e-5))
                    {
                        intersection = c;
                        return true;
                    }
                    if (d.IsBetweenPoints(a, b) || d.AlmostEquals(a, 1e-5) || d.AlmostEquals(b, 1e-5))
                    {
                        intersection = d;
                        return true;
                    }
                    if (a.IsBetweenPoints(c, d) || a.AlmostEquals(c, 1e-5) || a.AlmostEquals(d, 1e-5))
                    {
                        intersection = a;
                        return true;
                    }
                    if (b.IsBetweenPoints(c, d) || b.AlmostEquals(c, 1e-5) || b.AlmostEquals(d, 1e-5))
                    {
                        intersection = b;
                        return true;
                    }
                }

                // Because ab carries a Z of 0, the intersection computed as a + ratio * ab keeps
                // a's Z.
                Point cap = new Point(c.X - a.X, c.Y - a.Y, 0.0);
                Point ab = new Point(b.X - a.X, b.Y - a.Y, 0.0);
                Point dc = new Point(d.X - c.X, d.Y - c.Y, 0.0);

                // Calc the cross prods
                double cap_cross_ab = (cap.X * ab.Y) - (cap.Y * ab.X);
                double cap_cross_dc = (cap.X * dc.Y) - (cap.Y * dc.X);
                double ab_cross_dc = (ab.X * dc.Y) - (ab.Y * dc.X);

                // The product is compared with exact zero, and zero means c lies on the infinite
                // line through a and b; the out value is then the origin.
                if (cap_cross_ab == 0.0)
                {
                    //treat as no intersection. (actually the lines are colinear)
                    intersection = new Point();
                    return false;
                }

                // This is also an exact-zero test, so nearly parallel segments continue to the
                // ratio checks.
                if (ab_cross_dc == 0.0)
                {
                    //treat as no intersection, the lines are parallel
                    intersection = new Point();
                    return false;
                }

                // Precalculate the reciprocal of this coefficient
                double recip = 1 / ab_cross_dc;

                // Get the ratio's along the segments a->b and p1->p2
                double ratio = cap_cross_dc * recip;//amount along a->b
                // The intersection is assigned from ratio before the range check, so a false
                // result can still carry the crossing point of the two infinite lines.
                double ratio2 = cap_cross_ab * recip;//amount along pq

                // Determine the intersection point.
                intersection = a + ratio * ab;

                // Check if the intersection is along each line segment.
                return (((ratio > 0.0) && (ratio < 1.0)) && ((ratio2 > 0.0) && (ratio2 < 1.0)));
            }
            #endregion

            #region Within
            //It sees if Point is with-in polygon (lying in 2d plane(x-y plane))(it conditions for counting the intersection 
            //number of lines made by Point given and line with all the points of polygon(each point itself)) (big when -ve odd story:then is within) 
            public static bool IsInPolygon(Point point, Point[] edges, bool includeEdgesAndCorners = false)
            {
                // The test ray runs from the point in +X past the right side of the polygon's
                // extents by their full diagonal, so it always leaves the polygon. Counting
                // crossings then gives inside on odd and outside on even.
                Tuple<Point, Point> Extents = GetExtents(edges.ToList());
                // Example: for the square (0,0), (2,0), (2,2), (0,2) and the point (1,1), Extent
                // is the diagonal 2.83 and the point lies 1 left of the maximum X, so the ray ends
                // near (4.83,1). Only edge (2,0)-(2,2) is crossed; the horizontal edges are
                // parallel to the ray. The count is 1 and the point is inside.
                double Extent = Extents.Item2.Distance(Extents.Item1);
                Point PointBeyondPolygon = point + new Point(Extent + Math.Max(0.0, Extents.Item2.X - point.X), 0.0, 0.0);
                Point b = null;
                int NumberIntersections = 0;

                Point p1, p2;
                // ects holds the ray's two ends followed by the current edge's ends, so
                // AreColinear can skip any edge lying on the ray's line.
                Point[] ects = new Point[4];
                ects[0] = point;
                ects[1] = PointBeyondPolygon;

                // Edges run between consecutive vertices, and the closing edge from the last
                // vertex back to the first is handled after the loop. A polygon is therefore
                // passed without repeating its first vertex; a repeated one only adds a
                // zero-length edge that Intersects rejects as parallel.
                for (int i = 0; i < edges.Length - 1; i++)
                {
                    p1 = edges[i];
                    p2 = edges[i + 1];
                    ects[2] = p1;
                    ects[3] = p2;
                    if (Intersects(point, PointBeyondPolygon, p1, p2, out b) &&
                        !AreColinear(ects.ToList()))
                        NumberIntersections++;
                    // With includeEdgesAndCorners, a point on any edge or within 1e-5 of a vertex
                    // returns true at once, before the crossing count is finished.
                    if (includeEdgesAndCorners)
                    {
                        if (point.IsBetweenPoints(p1, p2)
                            || point.AlmostEquals(p1, 1e-5)
                            || point.AlmostEquals(p2, 1e-5))
                            return true;
                    }
                }

                // The closing edge repeats the loop body for the last and first vertices. An empty
                // edges array fails here with an index out of range.
                p1 = edges[edges.Length - 1];
                p2 = edges[0];
                ects[2] = p1;
                ects[3] = p2;

                if (Intersects(point, PointBeyondPolygon, p1, p2, out b) &&
                    !AreColinear(ects.ToList()))
                    NumberIntersections++;
                if (includeEdgesAndCorners)
                {
                    if (point.IsBetweenPoints(p1, p2)
                        || point.AlmostEquals(p1, 1e-5)
                        || point.AlmostEquals(p2, 1e-5))
                        return true;
                }
                return (NumberIntersections % 2 == 0) ? false : true;   // Returns even - outside, odd - inside.
            }

            #endregion
            #region Colinear

            /// <summary>
            /// Compares this with unitVec by the absolute dot product, so parallel and antiparallel
            /// directions both pass; both are expected to be unit vectors. (0.6,0.8,0) and
            /// (-0.6,-0.8,0) give 1 and true, while the unnormalized (2,0,0) and (1,0,0) give 2 and
            /// false.
            /// </summary>
            public bool IsColinear(Point unitVec)
            {
                return (Math.Abs(Math.Abs(Dot(unitVec)) - 1) <= Fuzzyzero);
            }

            /// <summary>
            /// Uses the direction from the second point to the first as the reference and checks
            /// each later point's direction from the second point against it. Two or fewer points
            /// count as colinear. A later point within 1e-5 of the second point is skipped, and a
            /// null later point gives false.
            /// </summary>
            public static bool AreColinear(List<Point> lPoints)
            {
                if (lPoints.Count < 3)
                {
                    //We can't determine if points are colinear
                    return true;
                }
                Point Point1 = lPoints.First();
                Point lineP2 = lPoints[1];
                // If the first two points coincide, the reference stays the zero vector because
                // Normalize leaves a zero length alone; any later distinct point then fails
                // IsColinear.
                Point firstUnitVec = Point1 - lineP2;
                firstUnitVec.Normalize();

                for (int i = 2; i < lPoints.Count; i++)
                {
                    if (lPoints[i] == null)
                    {
                        return false;
                    }
                    Point p2 = lPoints[i] - lineP2;
                    if (p2.AlmostEquals(new Point(), 1e-5)) continue;
                    p2.Normalize();
                    if (!p2.IsColinear(firstUnitVec))
                    {
                        return false;
                    }
                }
                return true;
            }
            #endregion

            #region Sort Given Points
            // uses brute force on  all points when using cobinationmatching  
            public static bool Sort(ref List<Point> lPoints)
            {
                // Needs at least two colinear points. The list is reordered in place through ref,
                // and a false result leaves it unchanged.
                if (!AreColinear(lPoints) || lPoints.Count < 2)
                {
                    //Make sure the points are colinear, we can't sort unless they are.
                    return false;
                }

                // The sort axis comes from the first two points: X if they differ in X, otherwise
                // Z if they differ in Z, otherwise Y. Example: (0,0,0) and (0,0,5) share X but not
                // Z, so the point with the lowest Z goes first.
                bool temp2TheSame = Math.Abs(lPoints[0].Z - lPoints[1].Z) < Fuzzyzero;
                bool temp0TheSame = Math.Abs(lPoints[0].X - lPoints[1].X) < Fuzzyzero;
                Point lowestValue = null;
                if (!temp0TheSame)
                {
                    foreach (Point lPoint in lPoints)
                    {
                        if (lowestValue == null || lPoint.X < lowestValue.X) lowestValue = lPoint;
                    }
                }
                else if (!temp2TheSame)
                {
                    foreach (Point lPoint in lPoints)
                    {
                        if (lowestValue == null || lPoint.Z < lowestValue.Z) lowestValue = lPoint;
                    }
                }
                else
                {
                    foreach (Point lPoint in lPoints)
                    {
                        if (lowestValue == null || lPoint.Y < lowestValue.Y) lowestValue = lPoint;
                    }
                }
                // List.Remove matches through the overridden Equals, so it removes the first point
                // within Fuzzyzero of lowestValue. When near-duplicates exist, that may be a
                // different instance.
                lPoints.Remove(lowestValue);
                lPoints.Insert(0, lowestValue);

                // Builds a greedy nearest-neighbour chain: each step moves the closest remaining
                // point to position i + 1. Example on X: 3, 1, 2 becomes 1, 3, 2 once the lowest
                // point moves first, then 1, 2, 3 because 2 is nearest to 1.
                for (int i = 0; i < lPoints.Count - 1; i++)
                {
                    double bestDist = double.MaxValue;
                    int bestIndex = -1;
                    for (int j = i + 1; j < lPoints.Count; j++)
                    {
                        double tempDist = Math.Abs(lPoints[i].Distance(lPoints[j]));
                        if (tempDist < bestDist)
                        {
                            bestDist = tempDist;
                            bestIndex = j;
                        }
                    }
                    Point temp = lPoints[bestIndex];
                    lPoints.Remove(temp);
                    lPoints.Insert(i + 1, temp);
                }
                return true;
            }
            #endregion
            #region Point
            public static Point Midpoint(Point point1, Point point2)
            {

                double X = (point1.X + point2.X) / 2.0;
                double Y = (point1.Y + point2.Y) / 2.0;
                double Z = (point1.Z + point2.Z) / 2.0;
                return new Point(X, Y, Z);
            }

            /// <summary>
            /// Returns the componentwise minimum and maximum corners, which need not be input
            /// points; (0,5,0) and (3,1,2) give Min (0,1,0) and Max (3,5,2). An empty list returns
            /// Min at double.MaxValue and Max at double.MinValue.
            /// </summary>
            public static Tuple<Point, Point> GetExtents(List<Point> points)
            {
                Point Min = new Point(double.MaxValue, double.MaxValue, double.MaxValue);
                Point Max = new Point(double.MinValue, double.MinValue, double.MinValue);
                foreach (Point p in points)
                {
                    if (p.X < Min.X)
                        Min.X = p.X;
                    if (p.Y < Min.Y)
                        Min.Y = p.Y;
                    if (p.Z < Min.Z)
                        Min.Z = p.Z;
                    if (p.X > Max.X)
                        Max.X = p.X;
                    if (p.Y > Max.Y)
                        Max.Y = p.Y;
                    if (p.Z > Max.Z)
                        Max.Z = p.Z;
                }
                return new Tuple<Point, Point>(Min, Max);
            }

            /// <summary>
            /// Checks to see if point is within block given min and max points.
            /// </summary>
            public static bool IsPointAlmostInExtents(Point point, Point min, Point max)
            {
                // The box is widened by Fuzzyzero on each side with inclusive bounds, so a point
                // 0.000005 outside a face still counts as inside.
                if (point.X < min.X - Fuzzyzero) return false;
                if (point.Y < min.Y - Fuzzyzero) return false;
                if (point.Z < min.Z - Fuzzyzero) return false;
                if (point.X > max.X + Fuzzyzero) return false;
                if (point.Y > max.Y + Fuzzyzero) return false;
                if (point.Z > max.Z + Fuzzyzero) return false;
                return true;
            }

            #endregion
            #region Comparators
            /// <summary>
            /// Each component must be within Fuzzyzero of zero, so (0.000005, 0, -0.000005) counts
            /// as zero.
            /// </summary>
            public bool IsZero()
            {
                if (Math.Abs(X) > Fuzzyzero) return false;
                if (Math.Abs(Y) > Fuzzyzero) return false;
                if (Math.Abs(Z) > Fuzzyzero) return false;
                return true;
            }

            /// <summary>
            /// Ignores Z, so (3,4,12) has a 2D length of 5.
            /// </summary>
            public double Length_2D() => Math.Sqrt((X * X) + (Y * Y));

            /// <summary>
            /// Snaps near-axis vectors to exact angles before falling back to Math.Atan2, so (-3,
            /// 0.000001) yields π rather than a value just below it. A vector near zero in both
            /// components yields 0 from the first branch.
            /// </summary>
            public double ArcTangent_2D()
            {
                if (Math.Abs(Y) < Fuzzyzero)     // ARCTAN(x/0)
                {
                    return X >= -Fuzzyzero ? 0.0 : Math.PI;
                }
                else if (Math.Abs(X) < Fuzzyzero) // ARCTAN(0/y)
                {
                    // This branch is reached only when Y is outside the tolerance, so the sign of
                    // Y alone picks +π/2 or -π/2.
                    return Y >= -Fuzzyzero ? Math.PI / 2.0 : -Math.PI / 2.0;
                }
                else
                {
                    return Math.Atan2(Y, X);      // This does what we usually expect from ArcTan()
                }
            }

            // Return the vertical incline of this point. 0 vertical point is
            // one that lines entirely in X-Y plane.
            public double PolarIncline()
            {
                // Measures the angle above or below the XY plane by treating the horizontal length
                // as X and Z as Y. The horizontal part is never negative, so the result lies
                // between -π/2 and π/2. Example: (3,0,4) gives Atan2(4,3), about 0.927, and
                // (0,0,-2) gives -π/2.
                var p = new Point();
                p.X = Length_2D();
                p.Y = Z;
                return p.ArcTangent_2D();
            }

            /// <summary>
            /// Compares components with a strict Fuzzyzero margin, and a null or non-Point argument
            /// gives false. The == operator is not overloaded, so == still compares references.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj == null)
                {
                    return false;
                }

                var p = obj as Point;
                if (p == null)
                {
                    return false;
                }
                if (Math.Abs(X - p.X) < Fuzzyzero &&
                    Math.Abs(Y - p.Y) < Fuzzyzero &&
                    Math.Abs(Z - p.Z) < Fuzzyzero)
                    return true;
                return false;
            }
            public bool Equals(Point p)
            {
                if (p == null)
                    return false;
                if (Math.Abs(X - p.X) < Fuzzyzero &&
                    Math.Abs(Y - p.Y) < Fuzzyzero &&
                    Math.Abs(Z - p.Z) < Fuzzyzero)
                    return true;
                return false;
            }

            /// <summary>
            /// Same test as Equals with a caller-chosen tolerance. With the default, (1,2,3) and
            /// (1.000009,2,3) are equal, while (1.00001,2,3) is not because the margin is strict.
            /// </summary>
            public bool AlmostEquals(Point p, double tolerance = 1e-5)
            {
                if (p == null)
                    return false;
                if (Math.Abs(X - p.X) < tolerance &&
                    Math.Abs(Y - p.Y) < tolerance &&
                    Math.Abs(Z - p.Z) < tolerance)
                    return true;
                return false;
            }

            public override int GetHashCode()
            {
                return X.GetHashCode() ^ Y.GetHashCode() ^ Z.GetHashCode();
            }
            #endregion

            #region Operations
            /// <summary>
            /// Scales the vector in place to length len: with the default, (3,4,0) becomes
            /// (0.6,0.8,0), and with len 10 it becomes (6,8,0). A zero vector is left unchanged,
            /// and the multiply is skipped when the factor works out to exactly 1.
            /// </summary>
            public void Normalize(double len = 1.0)
            {
                var currentLength = Length();
                if (currentLength != 0.0)
                {
                    if (currentLength != 1.0)
                    {
                        len /= currentLength;
                    }
                    if (len != 1.0)
                    {
                        X *= len;
                        Y *= len;
                        Z *= len;
                    }
                }
            }

            /// <summary>
            /// Returns the angle between the two vectors from the normalized dot product, in the
            /// range 0 to π; (1,0,0) and (0,1,0) give π/2. A zero-length vector divides zero by
            /// zero and yields NaN.
            /// </summary>
            public double AcuteAngle(Point vec)
            {
                return Math.Acos(Dot(vec) / (Length() * vec.Length()));
            }

            /// <summary>
            /// Squared distance without the square root, suited to comparisons; (0,0,0) to (1,2,2)
            /// gives 9.
            /// </summary>
            public double Distance2(Point loc)
            {
                return (this - loc).Length2();
            }

            public double Length()
            {
                return Math.Sqrt(X * X + Y * Y + Z * Z);
            }

            public double Length2()
            {
                return X * X + Y * Y + Z * Z;
            }

            public double Dot(Point p)
            {
                return X * p.X + Y * p.Y + Z * p.Z;
            }
            #endregion

            #region Lines
            public double Distance(Point p)
            {
                return (this - p).Length();
            }

            /// <summary>
            /// Clamps the projection to the segment a-b. t0 is the signed length of this - a along
            /// v, compared with the segment length and then turned into a fraction of v.
            /// </summary>
            public Point ClosestPointOnLine(Point a, Point b)
            {
                Point v = b - a;
                double numer = v.Length();
                if (numer == 0)
                {
                    return a;
                }

                // Example: a (0,0,0), b (4,0,0) and this (1,2,0) give a length of 4 and t0 of 1,
                // so the result is a + v * 0.25 = (1,0,0). This (5,1,0) gives t0 5 and returns b,
                // and a equal to b returns a.
                double t0 = (this - a).Dot(v) / numer;
                if (t0 <= 0)
                {
                    return a;
                }

                if (t0 >= numer)
                {
                    return b;
                }
                return a + v * (t0 / numer);
            }

            /// <summary>
            /// True when this lies on the segment st-end: IsOnLine checks the direction first, then
            /// the distances to both ends must sum to the segment length within Fuzzyzero. Example:
            /// st (0,0,0) and end (2,0,0) with this (1,0,0) give 2 - 1 - 1 = 0 and true; this
            /// (3,0,0) is on the line but gives -2 and false.
            /// </summary>
            public bool IsBetweenPoints(Point st, Point end)
            {
                // A point equal to st gives a zero direction and false here, which is why callers
                // pair this test with AlmostEquals checks on both ends.
                if (!IsOnLine(st, st - end)) return false;
                double stToThis = (this - st).Length();
                double endToThis = (this - end).Length();
                if (Math.Abs((st - end).Length() - stToThis - endToThis) < Fuzzyzero) return true;
                return false;
            }

            /// <summary>
            /// Same projection without clamping, so this (6,1,0) against a (0,0,0) and b (4,0,0)
            /// returns (6,0,0); a equal to b still returns a.
            /// </summary>
            public Point ClosestPointOnUnboundedLine(Point a, Point b)
            {
                Point v = b - a;
                double numer = v.Length();
                if (numer == 0)
                {
                    return a;
                }

                double t0 = (this - a).Dot(v) / numer;
                return a + v * (t0 / numer);
            }
            #endregion
        }

        /// <summary>
        /// Estimates a fitting's center as the crossing of lines drawn along its connectors' Z
        /// axes. It falls back to the model bounding-box center when the connector manager is
        /// missing, there is at most one connector, fewer than two distinct axes exist, or no lines
        /// cross.
        /// </summary>
        public static XYZ CalculateFittingCenterCoordinate(Element fitting)
        {
            ConnectorManager connMngr = ElementUtils_4_4_2_2.GetConnectorManager(fitting);
            BoundingBoxXYZ boundingBox = fitting.get_BoundingBox(null);
            if (connMngr == null) return GetBBoxCenter(boundingBox);

            List<Connector> conns = ElementUtils_4_4_2_2.GetConnectorsSortedById(connMngr, true);
            if (conns.Count <= 1)
            {
                return GetBBoxCenter(boundingBox);
            }
            List<Line> edgeStylLines = new List<Line>();
            foreach (var conn in conns)
            {
                XYZ _direction = conn.CoordinateSystem.BasisZ;
                // A connector whose axis is parallel, within the given angular tolerance, to an
                // axis already kept adds no line, so two connectors facing opposite ways share one
                // line.
                if (!edgeStylLines.Any(p => p.Direction.IsParallelTo(_direction, 0.017453292519943295)))
                {
                    // Each line runs 100 units either side of the connector origin, so crossings
                    // within that reach of both origins fall on both bounded lines.
                    Line line = Line.CreateBound(conn.Origin.Add(_direction.Multiply(100)), conn.Origin.Subtract(_direction.Multiply(100)));
                    edgeStylLines.Add(line);
                }
            }
            if (edgeStylLines.Count < 2)
            {
                return GetBBoxCenter(boundingBox);
            }
            XYZ intersectionPoint = null;
            var firstLine = edgeStylLines.First();
            var _edgeStylLines = edgeStylLines.Except(new List<Line>() { firstLine });
            // Every other line is intersected with the first, and the loop has no break, so the
            // last line that crosses the first decides the result; lines that miss leave the
            // previous value.
            foreach (var line in _edgeStylLines)
            {
                IntersectionResultArray results = null;
                firstLine.Intersect(line, out results);
                if (results != null && results.Size != 0)
                {
                    intersectionPoint = results[0].XYZPoint;
                }
            }
            if (intersectionPoint == null)
            {
                return GetBBoxCenter(boundingBox);
            }
            return intersectionPoint;
        }

        /// <summary>
        /// Finds the fitting's center from its end faces. Each connector origin is snapped to the
        /// nearest planar face and a line is drawn along each face normal. The first crossing with
        /// the first end's line is then snapped to the nearest geometry Point of the fitting. The
        /// result is null when no end face is found or the fitting has no Point geometry.
        /// </summary>
        public static Autodesk.Revit.DB.Point GetFittingCenter(FabricationPart fitting)
        {
            ConnectorManager connMngr = ElementUtils_4_4_2_2.GetConnectorManager(fitting);
            List<XYZ> fittingCoords = new List<XYZ>();
            foreach (Connector conn in ElementUtils_4_4_2_2.GetConnectorsSortedById(connMngr, true))
            {
                fittingCoords.Add(conn.Origin);
            }
            List<PlanarFace> faces = GetFacesByCoords(fitting, fittingCoords);
            List<FittingEndGeometry> endGeometries = new List<FittingEndGeometry>();
            foreach (PlanarFace face in faces)
            {
                // Face lines reach 500 units each way along the normal, so only crossings within
                // that reach of both face origins are found.
                XYZ offset = face.FaceNormal.Multiply(500);
                Line faceLine = Line.CreateBound(face.Origin.Subtract(offset), face.Origin.Add(offset));
                // An end is skipped when its line passes within 1e-5 of an origin already kept, so
                // two coaxial faces, or the same face returned for two connectors, count once.
                if (!endGeometries.Any(otherThing => faceLine.Distance(otherThing.Origin) <= 1e-5))
                {
                    FittingEndGeometry endGeo = new FittingEndGeometry()
                    {
                        Origin = face.Origin,
                        Line = faceLine,
                        PlanarFace = face
                    };
                    endGeometries.Add(endGeo);
                }
            }
            // A single distinct end gives the geometry Point nearest to that face origin.
            if (endGeometries.Count == 1)
            {
                return GetPointByCoord(fitting, endGeometries[0].Origin);
            }
            if (endGeometries.Count < 2)
            {
                return null;
            }
            FittingEndGeometry firstEndGeo = endGeometries.First();
            XYZ centerCoordinate = null;
            // Unlike CalculateFittingCenterCoordinate, this loop stops at the first line that
            // crosses the first end's line.
            foreach (var endGeo in endGeometries)
            {
                if (endGeometries.IndexOf(endGeo) != 0)
                {
                    IntersectionResultArray results = null;
                    firstEndGeo.Line.Intersect(endGeo.Line, out results);
                    if (results != null && results.Size != 0)
                    {
                        centerCoordinate = results[0].XYZPoint;        //If applicable we want to have the centered point, not the minimum 
                        break;
                    }
                }
            }
            // When no lines cross, the first end's face origin is used, still snapped to the
            // nearest geometry Point below.
            if (centerCoordinate == null)
            {
                centerCoordinate = firstEndGeo.Origin;
            }
            return GetPointByCoord(fitting, centerCoordinate);
        }

        /// <summary>
        /// Groups an end face, the normal line through its origin and that origin for the dedupe
        /// and intersection steps of GetFittingCenter; as a struct it is copied on assignment.
        /// </summary>
        public struct FittingEndGeometry
        {
            public PlanarFace PlanarFace { get; set; }
            public Line Line { get; set; }
            public XYZ Origin { get; set; }
        }

        /// <summary>
        /// Returns the geometry Point nearest to the connector that GetClosestConnector picks for
        /// otherEndCoord. When none is picked, the connector with id 0 from the manager is used,
        /// and null results when that lookup also gives nothing.
        /// </summary>
        public static Autodesk.Revit.DB.Point GetFlangeFacePoint(FabricationPart flange, XYZ otherEndCoord)
        {
            ConnectorManager connMngr = ElementUtils_4_4_2_2.GetConnectorManager(flange);
            Connector conn = ElementUtils_4_4_2_2.GetClosestConnector(otherEndCoord, flange);
            if (conn == null)
            {
                conn = connMngr.Lookup(0);
            }
            if (conn == null)
            {
                return null;
            }
            return GetPointByCoord(flange, conn.Origin);
        }

        /// <summary>
        /// Each constant from OneTwohundredfiftysixths to OneInch doubles the one before, and
        /// OneFoot is twelve times OneInch, with values rounded to ten decimals; OneEighth times 8
        /// gives about 0.0833, which is OneInch.
        /// </summary>
        internal class RevitDecimalInches
        {
            public const double OneTwohundredfiftysixths = 0.0003255208;
            public const double OneOnehundredtwentyeighths = 0.0006510416;
            public const double OneSixtyfourth = 0.0013020833;
            public const double OneThirtysecond = 0.0026041667;
            public const double OneSixteenth = 0.0052083333;
            public const double OneEighth = 0.0104166667;
            public const double OneQuarter = 0.0208333333;
            public const double OneHalf = 0.0416666667;
            public const double OneInch = 0.0833333333;
            public const double OneFoot = 1;
        }

        #endregion
        #region Geometry
        /// <summary>
        /// Extrudes a rectangle centred on origin by zHeight along heightDirection, so origin is
        /// the centre of the base face, not of the prism. The requested sizes hold only when facing
        /// and height directions are perpendicular unit vectors.
        /// </summary>
        internal static Solid CreateRectangularPrism(XYZ origin, XYZ heightDirection, XYZ facingDirection, double xLength, double yLength, double zHeight)
        {
            // Example: facing (1,0,0) and height (0,0,1) give side (0,-1,0). With xLength 2 and
            // yLength 4 the corners are (-1,2,0), (-1,-2,0), (1,-2,0) and (1,2,0), walked in that
            // order to close the loop.
            XYZ sideDirection = facingDirection.CrossProduct(heightDirection);
            XYZ corner1 = origin.Add(facingDirection.Multiply(-xLength / 2.0)).Add(sideDirection.Multiply(-yLength / 2.0));
            XYZ corner2 = origin.Add(facingDirection.Multiply(-xLength / 2.0)).Add(sideDirection.Multiply(yLength / 2.0));
            XYZ corner3 = origin.Add(facingDirection.Multiply(xLength / 2.0)).Add(sideDirection.Multiply(yLength / 2.0));
            XYZ corner4 = origin.Add(facingDirection.Multiply(xLength / 2.0)).Add(sideDirection.Multiply(-yLength / 2.0));
            List<Curve> profile = new List<Curve>
            {
                Line.CreateBound(corner1, corner2),
                Line.CreateBound(corner2, corner3),
                Line.CreateBound(corner3, corner4),
                Line.CreateBound(corner4, corner1)
            };
            return projectAsSolid(heightDirection, zHeight, profile);
        }

        /// <summary>
        /// CurveLoop.Create requires the curves to join end to end, which the corner order above
        /// provides. Both ids in SolidOptions are invalid, so the solid carries no material or
        /// graphics style.
        /// </summary>
        private static Solid projectAsSolid(XYZ direction, double zHeight, List<Curve> _profile)
        {
            CurveLoop curveLoop = CurveLoop.Create(_profile);
            SolidOptions solidOptions = new SolidOptions(ElementId.InvalidElementId, ElementId.InvalidElementId);
            return GeometryCreationUtilities.CreateExtrusionGeometry(new CurveLoop[] { curveLoop }, direction, zHeight, solidOptions);
        }

        /// <summary>
        /// Joins every ordered pair of coordinates, so each segment appears twice with opposite
        /// directions; three well-separated points give six lines. Pairs that are almost equal or
        /// no more than shortCurveTolerance apart are skipped, which keeps too-short input away
        /// from Line.CreateBound.
        /// </summary>
        internal static List<Line> ConvertCoordsToLines(List<XYZ> coordinates, double shortCurveTolerance)
        {
            List<Line> lines = new List<Line>();
            foreach (XYZ start in coordinates)
            {
                foreach (XYZ end in coordinates)
                {
                    if (!start.IsAlmostEqualTo(end) && !(start.DistanceTo(end) <= shortCurveTolerance))
                    {
                        lines.Add(Line.CreateBound(start, end));
                    }
                }
            }
            return lines;
        }

        /// <summary>
        /// Keeps the mepCurve's straight solid edges that are parallel or antiparallel to
        /// direction, compared with XYZ.IsAlmostEqualTo, so direction should be a unit vector like
        /// Line.Direction. No match gives null, and one match is returned directly. Among several,
        /// the edge whose nearest point lies closest to coord in plan wins.
        /// </summary>
        public static Edge GetClosestParallelEdge(this MEPCurve mepCurve, XYZ coord, XYZ direction)
        {
            List<Edge> edges = GetEdges(mepCurve).ToList();
            List<Edge> parallelEdges = new List<Edge>();
            foreach (Edge edge in edges)
            {
                Line edgeLine = edge.AsCurve() as Line;
                if (edgeLine == null)
                {
                    continue;
                }
                if (edgeLine.Direction.IsAlmostEqualTo(direction) || edgeLine.Direction.IsAlmostEqualTo(direction.Negate()))
                {
                    parallelEdges.Add(edge);
                }
            }
            if (parallelEdges.Count == 0)
            {
                return null;
            }
            if (parallelEdges.Count == 1)
            {
                return parallelEdges.First();
            }
            Edge closestEdge = null;
            foreach (Edge edge in parallelEdges)
            {
                if (closestEdge == null)
                {
                    closestEdge = edge;
                    continue;
                }
                // Project on a bound edge gives the nearest point on the edge itself. Its Z is
                // then replaced by coord's, so only horizontal distance is compared, and ties keep
                // the earlier edge.
                XYZ projected = (edge.AsCurve() as Line).Project(coord).XYZPoint;
                XYZ projectedAtLevel = new XYZ(projected.X, projected.Y, coord.Z);
                XYZ closestProjected = (closestEdge.AsCurve() as Line).Project(coord).XYZPoint;
                XYZ closestProjectedAtLevel = new XYZ(closestProjected.X, closestProjected.Y, coord.Z);
                if (projectedAtLevel.DistanceTo(coord) < closestProjectedAtLevel.DistanceTo(coord))
                {
                    closestEdge = edge;
                }
            }
            return closestEdge;
        }

        /// <summary>
        /// Returns the part's geometry Point nearest to coord in plan. Z is replaced by coord's
        /// before measuring, so vertically stacked points tie and the first one found is kept. A
        /// part without Point geometry gives null.
        /// </summary>
        public static Autodesk.Revit.DB.Point GetClosestPoint(this FabricationPart part, XYZ coord)
        {
            Autodesk.Revit.DB.Point closestPoint = null;
            foreach (Autodesk.Revit.DB.Point point in GetPoints(part))
            {
                if (closestPoint == null)
                {
                    closestPoint = point;
                    continue;
                }
                XYZ pointAtLevel = new XYZ(point.Coord.X, point.Coord.Y, coord.Z);
                XYZ closestAtLevel = new XYZ(closestPoint.Coord.X, closestPoint.Coord.Y, coord.Z);
                if (pointAtLevel.DistanceTo(coord) < closestAtLevel.DistanceTo(coord))
                {
                    closestPoint = point;
                }
            }
            return closestPoint;
        }

        /// <summary>
        /// Places a non-structural instance of the symbol at coord in the symbol's document, which
        /// Revit allows only inside an open transaction. Any exception is logged and null is
        /// returned.
        /// </summary>
        public static FamilyInstance CreateReferencePoint(FamilySymbol referencePointSymbol, XYZ coord)
        {
            try
            {
                return referencePointSymbol.Document.Create.NewFamilyInstance(coord, referencePointSymbol, StructuralType.NonStructural);
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
            return null;
        }

        /// <summary>
        /// The instance's Location must be a LocationPoint, because the direct cast throws
        /// otherwise. The returned line is the one ending at that point or, failing that, the first
        /// bound line whose extension passes through it.
        /// </summary>
        public static Line GetReferencePointLine(FamilyInstance center)
        {
            XYZ xyz = ((LocationPoint)center.Location).Point;
            return GetLineByEndCoord(center, xyz, false);
        }
        /// <summary>
        /// Dispatches on the wrapped element's runtime type, trying FabricationPart, then MEPCurve,
        /// then FamilyInstance; anything else returns an empty list. Only the fabrication path uses
        /// the element's FormType.
        /// </summary>
        public static List<XYZ> GetCoordsByGeometry(BIMProElement_Revit element)
        {
            List<XYZ> list = new List<XYZ>();
            FabricationPart fabricationPart = element.Element as FabricationPart;
            if (fabricationPart != null)
            {
                list = GetCoordsByGeometry(fabricationPart, element.FormType);
            }
            else
            {
                MEPCurve mEPCurve = element.Element as MEPCurve;
                if (mEPCurve != null)
                {
                    list = GetCoordsByGeometry(mEPCurve);
                }
                else
                {
                    FamilyInstance familyInstance = element.Element as FamilyInstance;
                    if (familyInstance != null)
                    {
                        list = GetCoordsByGeometry(familyInstance);
                    }
                }
            }
            return list;
        }
        /// <summary>
        /// Samples coordinates across the part's surface. Straight parts copy the start face's
        /// triangulation vertices to each sample point of the location curve. Tees, wyes and
        /// crosses do the same for each geometry curve. Other forms take mesh vertices, add curve
        /// samples for valves, and fall back to triangulated solid faces when nothing was found.
        /// </summary>
        public static List<XYZ> GetCoordsByGeometry(FabricationPart fabPart, FormType formType)
        {
            List<XYZ> list = new List<XYZ>();
            // Any exception, such as a part without a location curve or a straight part without a
            // planar face near its start, is logged, and the coordinates gathered so far are
            // returned.
            try
            {
                IEnumerable<GeometryObject> geometryObjects = GetGeometryObjects(fabPart);
                if (Elements.FormTypes.IsStraight(formType))
                {
                    Document doc = fabPart.Document;
                    Curve curve = (fabPart.Location as LocationCurve).Curve;
                    List<XYZ> coordsFromGeometry = GeometryUtils_4_4_2_2.GetCoordsFromGeometry(new List<Curve>
                    {
                        curve
                    });
                    // The start face is the planar face whose origin matches, or lies nearest to,
                    // the curve's start point; its triangulated vertices are the template moved
                    // along the curve.
                    List<XYZ> startFaceVertices = (GetFaceByCoord(fabPart, curve.GetEndPoint(0)) as Face).Triangulate().Vertices.ToList<XYZ>();
                    int sampleIndex = 0;
                    foreach (XYZ xyz in coordsFromGeometry)
                    {
                        List<XYZ> sampleVertices;
                        if (sampleIndex != 0)
                        {
                            // Samples within the short-curve tolerance of the first are skipped,
                            // since Line.CreateBound would reject the near-zero line built next.
                            if (xyz.DistanceTo(coordsFromGeometry.First<XYZ>()) < doc.Application.ShortCurveTolerance)
                            {
                                continue;
                            }
                            Line line = Line.CreateBound(xyz, coordsFromGeometry.First<XYZ>());
                            sampleVertices = new List<XYZ>();
                            foreach (XYZ xyz2 in startFaceVertices)
                            {
                                // The negated direction times the length equals xyz minus the
                                // first sample, so each vertex moves by that offset; a first
                                // sample (0,0,0) and a sample (0.5,0,0) shift every start-face
                                // vertex by (0.5,0,0).
                                XYZ movedVertex = xyz2.Add(line.Direction.Negate().Multiply(line.Length));
                                sampleVertices.Add(movedVertex);
                            }
                        }
                        else
                        {
                            sampleVertices = startFaceVertices;
                        }
                        list.AddRange(sampleVertices);
                        sampleIndex++;
                    }
                }
                else if (Elements.FormTypes.IsTeeOrWye(formType) || formType == FormType.Cross || formType == FormType.CrossCoupling)
                {
                    // Each geometry curve is treated as one branch with its own face template; a
                    // curve without a planar face near its start is skipped instead of aborting
                    // the part.
                    foreach (Curve curve2 in geometryObjects.OfType<Curve>())
                    {
                        Document doc = fabPart.Document;
                        List<XYZ> coordsFromGeometry2 = GeometryUtils_4_4_2_2.GetCoordsFromGeometry(new List<Curve>
                        {
                            curve2
                        });
                        PlanarFace faceByCoord = GetFaceByCoord(fabPart, curve2.GetEndPoint(0));
                        if (faceByCoord == null)
                        {
                            continue;
                        }
                        List<XYZ> branchFaceVertices = faceByCoord.Triangulate().Vertices.ToList<XYZ>();
                        int branchSampleIndex = 0;
                        foreach (XYZ xyz3 in coordsFromGeometry2)
                        {
                            List<XYZ> branchSampleVertices;
                            if (branchSampleIndex != 0)
                            {
                                if (xyz3.DistanceTo(coordsFromGeometry2.First<XYZ>()) < doc.Application.ShortCurveTolerance)
                                {
                                    continue;
                                }
                                Line line2 = Line.CreateBound(xyz3, coordsFromGeometry2.First<XYZ>());
                                branchSampleVertices = new List<XYZ>();
                                foreach (XYZ xyz4 in branchFaceVertices)
                                {
                                    XYZ movedBranchVertex = xyz4.Add(line2.Direction.Negate().Multiply(line2.Length));
                                    branchSampleVertices.Add(movedBranchVertex);
                                }
                            }
                            else
                            {
                                branchSampleVertices = branchFaceVertices;
                            }
                            list.AddRange(branchSampleVertices);
                            branchSampleIndex++;
                        }
                    }
                }
                else
                {
                    // Mesh vertices come first; only when neither meshes nor valve curves yield
                    // anything are solid faces triangulated.
                    list.AddRange(GeometryUtils_4_4_2_2.getCoordsFromGeometry(geometryObjects.OfType<Mesh>()));
                    if (formType == FormType.Valve)
                    {
                        list.AddRange(GeometryUtils_4_4_2_2.GetCoordsFromGeometry(geometryObjects.OfType<Curve>()));
                    }
                    if (list.Count == 0)
                    {
                        foreach (Solid solid in geometryObjects.OfType<Solid>())
                        {
                            foreach (Face face in solid.Faces)
                            {
                                Mesh mesh = face.Triangulate();
                                if (mesh == null)
                                {
                                    continue;
                                }
                                list.AddRange(mesh.Vertices.ToList<XYZ>());
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
            return list;
        }

        /// <summary>
        /// Uses the same sampling as the straight fabrication case, but without a try block, so a
        /// missing start face throws to the caller. An MEP curve whose Location is not a
        /// LocationCurve returns an empty list.
        /// </summary>
        public static List<XYZ> GetCoordsByGeometry(MEPCurve mepCurve)
        {
            List<XYZ> list = new List<XYZ>();
            IEnumerable<GeometryObject> geometryObjects = GetGeometryObjects(mepCurve);
            Curve curve = (mepCurve.Location as LocationCurve)?.Curve;
            if (curve != null)
            {
                Document doc = mepCurve.Document;
                List<XYZ> coordsFromGeometry = GeometryUtils_4_4_2_2.GetCoordsFromGeometry(new List<Curve>
                {
                    curve
                });
                List<XYZ> startFaceVertices = (GetFaceByCoord(mepCurve, curve.GetEndPoint(0)) as Face).Triangulate().Vertices.ToList<XYZ>();
                int sampleIndex = 0;
                foreach (XYZ xyz in coordsFromGeometry)
                {
                    List<XYZ> sampleVertices;
                    if (sampleIndex != 0)
                    {
                        if (xyz.DistanceTo(coordsFromGeometry.First<XYZ>()) < doc.Application.ShortCurveTolerance)
                        {
                            continue;
                        }
                        Line line = Line.CreateBound(xyz, coordsFromGeometry.First<XYZ>());
                        sampleVertices = new List<XYZ>();
                        foreach (XYZ xyz2 in startFaceVertices)
                        {
                            XYZ movedVertex = xyz2.Add(line.Direction.Negate().Multiply(line.Length));
                            sampleVertices.Add(movedVertex);
                        }
                    }
                    else
                    {
                        sampleVertices = startFaceVertices;
                    }
                    list.AddRange(sampleVertices);
                    sampleIndex++;
                }
            }
            return list;
        }
        /// <summary>
        /// Concatenates Point coordinates, curve samples and triangulated solid-face vertices in
        /// that order; a vertex shared by several faces appears once per face.
        /// </summary>
        public static List<XYZ> GetCoordsByGeometry(FamilyInstance familyInstance)
        {
            List<XYZ> list = new List<XYZ>();
            IEnumerable<GeometryObject> geometryObjects = GetGeometryObjects(familyInstance);
            list.AddRange(GeometryUtils_4_4_2_2.getCoordsFromGeometry(geometryObjects.OfType<Autodesk.Revit.DB.Point>()));
            list.AddRange(GeometryUtils_4_4_2_2.GetCoordsFromGeometry(geometryObjects.OfType<Curve>()));
            list.AddRange(GeometryUtils_4_4_2_2.getCoordsFromGeometry(geometryObjects.OfType<Solid>()));
            return list;
        }
        private static List<XYZ> getCoordsFromGeometry(IEnumerable<Autodesk.Revit.DB.Point> points)
        {
            List<XYZ> list = new List<XYZ>();
            foreach (Autodesk.Revit.DB.Point item in points)
            {
                list.Add(item.Coord);
            }
            return list;
        }
        /// <summary>
        /// Samples each curve at raw parameters 0, 0.1667, 0.3333 and so on while the parameter
        /// stays at or below the curve's length. Evaluate gets normalized false, so the step is in
        /// the curve's own parameter units. A curve of length 0.4 gives three samples, and one
        /// shorter than the step gives only the point at parameter 0.
        /// </summary>
        internal static List<XYZ> GetCoordsFromGeometry(IEnumerable<Curve> curves)
        {
            List<XYZ> list = new List<XYZ>();
            foreach (Curve item in curves)
            {
                for (double curveParameter = 0.0; curveParameter <= item.Length; curveParameter += 0.16666666666666666)
                {
                    XYZ sampledPoint = item.Evaluate(curveParameter, false);
                    list.Add(sampledPoint);
                }
            }
            return list;
        }
        /// <summary>
        /// Every vertex of every mesh, in order, without removing duplicates.
        /// </summary>
        private static List<XYZ> getCoordsFromGeometry(IEnumerable<Mesh> meshes)
        {
            List<XYZ> list = new List<XYZ>();
            foreach (Mesh item in meshes)
            {
                foreach (XYZ vertex in item.Vertices)
                {
                    list.Add(vertex);
                }
            }
            return list;
        }
        /// <summary>
        /// Triangulates each face of each solid and collects the vertices. Faces whose
        /// triangulation returns null are skipped, and vertices shared by adjacent faces repeat.
        /// </summary>
        private static List<XYZ> getCoordsFromGeometry(IEnumerable<Solid> solids)
        {
            List<XYZ> list = new List<XYZ>();
            foreach (Solid solid in solids)
            {
                foreach (object face in solid.Faces)
                {
                    Mesh mesh = ((Face)face).Triangulate();
                    if (mesh == null)
                    {
                        continue;
                    }
                    foreach (XYZ item in mesh.Vertices)
                    {
                        list.Add(item);
                    }
                }
            }
            return list;
        }
        /// <summary>
        /// All edges of every solid in the element's fine-detail geometry, in solid order;
        /// non-solid geometry adds no edges.
        /// </summary>
        public static IEnumerable<Edge> GetEdges(Element element)
        {
            List<Edge> _edges = new List<Edge>();
            List<Solid> _geometry = GetSolids(element).ToList();
            foreach (Solid item in _geometry)
            {
                _edges.AddRange(item.Edges.Cast<Edge>());
            }
            return _edges;
        }
        public static PlanarFace GetFaceByCoord(Element element, XYZ coordinate)
        {
            return GetFaceByCoord(GetPlanarFaces(element), coordinate);
        }
        /// <summary>
        /// Gathers the planar faces of all solids and defers to the face-list overload; an empty
        /// solid sequence gives null.
        /// </summary>
        public static PlanarFace GetFaceByCoord(IEnumerable<Solid> geometry, XYZ coordinate)
        {
            if (geometry.Count<Solid>() == 0)
            {
                return null;
            }
            List<PlanarFace> list = new List<PlanarFace>();
            foreach (Solid item in geometry)
            {
                foreach (object face in item.Faces)
                {
                    PlanarFace planarFace = face as PlanarFace;
                    if (planarFace != null)
                    {
                        list.Add(planarFace);
                    }
                }
            }
            return GeometryUtils_4_4_2_2.GetFaceByCoord(list, coordinate);
        }
        /// <summary>
        /// Returns the first face whose origin is almost equal to coordinate. Otherwise it returns
        /// the face whose origin is nearest, keeping the earlier face on ties. An empty sequence
        /// gives null.
        /// </summary>
        public static PlanarFace GetFaceByCoord(IEnumerable<PlanarFace> geometry, XYZ coordinate)
        {
            if (geometry.Count<PlanarFace>() == 0)
            {
                return null;
            }
            using (IEnumerator<PlanarFace> enumerator = geometry.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    PlanarFace planarFace = enumerator.Current;
                    if (planarFace.Origin.IsAlmostEqualTo(coordinate))
                    {
                        return planarFace;
                    }
                }
            }
            // The fallback scan drops null entries, so the seed face and every comparison work on
            // real faces.
            List<PlanarFace> list = geometry.Where((PlanarFace p) => p != null).Cast<PlanarFace>().ToList<PlanarFace>();
            PlanarFace planarFace2 = list.FirstOrDefault<PlanarFace>();
            foreach (PlanarFace planarFace3 in list)
            {
                if (planarFace3.Origin.DistanceTo(coordinate) < planarFace2.Origin.DistanceTo(coordinate))
                {
                    planarFace2 = planarFace3;
                }
            }
            return planarFace2;
        }
        public static PlanarFace GetClosestFaceByCoord(Element element, XYZ coordinate)
        {
            return GetSolids(element).GetClosestFaceByCoord(coordinate);
        }
        /// <summary>
        /// The planar face whose plane lies nearest to the coordinate, or null when the solids
        /// have no planar face.
        /// </summary>
        public static PlanarFace GetClosestFaceByCoord(this IEnumerable<Solid> geometry, XYZ coordinate)
        {
            // The sort key is the absolute value of normal · (coordinate - origin), the distance
            // to the face's infinite plane, so a face far off to the side can still win. Example:
            // a face through (0,0,0) with normal (0,0,1) scores 2 for the coordinate (5,5,2).
            // OrderBy is stable, so ties keep the first face.
            return geometry.Where(p => p != null)
                           .SelectMany(p => p.Faces.OfType<PlanarFace>())
                           .OrderBy(p => Math.Abs(p.FaceNormal.DotProduct(coordinate - p.Origin)))
                           .FirstOrDefault();
        }
        /// <summary>
        /// Reads the element's planar faces once and looks up the nearest face for each coordinate.
        /// Coordinates with no face are dropped, and the same face can be returned for several
        /// coordinates.
        /// </summary>
        public static List<PlanarFace> GetFacesByCoords(Element element, List<XYZ> coordinates)
        {
            List<PlanarFace> list = new List<PlanarFace>();
            IEnumerable<PlanarFace> planarFaces = GetPlanarFaces(element);
            foreach (XYZ coordinate in coordinates)
            {
                PlanarFace faceByCoord = GetFaceByCoord(planarFaces, coordinate);
                if (faceByCoord != null)
                {
                    list.Add(faceByCoord);
                }
            }
            return list;
        }

        public static IEnumerable<GeometryObject> GetGeometryObjects(this Element element)
        {
            return GetGeometryObjects(element, ViewDetailLevel.Fine);
        }
        /// <summary>
        /// Returns the element's model geometry flattened one level, with each GeometryInstance
        /// replaced by its instance geometry and other objects kept as they are. References are
        /// computed and non-visible objects are requested; then only objects marked Visible or
        /// Invisible are kept. Failures are logged, and the objects gathered so far are returned.
        /// </summary>
        public static IEnumerable<GeometryObject> GetGeometryObjects(this Element element, ViewDetailLevel viewDetailLevel)
        {
            List<GeometryObject> list = new List<GeometryObject>();
            try
            {
                Options options = new Options();
                options.DetailLevel = viewDetailLevel;
                options.ComputeReferences = true;
                options.IncludeNonVisibleObjects = true;
                HashSet<Visibility> _validVisibilities = new HashSet<Visibility>
                {
                    Visibility.Visible,
                    Visibility.Invisible
                };
                GeometryElement geometryElement = element.get_Geometry(options);
                if (geometryElement == null)
                {
                    return list;
                }
                foreach (GeometryObject item in from p in geometryElement
                                                where _validVisibilities.Contains(p.Visibility)
                                                select p)
                {
                    GeometryInstance geometryInstance = item as GeometryInstance;
                    if (geometryInstance != null)
                    {
                        // Instance geometry is filtered by the same visibility set; a
                        // GeometryInstance nested inside it is added as is, not expanded further.
                        foreach (GeometryObject instanceObject in from p in geometryInstance.GetInstanceGeometry()
                                                         where _validVisibilities.Contains(p.Visibility)
                                                         select p)
                        {
                            list.Add(instanceObject);
                        }
                        continue;
                    }
                    list.Add(item);
                }
            }
            catch (SEHException ex)
            {
                // Native failures inside Revit's geometry reader surface as SEHException and are
                // logged with their own message before the general catch.
                Log.Instance.Error(ex, "GetGeometryObjects SEHException");
            }
            catch (Exception ex2)
            {
                Log.Instance.Error(ex2);
            }
            return list;
        }
        /// <summary>
        /// View-specific variant that takes geometry as shown in the given view and flattens
        /// instances one level. It applies no visibility filter and lets exceptions reach the
        /// caller.
        /// </summary>
        public static IEnumerable<GeometryObject> GetGeometryObjects(View view, Element element)
        {
            List<GeometryObject> list = new List<GeometryObject>();
            Options options = new Options
            {
                View = view,
                ComputeReferences = true,
                IncludeNonVisibleObjects = true
            };
            GeometryElement geometryElement = element.get_Geometry(options);
            if (geometryElement == null)
            {
                return list;
            }
            foreach (GeometryObject item in geometryElement)
            {
                GeometryInstance geometryInstance = item as GeometryInstance;
                if (geometryInstance != null)
                {
                    foreach (GeometryObject instanceObject in geometryInstance.GetInstanceGeometry())
                    {
                        list.Add(instanceObject);
                    }
                    continue;
                }
                list.Add(item);
            }
            return list;
        }
        /// <summary>
        /// Collects the element's lines from its fine model geometry and defers to the line-list
        /// overload.
        /// </summary>
        public static Line GetLineByEndCoord(Element element, XYZ coordinate, bool requireExactMatch)
        {
            IEnumerable<Line> geometry = null;
            if (element is FabricationPart)
            {
                geometry = GetLines(element);
            }
            else
            {
                geometry = GetLines(element);
            }
            return GeometryUtils_4_4_2_2.GetLineByEndCoord(geometry, coordinate, requireExactMatch);
        }
        /// <summary>
        /// The first pass finds a line with either end within 0.0001 of coordinate. When
        /// requireExactMatch is false, the second pass takes the first bound line whose extension,
        /// 100 units each way from its start point, passes within 1e-9 of coordinate. No match
        /// returns null. A lazy query from GetLines re-reads the element geometry on each of the
        /// two passes.
        /// </summary>
        public static Line GetLineByEndCoord(IEnumerable<Line> geometry, XYZ coordinate, bool requireExactMatch)
        {
            Line line = null;
            foreach (Line item in geometry)
            {
                if (item.GetEndPoint(0).IsAlmostEqualTo(coordinate, 0.0001) || item.GetEndPoint(1).IsAlmostEqualTo(coordinate, 0.0001))
                {
                    line = item;
                    break;
                }
            }
            if (line == null && !requireExactMatch)
            {
                foreach (Line boundLine in from p in geometry
                                       where p.IsBound
                                       select p)
                {
                    if (Line.CreateBound(boundLine.GetEndPoint(0).Add(boundLine.Direction.Multiply(100.0)), boundLine.GetEndPoint(0).Subtract(boundLine.Direction.Multiply(100.0))).Distance(coordinate) <= 1E-09)
                    {
                        line = boundLine;
                        break;
                    }
                }
            }
            return line;
        }
        /// <summary>
        /// Runs the same two-pass search as GetLineByEndCoord, except that endpoint matching goes
        /// through LogicalFunctions.IsAlmostEqualTo_Point on converted vectors instead of
        /// XYZ.IsAlmostEqualTo; requireExactMatch defaults to false here.
        /// </summary>
        [Obsolete("It is a temporary fix for duplicate hanger cuts on Hanger Reporting")]
        public static Line GetLineByEndCoord_Temporary(this IEnumerable<Line> geometry, XYZ coordinate, bool requireExactMatch = false)
        {
            Line line = null;
            foreach (Line item in geometry)
            {
                if (LogicalFunctions.IsAlmostEqualTo_Point(item.GetEndPoint(0).AsVector3(9), coordinate.AsVector3(9), 0.0001) || LogicalFunctions.IsAlmostEqualTo_Point(item.GetEndPoint(1).AsVector3(9), coordinate.AsVector3(9), 0.0001))
                {
                    line = item;
                    break;
                }
            }
            if (line == null && !requireExactMatch)
            {
                foreach (Line boundLine in from p in geometry
                                       where p.IsBound
                                       select p)
                {
                    if (Line.CreateBound(boundLine.GetEndPoint(0).Add(boundLine.Direction.Multiply(100.0)), boundLine.GetEndPoint(0).Subtract(boundLine.Direction.Multiply(100.0))).Distance(coordinate) <= 1E-09)
                    {
                        line = boundLine;
                        break;
                    }
                }
            }
            return line;
        }
        /// <summary>
        /// Lazy filter over GetGeometryObjects, so each enumeration of the result reads the
        /// element's geometry again; materializing it with ToList avoids repeated reads.
        /// </summary>
        public static IEnumerable<Line> GetLines(Element element)
        {
            return from go in GetGeometryObjects(element)
                   where go is Line
                   select go as Line;
        }
        /// <summary>
        /// View-specific counterpart built on the view overload of GetGeometryObjects, which does
        /// not catch exceptions.
        /// </summary>
        public static IEnumerable<Line> GetLines(View view, Element element)
        {
            return from go in GetGeometryObjects(view, element)
                   where go is Line
                   select go as Line;
        }

        /// <summary>
        /// Lazy filter for meshes; like GetLines, every enumeration re-reads the geometry.
        /// </summary>
        public static IEnumerable<Mesh> GetMeshes(Element element)
        {
            return from go in GetGeometryObjects(element)
                   where go is Mesh
                   select go as Mesh;
        }
        /// <summary>
        /// Planar faces of every solid in the element's fine geometry, with curved faces skipped.
        /// The list is built eagerly, so callers can scan it several times without re-reading
        /// geometry.
        /// </summary>
        public static IEnumerable<PlanarFace> GetPlanarFaces(Element element)
        {
            List<PlanarFace> list = new List<PlanarFace>();
            foreach (Solid item in GetSolids(element))
            {
                foreach (object face in item.Faces)
                {
                    PlanarFace planarFace = face as PlanarFace;
                    if (planarFace != null)
                    {
                        list.Add(planarFace);
                    }
                }
            }
            return list;
        }
        /// <summary>
        /// Snaps coordinate to the nearest geometry Point of the element, or returns null when the
        /// element has none.
        /// </summary>
        public static Autodesk.Revit.DB.Point GetPointByCoord(Element element, XYZ coordinate)
        {
            return GetPointByCoord(GetPoints(element), coordinate);
        }
        /// <summary>
        /// Keeps the first point unless a later one is strictly closer, so ties go to the earlier
        /// point. Count, First and the loop each enumerate geometry, which for the lazy GetPoints
        /// query means three geometry reads.
        /// </summary>
        public static Autodesk.Revit.DB.Point GetPointByCoord(IEnumerable<Autodesk.Revit.DB.Point> geometry, XYZ coordinate)
        {
            if (geometry.Count<Autodesk.Revit.DB.Point>() == 0)
            {
                return null;
            }
            Autodesk.Revit.DB.Point point = geometry.First<Autodesk.Revit.DB.Point>();
            foreach (Autodesk.Revit.DB.Point point2 in geometry)
            {
                if (coordinate.DistanceTo(point2.Coord) < point.Coord.DistanceTo(coordinate))
                {
                    point = point2;
                }
            }
            return point;
        }
        /// <summary>
        /// Lazy filter for geometry Points; like GetLines, every enumeration re-reads the geometry.
        /// </summary>
        public static IEnumerable<Autodesk.Revit.DB.Point> GetPoints(Element element)
        {
            return from go in GetGeometryObjects(element)
                   where go is Autodesk.Revit.DB.Point
                   select go as Autodesk.Revit.DB.Point;
        }
        /// <summary>
        /// The query is deferred, so geometry is read when the caller enumerates it, outside this
        /// try block. GetGeometryObjects logs its own failures and returns the objects collected so
        /// far.
        /// </summary>
        public static IEnumerable<Solid> GetSolids(this Element element)
        {
            try
            {
                return from go in GetGeometryObjects(element)
                       where go is Solid
                       select go as Solid;
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
                return new List<Solid>();
            }
        }
        #endregion
    }
}
