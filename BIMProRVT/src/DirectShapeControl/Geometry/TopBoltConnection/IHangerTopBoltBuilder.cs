/*
 * Builds top bolt connection geometry at a point for a shift and a rod diameter, with optional nut
 * and washer names. GetLenghtShift takes the same diameter and names and reports a length shift.
 */
using Autodesk.Revit.DB;

using DirectShapeControl.Geometry.Base;
using System.Collections.Generic;

namespace DirectShapeControl.Geometry.TopBoltConnection
{
    public interface IHangerTopBoltBuilder
    {
        #region Methods

        IEnumerable<GeometryObject> CreateGeometry
        (
            Transform transform,
            XYZ point,
            double shift,
            double rodDiameter,
            string nutName = null,
            string washerName = null
        );

        double GetLenghtShift(double rodDiameter, string nutName = null, string washerName = null);

        #endregion
    }
}
