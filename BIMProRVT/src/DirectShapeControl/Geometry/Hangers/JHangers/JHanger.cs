/*
 * Serves as the base for J hanger variants and assembles a full hanger from three parts: the
 * variant's J strap, the geometry of the washer-styled mono-rod base, and a cross bolt. The cross
 * bolt spans the notches at the two ends of the strap. Both the strap and the bolt read
 * JHangerDimensions from HangerDimensions, which UpdateDimensions looks up by the MEP size.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.Hangers.Base.Hangers;
using DirectShapeControl.Geometry.Utils;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers.Dimensions;
using static DirectShapeControl.Static.Constants.Geometry;

namespace DirectShapeControl.Geometry.Hangers.JHangers
{
  public abstract class JHanger : WasherStyledMonoRodHanger
  {
    public abstract JHangerTypes Type { get; }

    protected abstract GeometryObject createJShape(Transform transform, XYZ center);

    public override IList<GeometryObject> CreateHangerGeometry(XYZ center, Transform transform)
    {
      // The strap comes first in the list, followed by the base geometry and then the cross bolt
      // with its two bolts.
      var geometryObjects = new List<GeometryObject> { createJShape(transform, center) };
      geometryObjects.AddRange(base.CreateHangerGeometry(center, transform));
      geometryObjects.AddRange(createCrossBolt(transform, center));
      return geometryObjects;
    }

    public override void UpdateDimensions()
    {
      HangerDimensions = JHangerDimensions.GetDimensionsBySize(_properties.MepSize);
    }

    protected virtual IEnumerable<GeometryObject> createCrossBolt(Transform transform, XYZ center)
    {
      var dimensions = HangerDimensions as JHangerDimensions;
      var d = 0.5 * dimensions.MepSize.Value + dimensions.MaterialThickness.Value;
      var shift = dimensions.MaterialWidth.Value * 0.5;
      var sv = XYZ.BasisY.Multiply(shift);
      center -= sv;
      var A = center - XYZ.BasisX.Multiply(d);
      // The X terms add to 2d and the Z terms cancel, so B equals A + 2d·X, the point c in
      // DefaultJHanger. E, F, top, G and D2 repeat e, f, k, l and j there.
      var B = A + XYZ.BasisX.Multiply(d) - XYZ.BasisZ.Multiply(d) + XYZ.BasisX.Multiply(d) + XYZ.BasisZ.Multiply(d);
      var E = B - XYZ.BasisX.Multiply(d - 0.5 * dimensions.Width.Value) + XYZ.BasisZ.Multiply(dimensions.C.Value + dimensions.D.Value);
      var F = E - XYZ.BasisX.Multiply(dimensions.Width.Value);
      var extrusionDirection = (B - E).Normalize();
      extrusionDirection = new XYZ(-extrusionDirection.X, extrusionDirection.Y, extrusionDirection.Z);
      var top = F + extrusionDirection.Multiply(dimensions.Length.Value);
      var perpToExtrusionDir =
        Transform.CreateRotation(-XYZ.BasisY, System.Math.PI / 2).OfVector((F - top).Normalize());
      var G = top + perpToExtrusionDir.Multiply(dimensions.TopExtension.Value);
      var D2 = A + perpToExtrusionDir.Multiply(dimensions.TopExtension.Value);
      // Adding sv back undoes the half-width shift. This keeps the bolt in the strap's mid plane,
      // running from the midpoint of the lower notch to that of the upper one.
      var point2 = (A + D2).Multiply(0.5) + sv;
      var dir = (G + top).Multiply(0.5) + sv - point2;

      var tr = GeometryUtils.GetRotationTransformByTwoVectorsAtPoint(XYZ.BasisZ, dir.Normalize(), point2);

      // The rotation is applied before the hanger transform and turns a cylinder built along local
      // Z onto dir. The cylinder's length is dir's length and its radius is half of CrossBolt.
      transform = transform.Multiply(tr);

      var result = new List<GeometryObject>()
        { GeometryUtils.CreateCylinder(point2, XYZ.BasisZ, dir.GetLength(), dimensions.CrossBolt.Value / 2, transform) };
      result.AddRange(createCrossBoltBolts(transform, point2, dir.GetLength()));
      return result;
    }

    protected virtual IEnumerable<GeometryObject> createCrossBoltBolts(Transform transform, XYZ center, double crossBoltLength)
    {
      var boltRadius = (HangerDimensions as JHangerDimensions).CrossBolt.Value / Clevis.BOLT_SCALE;
      // Positions are given in the rotated frame, where Z is the bolt axis. One bolt sits one bolt
      // radius before the start and the other at the far end.
      var leftBoltPosition = center - XYZ.BasisZ.Multiply(boltRadius);
      var rightBoltPosition = center + XYZ.BasisZ.Multiply(crossBoltLength);
      return new List<GeometryObject>
      {
        GeometryUtils.CreateBolt(transform, leftBoltPosition, boltRadius),
        GeometryUtils.CreateBolt(transform, rightBoltPosition, boltRadius),
      };
    }
  }
}
