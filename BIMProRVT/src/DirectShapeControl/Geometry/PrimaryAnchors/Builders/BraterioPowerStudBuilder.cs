/*
 * Builds the power stud anchor as a list of Revit geometry objects. The parts are a threaded
 * cylinder, a hex nut, a coupler disc, a revolved solid for the unthreaded section and an axis
 * line. Every part is positioned from the center point and the dimension set, then moved by the
 * caller's transform.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

using Autodesk.Revit.DB;

using DirectShapeControl.Geometry.Utils;

namespace DirectShapeControl.Geometry.PrimaryAnchors.Builders
{
  [Export(typeof(BraterioBuilder))]
  class BraterioPowerStudBuilder : BraterioBuilder<DirectShapeModel.PrimaryAnchors.Dimensions.BraterioPowerStudDimensions>
  {
    private double AnchorSize => Dimension.AnchorSize.Value;
    private double AnchorRadius => AnchorSize * 0.5;

    /// <summary>
    /// The hex radius and hex height both take the NutHeight value.
    /// </summary>
    private double HexRadius => Dimension.NutHeight.Value;
    private double HexHeight => HexRadius;

    private double CouplerRadius => HexRadius * 1.1;
    
    private double CouplerThickness => Dimension.CouplerThickness.Value;

    private double AnchorLength => Dimension.AnchorLength.Value;
    private double ThreadLength => Dimension.ThreadLength.Value;
    private double UnthreadLength => AnchorLength - ThreadLength;

    /// <summary>
    /// Each read asks the coupler manager again for the coupler geometry that matches the anchor
    /// size.
    /// </summary>
    private DirectShapeControl.Geometry.Couplers.CouplerBuilder Coupler => DirectShapeControl.Geometry.Couplers.Management.CouplerBuilderManager.GetInstance().GetCouplerGeometryByDiameter(Dimension.AnchorSize);
    private double CouplerHalfLength => Coupler.Length * 0.5;

    private double FullHeight => ThreadLength + UnthreadLength;

    public override DirectShapeModel.Enums.RodTopHardware RodTopHardware => DirectShapeModel.Enums.RodTopHardware.PowerStud;

    public override IEnumerable<GeometryObject> CreateGeometry(Transform transform, XYZ center, Document document = null)
    {
      // The nut sits half a coupler length above the center, and the coupler disc sits one hex
      // height above the nut.
      var couplingCenter = center + XYZ.BasisZ.Multiply(CouplerHalfLength);
      var couplerCenter = couplingCenter + XYZ.BasisZ.Multiply(HexHeight);

      // Lengthes
      var start = center + XYZ.BasisZ.Multiply(ThreadLength);
      // The profile is a quadrilateral in the XZ plane whose edge p0–p1 lies on the anchor axis.
      // Revolving it gives a taper from AnchorRadius at the thread top to 1.1 × AnchorRadius at
      // the anchor top.
      var p0 = start;
      var p1 = p0 + XYZ.BasisZ.Multiply(UnthreadLength);
      var p2 = p1 + XYZ.BasisX.Multiply(AnchorRadius * 1.1);
      var p3 = p0 + XYZ.BasisX.Multiply(AnchorRadius);
      var profile = new CurveLoop();
      {
        profile.Append(Line.CreateBound(p0, p1));
        profile.Append(Line.CreateBound(p1, p2));
        profile.Append(Line.CreateBound(p2, p3));
        profile.Append(Line.CreateBound(p3, p0));
      }
      // The profile and its revolve frame both get the same transform, so the profile edge stays
      // on the revolution axis.
      profile.Transform(transform);

      var frame = new Frame(start, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ);
      frame.Transform(transform);

      // The axis line runs from the center over ThreadLength + UnthreadLength, which is the full
      // AnchorLength.
      return new List<GeometryObject>()
      {
        GeometryUtils.CreateCylinder(center, XYZ.BasisZ, ThreadLength, AnchorRadius, transform),
        GeometryUtils.CreateHexNut(transform, couplingCenter, HexRadius, HexHeight),
        GeometryUtils.CreateCylinder(couplerCenter, XYZ.BasisZ, CouplerThickness, CouplerRadius, transform),

        GeometryCreationUtilities.CreateRevolvedGeometry(frame, new List<CurveLoop>
        {
          profile
        }, 0, 2 * Math.PI),

        Line.CreateBound(center, center + XYZ.BasisZ.Multiply(FullHeight)).CreateTransformed(transform)
      };
    }
  }
}
