/*
 * Adds sizing queries to the clamp builder: minimum and maximum tolerance for a rod diameter,
 * width shift and beam width. The heavy variant adds only a rod offset.
 */
using Autodesk.Revit.DB;

using DirectShapeControl.Model;

namespace DirectShapeControl.Geometry.HangerClamps
{
    public interface IHangerClampBuilder : IClampBuilder
    {
        #region Methods

        double GetMinTolerance(double rodDiameter);

        double GetMaxTolerance(double rodDiameter);

        double GetWidthShift();

        double GetBeamWidth();

        #endregion
    }

    public interface IHangerHeavyClampBuilder : IClampBuilder
    {
        #region Methods

        double GetRodOffset();

        #endregion
    }
}
