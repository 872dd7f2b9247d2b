/*
 * Hanger that can build one insulation insert geometry object for an MEP size.
 */
using Autodesk.Revit.DB;

namespace DirectShapeControl.Geometry.Hangers.Base.Hangers
{
    public interface IInsulationInsertableHanger
    {
        #region Methods

        GeometryObject CreateInsulationInsert(Transform transform, XYZ center, double mepSize);

        #endregion
    }
}
