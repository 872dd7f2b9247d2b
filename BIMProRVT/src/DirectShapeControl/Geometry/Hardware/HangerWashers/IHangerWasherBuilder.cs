/*
 * Builds one washer geometry object at a center for a rod diameter, and gives the washer's height
 * for the same diameter.
 */
using Autodesk.Revit.DB;

using DirectShapeControl.Geometry.Base;

namespace DirectShapeControl.Geometry.Hardware.HangerWashers
{
    public interface IHangerWasherBuilder
    {
        #region Methods

        GeometryObject CreateGeometry(Transform transform, XYZ center, double rodDiameter);

        double GetHeight(double rodDiameter);

        #endregion
    }
}
