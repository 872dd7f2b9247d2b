/*
 * Defines the shared strut channel cross-section for trapeze tiers. GetTrapezeProfile asks the
 * subclass for the profile centre through GetTrapezeStart, then lays out a closed outline around
 * it from the Tier sizes and the kink constants. Subclasses turn that outline into a CurveLoop,
 * may flip it, apply the placement transform and extrude it.
 */
using Autodesk.Revit.DB;

using static DirectShapeControl.Static.Constants;

using System;
using System.Collections.Generic;

namespace DirectShapeControl.Geometry.Tiers
{
  /// <summary>
  /// Base for trapeze tiers: builds a strut channel cross-section in the YZ plane, which subclasses
  /// extrude along X.
  /// </summary>
  public abstract class HangerTier
  {
    protected abstract XYZ GetTrapezeStart(XYZ center);
    public abstract IEnumerable<GeometryObject> CreateTrapeze(XYZ center, Transform transform);

    /// <summary>
    /// Every geometry call reads widths, offsets, channel sizes and inversion flags from Tier, so
    /// it must be assigned before either method runs.
    /// </summary>
    public virtual DirectShapeControl.Model.TrapezeModel Tier { get; set; }

    /// <summary>
    /// Curves run in a closed order around the channel with a lip kink on each side of the top
    /// opening; reordering breaks CurveLoop.Create. Corner arcs pass through midpoints offset by
    /// thickness along the diagonal.
    /// </summary>
    protected virtual IList<Curve> GetTrapezeProfile(XYZ center)
    {
      // Every point differs from p1 only in Y and Z, so the outline lies in the plane through the
      // start point normal to X, the direction subclasses extrude along.
      XYZ p1 = GetTrapezeStart(center);

      var tierWidth = Tier.TierSize.ChannelWidth;
      var channelHeight = Tier.TierSize.ChannelDepth;
      var kw = Static.Constants.Geometry.Trapeze.KINK_WIDTH;
      var kh = Static.Constants.Geometry.Trapeze.KINK_HEIGHT;
      var thikness = Tier.TierSize.ChannelThikness;

      // Profile is centred on the start point: ±halfWidth in Y, ±halfHeight in Z.
      var halfWidth = tierWidth / 2;
      var halfHeight = channelHeight / 2;

      // The pa points trace the right lip and the top-right corner. kh must exceed thikness so
      // that pa1–pa2 is a real segment for Line.CreateBound.
      XYZ pa1 = p1 + new XYZ(0, halfWidth - kw, halfHeight - kh);
      XYZ pa2 = p1 + new XYZ(0, halfWidth - kw, halfHeight - thikness);
      // Each arc is a quarter circle of radius thikness centred on the inner corner. For example,
      // with halfWidth − kw = 0.4, halfHeight = 0.5 and thikness 0.1, the centre is (0.5, 0.4) and
      // pa3 is (0.5 − 0.0707, 0.4 + 0.0707).
      XYZ pa3 = p1 + new XYZ(0, halfWidth - kw + thikness, halfHeight - thikness) + new XYZ(0, -1, 1).Normalize().Multiply(thikness);
      XYZ pa4 = p1 + new XYZ(0, halfWidth - kw + thikness, halfHeight);
      XYZ pa5 = p1 + new XYZ(0, halfWidth - thikness, halfHeight);
      XYZ pa6 = p1 + new XYZ(0, halfWidth - thikness, halfHeight - thikness) + new XYZ(0, 1, 1).Normalize().Multiply(thikness);
      XYZ pa7 = p1 + new XYZ(0, halfWidth, halfHeight - thikness);

      // The pb points run down the right wall, across the bottom and up to the left lip. The lip
      // tops pb9–pb10 and pa4–pa5 need kw greater than twice thikness.
      XYZ pb1 = p1 + new XYZ(0, halfWidth, -halfHeight + thikness);
      XYZ pb2 = p1 + new XYZ(0, halfWidth - thikness, -halfHeight + thikness) + new XYZ(0, 1, -1).Normalize().Multiply(thikness);
      XYZ pb3 = p1 + new XYZ(0, halfWidth - thikness, -halfHeight);
      XYZ pb4 = p1 + new XYZ(0, -halfWidth + thikness, -halfHeight);
      XYZ pb5 = p1 + new XYZ(0, -halfWidth + thikness, -halfHeight + thikness) + new XYZ(0, -1, -1).Normalize().Multiply(thikness);
      XYZ pb6 = p1 + new XYZ(0, -halfWidth, -halfHeight + thikness);
      XYZ pb7 = p1 + new XYZ(0, -halfWidth, halfHeight - thikness);
      XYZ pb8 = p1 + new XYZ(0, -halfWidth + thikness, halfHeight - thikness) + new XYZ(0, -1, 1).Normalize().Multiply(thikness);
      XYZ pb9 = p1 + new XYZ(0, -halfWidth + thikness, halfHeight);
      XYZ pb10 = p1 + new XYZ(0, -halfWidth + kw - thikness, halfHeight);
      XYZ pb11 = p1 + new XYZ(0, -halfWidth + kw - thikness, halfHeight - thikness) + new XYZ(0, 1, 1).Normalize().Multiply(thikness);
      XYZ pb12 = p1 + new XYZ(0, -halfWidth + kw, halfHeight - thikness);
      XYZ pb13 = p1 + new XYZ(0, -halfWidth + kw, halfHeight - kh);
      // pb14 and pb15 give the left lip its thickness. pb16, pb17, pc16 and pc17 then trace the
      // inner walls and floor with sharp corners, inset by thikness.
      XYZ pb14 = p1 + new XYZ(0, -halfWidth + kw - thikness, halfHeight - kh);
      XYZ pb15 = p1 + new XYZ(0, -halfWidth + kw - thikness, halfHeight - thikness);
      XYZ pb16 = p1 + new XYZ(0, -halfWidth + thikness, halfHeight - thikness);
      XYZ pb17 = p1 + new XYZ(0, -halfWidth + thikness, -halfHeight + thikness);
      XYZ pc16 = p1 + new XYZ(0, halfWidth - thikness, -halfHeight + thikness);
      XYZ pc17 = p1 + new XYZ(0, halfWidth - thikness, halfHeight - thikness);
      XYZ pd16 = p1 + new XYZ(0, halfWidth - kw + thikness, halfHeight - thikness);
      XYZ pd17 = p1 + new XYZ(0, halfWidth - kw + thikness, halfHeight - kh);

      // The outline is 22 curves: 6 rounded outer corners and 16 straight lines. pd16 and pd17 run
      // back down the right lip's inner face so that the last line ends on pa1.
      return new List<Curve>()
      {
        Line.CreateBound(pa1, pa2),
        Arc.Create(pa2, pa4, pa3),
        Line.CreateBound(pa4, pa5),
        Arc.Create(pa5, pa7, pa6),
        Line.CreateBound(pa7, pb1),
        Arc.Create(pb1, pb3, pb2),
        Line.CreateBound(pb3, pb4),
        Arc.Create(pb4, pb6, pb5),
        Line.CreateBound(pb6, pb7),
        Arc.Create(pb7, pb9, pb8),
        Line.CreateBound(pb9, pb10),
        Arc.Create(pb10, pb12, pb11),
        Line.CreateBound(pb12, pb13),
        Line.CreateBound(pb13, pb14),
        Line.CreateBound(pb14, pb15),
        Line.CreateBound(pb15, pb16),
        Line.CreateBound(pb16, pb17),
        Line.CreateBound(pb17, pc16),
        Line.CreateBound(pc16, pc17),
        Line.CreateBound(pc17, pd16),
        Line.CreateBound(pd16, pd17),
        Line.CreateBound(pd17, pa1),
      };
    }
  }
}
