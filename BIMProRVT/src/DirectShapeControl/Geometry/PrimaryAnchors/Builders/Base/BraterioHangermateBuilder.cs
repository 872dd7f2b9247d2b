/*
 * Supplies shared sizes for hangermate builders, all derived from the dimension set. For example,
 * a HexSize of 1.0 gives a hex radius and height of 0.5, a coupler radius of 0.6 and a coupler
 * height of about 0.167.
 */
using Autodesk.Revit.DB;

using DirectShapeControl.Geometry.Utils;

using DirectShapeModel.PrimaryAnchors.Dimensions.Hangermates;

namespace DirectShapeControl.Geometry.PrimaryAnchors.Builders.Base
{
  abstract class BraterioHangermateBuilder<T> : BraterioBuilder<T> where T : BraterioHangermateDimensions
  {
    protected virtual double HexRadius => Dimension.HexSize.Value * 0.5;
    protected virtual double HexHeight => HexRadius;

    protected virtual double HexCouplerRadius => HexRadius * 1.2;
    protected virtual double HexCouplerHeight => HexHeight / 3;

    /// <summary>
    /// The screw radius is half of ScrewSize, and the screw height is ScrewLength used as is.
    /// </summary>
    protected virtual double ScrewRadius => Dimension.ScrewSize.Value * 0.5;
    protected virtual double ScrewHeight => Dimension.ScrewLength.Value;
  }
}
