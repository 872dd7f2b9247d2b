/*
 * Builds anchor geometry for an Anchor model in a Revit document. CreateGeometry places geometry
 * objects around a center point under a transform at a given diameter, and GetOffset reports a
 * distance with no inputs.
 */
using Autodesk.Revit.DB;

using DirectShapeControl.Geometry.Base;
using DirectShapeControl.Model.Anchors;

namespace DirectShapeControl.Geometry.Anchors
{
    public interface IAnchorBuilder
    {
        #region Properties

        Anchor AnchorModel { get; }
        Document Document { get; }

        #endregion

        #region Methods

        System.Collections.Generic.IList<GeometryObject> CreateGeometry
        (
            Transform transform,
            XYZ center,
            double diameter
        );

        double GetOffset();

        #endregion
    }
}
