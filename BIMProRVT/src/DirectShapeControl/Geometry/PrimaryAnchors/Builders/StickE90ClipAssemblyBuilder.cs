/*
 * Builds the StickE 90° clip assembly from the L-clip catalog dimensions, with only the clip
 * geometry and no pin. Its facing rule and upward Z shift match the powder pin builder.
 */
using Autodesk.Revit.DB;

using DirectShapeControl.Geometry.Utils;
using DirectShapeControl.Model.CableHangerSystems;

using DirectShapeModel.CableHangerSystems.Dimensions;
using DirectShapeModel.Catalogs;

using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace DirectShapeControl.Geometry.PrimaryAnchors.Builders
{
  [Export(typeof(BraterioBuilder))]
  class StickE90ClipAssemblyBuilder : BraterioBuilder<DirectShapeModel.PrimaryAnchors.Dimensions.StickPin90ClipAssemblyDimensions>
  {
    private static LClipDimensions LClipDimensions => CatalogRegister.Instance.GetLClipDimensions();

    public override DirectShapeModel.Enums.RodTopHardware RodTopHardware => DirectShapeModel.Enums.RodTopHardware.StickE;

    public override IEnumerable<GeometryObject> CreateGeometry(Transform transform, XYZ center, Document document = null)
    {
      // A nonzero Y picks the facing by its sign; otherwise the sign of X does.
      bool isFaceTopToBottom = center.Y == 0 ? center.X > 0 : center.Y > 0;
      var ecifs = new List<GeometryObject>();
      var lClipDimensions = LClipDimensions;

      double materialThickness = lClipDimensions.MaterialThickness.Value;
      double holeDiamater = (lClipDimensions.SideHoleDiameter.Value * 0.5);
      double verticalpPart = lClipDimensions.Height.Value - materialThickness;
      double shankTransition = (verticalpPart * 0.5) + holeDiamater;
      // This lifts the clip in local Z by the material thickness, half the vertical leg and half
      // the side hole diameter.
      transform = transform * Transform.CreateTranslation(XYZ.BasisZ.Multiply(materialThickness + shankTransition));
      {
        ecifs.AddRange(WireGeometryUtils.CreateLClipGeometry(transform, center, lClipDimensions, isFaceTopToBottom));
      }

      return ecifs;
    }
  }
}
