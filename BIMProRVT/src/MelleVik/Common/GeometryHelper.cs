using Autodesk.Revit.DB;
using MelleVik.MepSystems;
using BradeLia.Revit.Extensions;
using BradeLia.Logging;
using System;
using System.Collections.Generic;

namespace MelleVik.Common
{
    /// <summary>
    /// Geometry helpers for hanger elements: bounding-box tests, end points of line-based or family
    /// elements, summed area and volume, and line creation that tolerates degenerate input.
    /// </summary>
    public static class GeometryHelper
    {
        /// <summary>
        /// 1/32 inch expressed in feet (1/32 / 12 = 0.0026041666...), the same value as
        /// Tolerance.Length; Revit internal lengths are in feet.
        /// </summary>
        private const double LengthTolerance = 0.0026041666666667; //inches in feet

        /// <summary>
        /// Static, so once set it stays set for the rest of the session and is shared across all
        /// calls.
        /// </summary>
        private static bool bHaveShownError = false;

        /// <summary>
        /// Inclusive on every face, so a point lying exactly on the box surface counts as inside.
        /// The box is taken as axis-aligned in its own Min/Max coordinates, and any Transform on
        /// the box is not applied.
        /// </summary>
        public static bool BoundingBoxContainsPoint(BoundingBoxXYZ bbox, XYZ pt)
        {
            if (bbox.Min.X <= pt.X && bbox.Min.Y <= pt.Y && bbox.Min.Z <= pt.Z
                && bbox.Max.X >= pt.X && bbox.Max.Y >= pt.Y && bbox.Max.Z >= pt.Z)
                return true;
            else return false;
        }

        /// <summary>
        /// Returns true and fills both points only when a curve or a recognised geometry pattern is
        /// found; on false the ref arguments keep whatever the caller passed in.
        /// </summary>
        public static bool GetStartAndEndPoints(Element element, ref XYZ startPoint, ref XYZ endPoint)
        {
            Curve curve = null;
            // Only the LocationCurve branch is used; a point-located family instance falls through
            // to the geometry scan below.
            var location = element.GetLocation();
            //get the start and end points of the element
            if (location is LocationCurve)
            {
                curve = (location as LocationCurve).Curve;
            }
            else if (element is FamilyInstance)
            {
                // Default Options, so the geometry comes at the default detail level rather than
                // Fine.
                GeometryElement geometryElement = (element as FamilyInstance).get_Geometry(new Options());
                foreach (GeometryObject geo in geometryElement)
                {
                    if (geo is GeometryInstance)
                    {
                        // GetInstanceGeometry gives the geometry already transformed into model
                        // coordinates, so the returned points are in project space.
                        GeometryElement geoInstance = (geo as GeometryInstance).GetInstanceGeometry();
                        if (geoInstance != null)
                        {
                            // Solids and other curve types inside the instance are ignored; only
                            // lines and arcs decide the pattern.
                            List<Line> lines = new List<Line>();
                            List<Arc> arcs = new List<Arc>();

                            foreach (GeometryObject obj in geoInstance)
                            {
                                if (obj is Line)
                                {
                                    lines.Add(obj as Line);
                                }
                                else if (obj is Arc)
                                {
                                    arcs.Add(obj as Arc);
                                }
                            }

                            // Line, arc, line, taken as a bend: start is the first line's start
                            // and end is the second line's end. This relies on the enumeration
                            // order of the geometry objects.
                            if (lines.Count == 2 && arcs.Count == 1)
                            {
                                startPoint = lines[0].GetEndPoint(0);
                                endPoint = lines[1].GetEndPoint(1);

                                return true;
                            }
                            else if (lines.Count == 0 && arcs.Count == 1)
                            {
                                startPoint = arcs[0].GetEndPoint(0);
                                endPoint = arcs[0].GetEndPoint(1);

                                return true;
                            }
                            else if (lines.Count >= 1 && arcs.Count == 0)
                            {
                                startPoint = lines[0].GetEndPoint(0);
                                endPoint = lines[0].GetEndPoint(1);

                                return true;
                            }
                            else
                            {
                                // Any other mix, for example two arcs, returns nothing for this
                                // instance and moves on to the next geometry object. The flag is
                                // only set once.
                                if (!bHaveShownError)
                                {
                                    bHaveShownError = true;
                                }
                            }
                        }
                    }
                }
            }

            // Reached for LocationCurve elements, or when no instance geometry matched a pattern,
            // in which case curve is still null and the method returns false.
            if (curve != null)
            {
                startPoint = curve.GetEndPoint(0);
                endPoint = curve.GetEndPoint(1);

                return true;
            }

            return false;
        }

        /// <summary>
        /// This method will return the surface area 'area' of the passed in
        /// <paramref name="element"/>
        /// </summary>
        public static double GetSurfaceArea(Element element)
        {
            // Fine detail so the summed area covers the full modelled solids and not a coarse
            // representation.
            Options opt = new Options();
            opt.DetailLevel = ViewDetailLevel.Fine;
            return GetSurfaceArea(element.get_Geometry(opt));
        }

        /// <summary>
        /// This method will return the volume 'volume' of the passed in
        /// <paramref name="element"/>
        /// </summary>
        public static double GetVolume(Element element)
        {
            // Fine detail, kept the same as GetSurfaceArea so area and volume come from the same
            // geometry.
            Options opt = new Options();
            opt.DetailLevel = ViewDetailLevel.Fine;
            return GetVolume(element.get_Geometry(opt));
        }

        /// <summary>
        /// This is a recursive method that will go through the geometry elements that can contain solid or instances
        /// of elements that can have solid.
        /// </summary>
        /// <param name="geometryElement">Object that contains the geometry information for the element.</param>
        private static double GetSurfaceArea(GeometryElement geometryElement)
        {
            // Result is in square feet. Nested instances are included by recursion, and empty
            // geometry gives 0.
            double area = 0;
            foreach (GeometryObject geomObj in geometryElement)
            {
                // Curves, meshes and other non-solid objects add nothing.
                if (geomObj is Solid)
                {
                    area += (geomObj as Solid).SurfaceArea;
                }
                else if (geomObj is GeometryInstance)
                {
                    area += GetSurfaceArea((geomObj as GeometryInstance).GetInstanceGeometry());
                }
            }
            return area;
        }

        /// <summary>
        /// This is a recursive method that will go through the geometry elements that can contain solid or instances
        /// of elements that can have solid.
        /// </summary>
        /// <param name="geometryElement">Object that contains the geometry information for the element.</param>
        private static double GetVolume(GeometryElement geometryElement)
        {
            // Result is in cubic feet; empty or solid-free geometry gives 0.
            double volume = 0;
            foreach (GeometryObject geomObj in geometryElement)
            {
                if (geomObj is Solid)
                {
                    volume += (geomObj as Solid).Volume;
                }
                else if (geomObj is GeometryInstance)
                {
                    volume += GetVolume((geomObj as GeometryInstance).GetInstanceGeometry());
                }
            }
            return volume;
        }

        /// <summary>
        /// By default never returns null: a segment that is too short, or one that fails to build,
        /// is swapped for a short vertical line. Pass true to get null instead.
        /// </summary>
        public static Line CreateLineBounded(XYZ startPt, XYZ endPt, bool returnNullIfLengthLessThanTolerance = false)
        {
            // Distances at or below 1/32 inch are treated as degenerate, because Line.CreateBound
            // rejects points closer than Revit's short-curve tolerance.
            if (startPt.DistanceTo(endPt) > LengthTolerance)
            {
                try
                {
                    return Line.CreateBound(startPt, endPt);
                }
                catch (Exception ex)
                {
                    // A failed CreateBound is logged and then falls through to the fallback below
                    // instead of throwing.
                    Log.Instance.Error(ex);
                }
            }

            //Just return some arbitrary line (can't be null as this throws errors everywhere) if we can't make a real one.
            if (returnNullIfLengthLessThanTolerance)
                return null;
            else
                return Line.CreateBound(startPt, startPt + XYZ.BasisZ * LengthTolerance);
        }
    }
}
