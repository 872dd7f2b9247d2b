/*
 * Creates the default split ring as solids: a half-ring profile with a side flange, drawn in local
 * coordinates around the MEP center, plus a copy turned half a turn about X to form the other
 * half. Both profiles are transformed and extruded by the material width, and then a top rod
 * cylinder, a side cylinder and a bolt with a hex nut are added. All sizes are read in decimal
 * feet.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers.Dimensions;
using DirectShapeControl.Geometry.Utils;
using BradeLia.Maths;
using BradeLia.Maths.Units;

namespace DirectShapeControl.Geometry.Hangers.SplitRingHangers.Hangers
{
	[Export(typeof(SplitRingHanger))]
	public class DefaultSplitRingHanger : SplitRingHanger
	{
		public override SplitRingHangerTypes SplitRingHangerType
		{
			get { return SplitRingHangerTypes.DEFAULT; }
		}

		public override IList<GeometryObject> CreateHangerGeometry (XYZ center, Transform transform)
		{
			var dimensions = HangerDimensions as SplitRingHangerDimensions;

			var materialWidth = dimensions.MaterialWidth [LengthUnits.DecimalFeet];

			var profile = CurveLoop.Create (GetProfile (dimensions, center));
			// The inversion uses the untransformed center and X axis, so it must happen before the
			// transforms below.
			var invertedProfile = InvertCurveLoop (profile, center);

			profile.Transform (transform);
			invertedProfile.Transform (transform);

			var transformedBasisY = transform.OfVector (XYZ.BasisY);

			List<GeometryObject> geometries = new List<GeometryObject> ();

			// The opposite directions make both halves cover the same band: the profile lies at
			// +width/2 in Y and runs toward -Y, and the inverted profile lies at -width/2 and runs
			// toward +Y.
			geometries.Add (GeometryCreationUtilities.CreateExtrusionGeometry (new CurveLoop[] { profile }, -transformedBasisY, materialWidth));
			geometries.Add (GeometryCreationUtilities.CreateExtrusionGeometry (new CurveLoop[] { invertedProfile }, transformedBasisY, materialWidth));

			geometries.Add (GetRodCylinderGeometry (dimensions, center, transform));
			geometries.Add (GetSideCylinderGeometry (dimensions, center, transform));
			geometries.Add (GetBoltGeometry (dimensions, center, transform));

			return geometries;
		}

		private Solid GetRodCylinderGeometry (SplitRingHangerDimensions dimensions, XYZ center, Transform transform)
		{
			var mepSize = dimensions.MepSize [LengthUnits.DecimalFeet] / 2;
			var rodSize = dimensions.RodSize [LengthUnits.DecimalFeet];
			var rodLength = dimensions.TopExtension [LengthUnits.DecimalFeet];
			var width = dimensions.MaterialWidth [LengthUnits.DecimalFeet];
			var thickness = dimensions.MaterialThickness [LengthUnits.DecimalFeet];

			// MepSize is halved to a radius, and the rod starts at the radius plus half the
			// thickness, the middle of the strap's top.
			var cylinderCenter = center + new XYZ (0, 0, mepSize + thickness / 2);

			return GeometryUtils.CreateCylinder (cylinderCenter, XYZ.BasisZ, rodLength, rodSize / 2, transform);
		}

		private Solid GetSideCylinderGeometry (SplitRingHangerDimensions dimensions, XYZ center, Transform transform)
		{
			var shift = dimensions.MaterialThickness [LengthUnits.DecimalFeet] / 2;
			var mepSize = dimensions.MepSize [LengthUnits.DecimalFeet] / 2;
			var width = dimensions.MaterialWidth [LengthUnits.DecimalFeet];
			var thickness = dimensions.MaterialThickness [LengthUnits.DecimalFeet];

			// Placed on the -X side, past the ring radius and the strap thickness, with a radius
			// of half the thickness.
			var cylinderCenter = center + new XYZ (-mepSize - thickness - shift + 0.005, -width / 4, 0);

			return GeometryUtils.CreateCylinder (cylinderCenter, XYZ.BasisY, width / 2, shift, transform);
		}

		private Solid GetBoltGeometry (SplitRingHangerDimensions dimensions, XYZ center, Transform transform)
		{
			var mepSize = dimensions.MepSize [LengthUnits.DecimalFeet] / 2;
			var thickness = dimensions.MaterialThickness [LengthUnits.DecimalFeet];
			var width = dimensions.MaterialWidth [LengthUnits.DecimalFeet];

			// The bolt sits midway between the outer arc end at r + t and the flange tip at r +
			// SidePartSize: for r 0.5, SidePartSize 0.2 and t 0.02 this gives 0.5 + 0.09 + 0.02 =
			// 0.61.
			var xShift = mepSize + (dimensions.SidePartSize - thickness) / 2d + thickness;
			var bodyLength = 3 * thickness;

			var bodyVector = new XYZ (xShift, 0, -(thickness * 1.25));
			var bodyCenter = center + bodyVector;
			var nutCenter = bodyCenter + new XYZ (0, 0, -(thickness / 2));

			var body = GeometryUtils.CreateCylinder (bodyCenter, XYZ.BasisZ, bodyLength, 0.010416, transform);
			var nut = GeometryUtils.CreateHexNut (transform, nutCenter, 0.015625, thickness/2) as Solid;
			var fixated = BooleanOperationsUtils.ExecuteBooleanOperation (body, nut, BooleanOperationsType.Union);

			return fixated;
		}

		private List<Curve> GetProfile (SplitRingHangerDimensions dimensions, XYZ center)
		{
			var mepSize = dimensions.MepSize [LengthUnits.DecimalFeet] / 2;
			var thickness = dimensions.MaterialThickness [LengthUnits.DecimalFeet];
			var width = dimensions.MaterialWidth [LengthUnits.DecimalFeet];

			var sideCenter = center - new XYZ (0, -width / 2, 0);

			var tangentPos = sideCenter + new XYZ (-mepSize, 0, thickness / 4);
			var startPos = sideCenter + new XYZ (0, 0, mepSize);
			var tangentZeroPos = sideCenter + new XYZ (mepSize, 0, thickness / 4);

			var tangentZero2 = tangentZeroPos + new XYZ (dimensions.SidePartSize, 0, 0);
			var tangentOne2 = tangentZero2 + new XYZ (0, 0, thickness);

			var tangentZeroZero2 = new XYZ (tangentZeroPos.X + thickness, sideCenter.Y, tangentOne2.Z);

			var tangentOne = startPos + new XYZ (0, 0, thickness);

			var tangentOneZero = tangentPos + new XYZ (-thickness, 0, 0);

			// Arc.Create takes the two ends and then a point on the arc, so the inner arc runs
			// from (-r, t/4) over (0, r) to (r, t/4); the loop then goes out along the flange, up
			// one thickness, back to r + t, over the outer arc to (-r - t, t/4), and closes at the
			// start.
			return new List<Curve> () {
				Arc.Create (tangentPos, tangentZeroPos, startPos),
				Line.CreateBound (tangentZeroPos, tangentZero2),
				Line.CreateBound (tangentZero2, tangentOne2),
				Line.CreateBound (tangentOne2, tangentZeroZero2),
				Arc.Create (tangentZeroZero2, tangentOneZero, tangentOne),
				Line.CreateBound (tangentOneZero, tangentPos)
			};
		}

		private CurveLoop InvertCurveLoop (CurveLoop curveLoop, XYZ center)
		{
			var line = Line.CreateUnbound (center, XYZ.BasisX);
			// A half turn about X through the center maps each offset (x, y, z) to (x, -y, -z), so
			// the half ring moves below the center while its flange stays on +X.
			var rotation = Transform.CreateRotationAtPoint (line.Direction, System.Math.PI, center);

			var newCurveLoop = new CurveLoop ();
			foreach (var curve in curveLoop) {
				var newCurve = curve.CreateTransformed (rotation);
				newCurveLoop.Append (newCurve);
			}

			return newCurveLoop;
		}
	}
}
