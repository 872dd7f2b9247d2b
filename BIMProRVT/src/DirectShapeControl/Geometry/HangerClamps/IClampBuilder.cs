/*
 * Creates hanger clamp geometry around a center, either from a RodModel or from an explicit rod
 * diameter and clamp angle. Both overloads take an isStrapHanger flag that defaults to false.
 */
using Autodesk.Revit.DB;

using DirectShapeControl.Geometry.Base;
using DirectShapeControl.Model;

using System.Collections.Generic;

namespace DirectShapeControl.Geometry.HangerClamps
{
    public interface IClampBuilder
    {
        #region Methods

        IEnumerable<GeometryObject> CreateGeometry(Transform transform, XYZ center, RodModel rodModel, bool isStrapHanger = false);

        IEnumerable<GeometryObject> CreateGeometry(Transform transform, XYZ center, double rodDiameter, double clampAngle, bool isStrapHanger = false);

        #endregion
    }
}
