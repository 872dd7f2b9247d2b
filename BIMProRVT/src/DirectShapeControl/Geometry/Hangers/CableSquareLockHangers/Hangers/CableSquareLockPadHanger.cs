using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Autodesk.Revit.DB;
using DirectShapeModel.Enums;

namespace DirectShapeControl.Geometry.Hangers.CableSquareLockHangers.Hangers
{
	[Export(typeof (CableSquareLockHanger))]
	public class CableSquareLockPadHanger : DefaultCableSquareLockHanger
	{
		public override CableSquareLockHangerTypes Type
		{
			get { return CableSquareLockHangerTypes.PAD; }
		}

		public override IList<GeometryObject> BuildGeometry (Transform transform, XYZ geometryCenter, List <XYZ> wiresCenters)
		{
			// The base geometry is lowered by the pad height so the pads fit between it and the
			// given center.
			var height = SaddleStraightPartHeight;
			var padShift = XYZ.BasisZ.Multiply (height);
			var paddedCenter = geometryCenter - padShift;
			var paddedWiresCenters = wiresCenters.Select (wc => wc - padShift).ToList();

			var geometries = base.BuildGeometry (transform, paddedCenter, paddedWiresCenters);

			paddedWiresCenters.ForEach (wire => {
				var isInverted = IsInverted (paddedCenter, wire);

				// Each pad is a rectangle SaddleProfileWidth wide in Y, centered on the wire, and
				// runs SaddleProfileLength along X toward the MEP center; the direction flips for
				// inverted wires.
				var rectStart = wire - XYZ.BasisY.Multiply (SaddleProfileWidth * 0.5);
				var top1 = rectStart + XYZ.BasisY.Multiply (SaddleProfileWidth);
				var top2 = top1 + XYZ.BasisX.Multiply (SaddleProfileLength) * GetInvertionCoefficient (isInverted);
				var bottom = rectStart + XYZ.BasisX.Multiply (SaddleProfileLength) * GetInvertionCoefficient (isInverted);

				var rectC = CurveLoop.Create (new List<Curve>() {
					Line.CreateBound (rectStart, top1),
					Line.CreateBound (top1, top2),
					Line.CreateBound (top2, bottom),
					Line.CreateBound (bottom, rectStart)
				});

				// Pads extrude upward along the local Z by the same pad height, filling the gap left
				// by the shift.
				var extrusionDir = XYZ.BasisZ;

				// Profiles are built in local coordinates, and the transform is applied, to the
				// profile and the extrusion direction, only when it is present and not the identity.
				if (transform != null && !transform.IsIdentity) {
					rectC.Transform (transform);
					extrusionDir = transform.OfVector (XYZ.BasisZ).Normalize();
				}

				geometries.Add (GeometryCreationUtilities
					.CreateExtrusionGeometry (new List <CurveLoop>() { rectC }, extrusionDir, height));
			});

			return geometries;
		}
	}
}
