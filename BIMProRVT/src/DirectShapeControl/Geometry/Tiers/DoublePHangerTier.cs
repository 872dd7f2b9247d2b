/*
 * Builds a back-to-back double strut trapeze from two copies of the base channel profile, one
 * flipped, and extrudes each along the placement's X axis over the span between the rods. It is
 * exported under the TrapezeHangerTier contract, so MEF consumers of that type can pick it up,
 * with TierType telling it apart.
 */
using Autodesk.Revit.DB;

using static DirectShapeControl.Static.Constants;

using DirectShapeModel.Catalogs;
using DirectShapeModel.Enums;

using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace DirectShapeControl.Geometry.Tiers
{
  [Export(typeof(TrapezeHangerTier))]
  class DoublePHangerTier : PHangerTier
  {
    public override DirectShapeControl.Model.Enums.TrapezeHangerTierTypes TierType => DirectShapeControl.Model.Enums.TrapezeHangerTierTypes.DoubleStrut;

    public override IEnumerable<GeometryObject> CreateTrapeze(XYZ center, Transform transform)
    {
      double lrRadius = HangerProperties.LeftRod.Diameter * 0.5;
      double rrRadius = HangerProperties.RightRod.Diameter * 0.5;
      // For example, with width 2, offsets of 0.25 each and rod diameters of 0.1, the length is
      // 2.5 − 0.05 − 0.05 = 2.4.
      double trapezeLength = (Tier.TrapezeWidth + Tier.LeftOffset + Tier.RightOffset) - lrRadius - rrRadius;

      var p1 = GetTrapezeStart(center);

      var profilePart = GetTrapezeProfile(center);
      CurveLoop profileOne = CurveLoop.Create(profilePart);
      CurveLoop profileTwo = CurveLoop.Create(profilePart);

      profileOne.Transform(transform);
      // The second channel is the first rotated 180° about X around a point half a channel depth
      // below the start, i.e. at the bottom face, giving two channels back to back.
      profileTwo.Transform(Transform.CreateRotationAtPoint(XYZ.BasisX, Math.PI, p1 - new XYZ(0, 0, 0.5 * Tier.TierSize.ChannelDepth)));
      // The flip comes before placement so it happens in local coordinates; reversing the order
      // would rotate about a local point in world space.
      profileTwo.Transform(transform);

      return new List<GeometryObject>()
      {
        GeometryCreationUtilities.CreateExtrusionGeometry(
          new CurveLoop[] { profileOne }, transform.OfVector(XYZ.BasisX), trapezeLength
        ),
        GeometryCreationUtilities.CreateExtrusionGeometry(
          new CurveLoop[] { profileTwo }, transform.OfVector(XYZ.BasisX), trapezeLength
        )
      };
    }
  }
}
