/*
 * Builds the channel extrusion for one rod-hung trapeze tier. The start point is shifted up or
 * down by half the channel depth depending on inversion. The profile is flipped about that point
 * when the tier is inverted, then transformed and extruded along the transformed X axis.
 */
using Autodesk.Revit.DB;

using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers.Settings;
using static DirectShapeControl.Static.Constants;

using DirectShapeModel.Catalogs;

using NLog;

using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace DirectShapeControl.Geometry.Tiers
{
  public abstract class TrapezeHangerTier : HangerTier
  {
    public abstract TrapezeHangerTierTypes TierType { get; }

    public virtual TrapezeHangerSettings HangerProperties { get; set; }
    
    protected override XYZ GetTrapezeStart(XYZ center)
    {
      // The rod radius is half the left rod diameter.
      var radius = HangerProperties.LeftRod.Diameter * 0.5;
      var centerOfTrapeze = new XYZ(0.5 * (Tier.TrapezeWidth + 2 * (Tier.LeftOffset - radius)), 0, 0);
      var startPoint = center - centerOfTrapeze;

      // A null IsInverted counts as not inverted, so the start sits below the center.
      if(Tier.IsInverted.GetValueOrDefault() == true)
      {
        startPoint += new XYZ(0, 0, 0.5 * Tier.TierSize.ChannelDepth);
      }
      else
      {
        startPoint -= new XYZ(0, 0, 0.5 * Tier.TierSize.ChannelDepth);
      }

      return startPoint;
    }
    
    public override IEnumerable<GeometryObject> CreateTrapeze(XYZ center, Transform transform)
    {
      double lrRadius = HangerProperties.LeftRod.Diameter * 0.5;
      double rrRadius = HangerProperties.RightRod.Diameter * 0.5;
      // For example, a width of 3, offsets of 0.25 and rod diameters of 0.1 give 3.5 − 0.05 − 0.05
      // = 3.4.
      double trapezeLength = (Tier.TrapezeWidth + Tier.LeftOffset + Tier.RightOffset) - lrRadius - rrRadius;

      CurveLoop profile = CurveLoop.Create(GetTrapezeProfile(center));

      if (Tier.IsInvertible)
      {
        if (Tier.IsInverted.HasValue)
        {
          if (Tier.IsInverted.Value)
          {
            // The pivot is above the center for an inverted tier, so the 180° turn about X happens
            // at the channel's top edge.
            var startPoint = GetTrapezeStart(center);
            profile.Transform(Transform.CreateRotationAtPoint(XYZ.BasisX, Math.PI, startPoint));
          }
        }
      }

      // Local geometry is finished before this, so the extrusion direction must use the same
      // transform.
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
