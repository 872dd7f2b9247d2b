/*
 * Builds a powder pin assembly on a 90° L clip. The clip geometry comes from the shared L-clip
 * catalog dimensions. A pin made of a head and a shank is added below it, offset according to
 * which way the clip faces.
 */
using Autodesk.Revit.DB;

using DirectShapeControl.Geometry.Utils;
using DirectShapeControl.Model.CableHangerSystems;
using static DirectShapeControl.Static.Constants.CableHangerSystemsDefaultValues;

using DirectShapeModel.CableHangerSystems.Dimensions;
using DirectShapeModel.Catalogs;

using BradeLia.Maths.Units;

using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace DirectShapeControl.Geometry.PrimaryAnchors.Builders
{
  [Export(typeof(BraterioBuilder))]
  public class PowderPin90ClipAssemblyBuilder : BraterioBuilder<DirectShapeModel.PrimaryAnchors.Dimensions.PowderPin90ClipAssemblyDimensions>
  {
    private static LClipDimensions LClipDimensions => CatalogRegister.Instance.GetLClipDimensions();

    public override DirectShapeModel.Enums.RodTopHardware RodTopHardware => DirectShapeModel.Enums.RodTopHardware.PowderPin;

    public override IEnumerable<GeometryObject> CreateGeometry(Transform transform, XYZ center, Document document = null)
    {
      // Y decides the facing when it is nonzero, and X decides when Y is zero; (2,0,0) gives true
      // and (0,-1,0) gives false.
      bool isFaceTopToBottom = center.Y == 0 ? center.X > 0 : center.Y > 0;
      var ecifs = new List<GeometryObject>();
      var lClipDimensions = LClipDimensions;

      double materialThickness = lClipDimensions.MaterialThickness.Value;
      // Despite its name, holeDiamater holds the hole radius.
      double holeDiamater = (lClipDimensions.SideHoleDiameter.Value * 0.5);
      double verticalpPart = lClipDimensions.Height.Value - materialThickness;
      double shankTransition = (verticalpPart * 0.5) + holeDiamater;
      // The translation is composed on the right, so it is a local Z shift applied before the
      // caller's transform. For example, Height 2, thickness 0.25 and hole diameter 0.5 give
      // 1.75/2 + 0.25 = 1.125, so the shift is 1.375.
      transform = transform * Transform.CreateTranslation(XYZ.BasisZ.Multiply(materialThickness + shankTransition));
      {
        ecifs.AddRange(WireGeometryUtils.CreateLClipGeometry(transform, center, lClipDimensions, isFaceTopToBottom));
      }

      // The pin is moved in X by half the difference between thickness and top extension, in the
      // direction given by the facing. It is dropped two thicknesses below the center.
      double topOffset = 0.5 * (LClipDimensions.MaterialThickness.Value - LClipDimensions.TopExtension.Value);
      var shank = CreateShank(new XYZ(center.X + (isFaceTopToBottom ? -topOffset : topOffset), center.Y, center.Z - 2 * materialThickness), materialThickness, Dimension.PinLength[LengthUnits.DecimalFeet], transform);
      ecifs.AddRange(shank);
      return ecifs;
    }

    /// <summary>
    /// The head is a cylinder headHeight tall, and the shank starts at the top of the head and runs
    /// shankLength upward; both use the fixed catalog diameters.
    /// </summary>
    private static List<GeometryObject> CreateShank(XYZ headCenter, double headHeight, double shankLength, Transform transform)
    {
      var head = GeometryUtils.CreateCylinder(headCenter, XYZ.BasisZ, headHeight, 0.5 * PowderPin90DegClipAssemblyConstants.HEAD_DIAMETER, transform);
      var shank = GeometryUtils.CreateCylinder(new XYZ(headCenter.X, headCenter.Y, headCenter.Z + headHeight), XYZ.BasisZ, shankLength, 0.5 * PowderPin90DegClipAssemblyConstants.SHANK_DIAMETER, transform);

      return new List<GeometryObject>()
      {
        head,
        shank
      };
    }
  }
}
