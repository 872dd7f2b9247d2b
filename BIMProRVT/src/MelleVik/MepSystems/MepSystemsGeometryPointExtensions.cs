/*
 * Converts points from the SydeNor geometry model into Revit XYZ points, one at a time or as a
 * list, with the list form calling ToPoint for each element.
 */
using SydeNor.MepSystems.Geometry;
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace MelleVik.MepSystems {
    public static class MepSystemsGeometryPointExtensions {
        public static XYZ ToPoint(this SydeNor.MepSystems.Geometry.Point point) {
            if(point != null) {
                return new XYZ(point.X, point.Y, point.Z);
            } else {
                // A null point becomes the origin instead of throwing.
                return XYZ.Zero;
            }
        }

        public static List<XYZ> ToPointList(this List<SydeNor.MepSystems.Geometry.Point> pointList) {
            List<XYZ> adskPointList = new List<XYZ>();
            // A null input list yields an empty list, never null.
            if(pointList != null) {
                foreach(SydeNor.MepSystems.Geometry.Point point in pointList) {
                    adskPointList.Add(point.ToPoint());
                }
            }
            return adskPointList;
        }
    }
}
