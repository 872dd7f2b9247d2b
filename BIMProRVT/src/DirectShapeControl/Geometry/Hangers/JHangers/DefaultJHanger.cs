/*
 * Builds the J strap of the default J hanger as one closed profile in the local XZ plane, extruded
 * along Y by the material width. The points follow one another from the JHangerDimensions held in
 * HangerDimensions. Together they trace an outer lower arc, two legs rising to a flat top of the
 * given Width, an inner outline and a small notch at the lower end of each leg. The loop is built
 * in local coordinates and then moved by the supplied transform.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers.Dimensions;

namespace DirectShapeControl.Geometry.Hangers.JHangers
{
  /// <summary>
  /// Exported as JHanger so that JHangerBuilder's static constructor finds it in the composition
  /// container.
  /// </summary>
  [Export(typeof(JHanger))]
  public class DefaultJHanger : JHanger
  {
    public override JHangerTypes Type => JHangerTypes.DEFAULT;

    private JHangerDimensions _jHangerDimensions => HangerDimensions as JHangerDimensions;

    protected override GeometryObject createJShape(Transform transform, XYZ center)
    {
      var d = _jHangerDimensions;
      var mepSize = d.MepSize.Value;
      var mepSizeHalf = 0.5 * mepSize;
      var dV = mepSizeHalf + d.MaterialThickness.Value;
      // Shifting back half the material width centres the +Y extrusion of that width on the given
      // point.
      center -= XYZ.BasisY.Multiply(d.MaterialWidth.Value / 2);
      var a = center - XYZ.BasisX.Multiply(dV);
      var b = a + XYZ.BasisX.Multiply(dV) - XYZ.BasisZ.Multiply(dV);
      var c = b + XYZ.BasisX.Multiply(dV) + XYZ.BasisZ.Multiply(dV);
      // e and f sit at center ± Width/2 in X and C+D above center in Z, so a Width of 0.5 puts
      // them at X = ±0.25.
      var e = c - XYZ.BasisX.Multiply(dV - 0.5 * d.Width.Value) + XYZ.BasisZ.Multiply(d.C.Value + d.D.Value);
      var f = e - XYZ.BasisX.Multiply(d.Width.Value);
      var extrusionDirection = (c - e).Normalize();
      // Flipping X mirrors the right leg's slope, so the line from f to k runs back down the left
      // leg toward a.
      extrusionDirection = new XYZ(-extrusionDirection.X, extrusionDirection.Y, extrusionDirection.Z);
      var k = f + extrusionDirection.Multiply(d.Length.Value);
      var perpToExtrusionDir =
        Transform.CreateRotation(-XYZ.BasisY, System.Math.PI / 2).OfVector((f - k).Normalize());
      var l = k + perpToExtrusionDir.Multiply(d.TopExtension.Value);
      var dir = (k - f).Normalize();
      var m = l + dir.Multiply(d.MaterialThickness.Value);
      var anotherPerpToExtrusionDir =
        new XYZ(-perpToExtrusionDir.X, perpToExtrusionDir.Y, -perpToExtrusionDir.Z);
      var n = m + anotherPerpToExtrusionDir.Multiply(d.TopExtension.Value + d.MaterialThickness.Value);
      dir = (f - k).Normalize();
      var offsetTop = n + dir.Multiply(d.Length.Value);
      var nL = Line.CreateUnbound(e - XYZ.BasisZ.Multiply(d.MaterialThickness.Value), XYZ.BasisX);
      var mnL = Line.CreateUnbound(n, dir);
      // The inner left edge is trimmed where it meets a horizontal line one thickness below e. If
      // there is no intersection, the edge keeps the full Length.
      if (nL.Intersect(mnL, out var intersectionResultArray) != SetComparisonResult.BothEmpty
      )
      {
        offsetTop = intersectionResultArray[0].XYZPoint;
      }

      var localDx = offsetTop.X - f.X;
      // H mirrors offsetTop across the centre's X. With f.X −0.25, Width 0.5 and offsetTop.X −0.1,
      // localDx is 0.15 and H.X is 0.1.
      var H = offsetTop + XYZ.BasisX.Multiply(d.Width.Value - localDx * 2);
      var mm = c - XYZ.BasisX.Multiply(d.MaterialThickness.Value);
      var g = mm - XYZ.BasisX.Multiply(mepSizeHalf) - XYZ.BasisZ.Multiply(mepSizeHalf);
      var j = a + perpToExtrusionDir.Multiply(d.TopExtension.Value);
      var i = j + dir.Multiply(d.MaterialThickness.Value);
      var h = i + anotherPerpToExtrusionDir.Multiply(d.TopExtension.Value + d.MaterialThickness.Value);


      // The curves must join end to start in this order and close back at a, so reordering them
      // breaks the loop.
      var shape = CurveLoop.Create(new List<Curve>
      {
        Arc.Create(a, c, b), //s0
        Line.CreateBound(c, e), //s1
        Line.CreateBound(e, f), //s2
        Line.CreateBound(f, k), //s3
        Line.CreateBound(k, l), //s4
        Line.CreateBound(l, m), //s5
        Line.CreateBound(m, n), //s6
        Line.CreateBound(n, offsetTop), //s7
        Line.CreateBound(offsetTop, H), //s8
        Line.CreateBound(H, mm), //s9
        Arc.Create(mm, h, g), //s10
        Line.CreateBound(h, i),//s11
        Line.CreateBound(i, j), //s12
        Line.CreateBound(j, a) //s13
      });
      shape.Transform(transform);
      return GeometryCreationUtilities.CreateExtrusionGeometry(new[] { shape },
        transform.OfVector(XYZ.BasisY), d.MaterialWidth.Value);
    }
  }
}
