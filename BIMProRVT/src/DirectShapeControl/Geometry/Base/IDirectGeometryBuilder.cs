/*
 * Builds a list of Revit geometry objects from a transform, with an overload that also takes an
 * explicit center point.
 */
using Autodesk.Revit.DB;

namespace DirectShapeControl.Geometry.Base
{
    public interface IDirectGeometryBuilder
    {
        #region Methods

        System.Collections.Generic.IList<GeometryObject> BuildGeometry
        (
            Transform transform
        );

        System.Collections.Generic.IList<GeometryObject> BuildGeometry
        (
            Transform transform,
            XYZ center
        );

        #endregion
    }
}
