/*
 * Builds the channel extrusion for one cable hanger tier from the tier model and its wire
 * settings. The profile starts from the trapeze start point, is rotated 180° about X if the tier
 * is inverted, and is then extruded along the transformed X axis.
 */
using Autodesk.Revit.DB;

using static DirectShapeControl.Static.Constants;

using DirectShapeModel.Enums;
using DirectShapeModel.Hangers.Settings;

using NLog;

using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace DirectShapeControl.Geometry.Tiers
{
  public abstract class CableHangerTier : HangerTier
  {
    public abstract CableMultiTierHangerTypes TierType { get; }

    public CableUnistrutHangerSettings HangerProperties { get; set; }

    protected override XYZ GetTrapezeStart(XYZ center)
    {
      var radius = HangerProperties.LeftWire.Radius;
      // The start lies half a channel depth below the center. It is moved left by half of (width +
      // 2 × (left offset − wire radius)).
      var centerOfTrapeze = new XYZ(0.5 * (Tier.TrapezeWidth + 2 * (Tier.LeftOffset - radius)), 0, 0);
      return center - new XYZ(0, 0, 0.5 * Tier.TierSize.ChannelDepth) - centerOfTrapeze;
    }

    public override IEnumerable<GeometryObject> CreateTrapeze(XYZ center, Transform transform)
    {
      double lrRadius = HangerProperties.LeftWire.Diameter * 0.5;
      double rrRadius = HangerProperties.RightWire.Diameter * 0.5;
      // The length spans the width and both offsets minus the two wire radii.
      double trapezeLength = (Tier.TrapezeWidth + Tier.LeftOffset + Tier.RightOffset) - lrRadius - rrRadius;

      CurveLoop profile = CurveLoop.Create(GetTrapezeProfile(center));

      // The profile is flipped only when the tier is invertible and IsInverted holds true; null
      // leaves it unflipped.
      if (Tier.IsInvertible)
      {
        if (Tier.IsInverted.HasValue)
        {
          if (Tier.IsInverted.Value)
          {
            var startPoint = GetTrapezeStart(center);
            profile.Transform(Transform.CreateRotationAtPoint(XYZ.BasisX, Math.PI, startPoint));
          }
        }
      }

      // The profile is transformed before extruding, so the direction vector must be transformed
      // too.
      profile.Transform(transform);

      return new List<GeometryObject>()
      {
        GeometryCreationUtilities.CreateExtrusionGeometry(
          new CurveLoop[] { profile }, transform.OfVector(XYZ.BasisX), trapezeLength
        )
      };
    }
  }
}
