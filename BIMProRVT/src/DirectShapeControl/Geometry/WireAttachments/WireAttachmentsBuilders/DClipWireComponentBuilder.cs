/*
 * Builds Revit solid geometry for a D-clip wire secondary anchor, and gives the translation where
 * a male bolt connects to it; MEF exports the class as an IWireAttachmentBuilder keyed by
 * WireAttachmentType. CreateGeometry checks the wire's anchor dimensions and composes one
 * transform that turns the clip a quarter turn about Z at the touch point and shifts it off the
 * wire. It then extrudes two flat plates stacked 1.5 thicknesses apart and a curved band joining
 * them. CreateClipProfile and CreateArcProfile build their loops in local coordinates and receive
 * that shared transform. GetConnectionTransform takes its sizes from the catalog's D-clip entry
 * through ConvertDimensions.
 */
namespace DirectShapeControl.Geometry.WireAttachments.WireAttachmentsBuilders
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel.Composition;

	using Autodesk.Revit.DB;

	using BradeLia.Maths.Units;

	using DirectShapeControl.Geometry.CableHangerSystems;
	using DirectShapeControl.Geometry.Utils;
	using DirectShapeControl.Model;
	using DirectShapeControl.Model.CableHangerSystems;

	using DirectShapeModel;
	using DirectShapeModel.CableHangerSystems.WireAttachments.Dimensions.WireAttachment;
	using DirectShapeModel.Catalogs;
	using DirectShapeModel.Enums;

	/// <summary>
	/// This is a WireAttachmentBuilder that represents a D-Clip
	/// section.
	/// </summary>
	[Export(typeof(IWireAttachmentBuilder))]
	public class DClipWireComponentBuilder : ISecondaryAnchorBuilder
	{
		/// <inherit-doc/>
		public WireSecondaryAnchorTypes WireAttachmentType
		{
			get
			{
				return WireSecondaryAnchorTypes.D_CLIP_WIRE_COMPONENT;
			}
		}

		/// <inherit-doc/>
		public IList<GeometryObject> CreateGeometry(Transform transform, XYZ wireTouchPoint, WireModel wire, bool isInverted = false)
		{
			WireAttachmentDimensions wireAttachmentDimensions = wire.WireSecondaryAnchorDimensions;
			double totalDiam = wire.Diameter;

			DClipDimensions dimensions;
			// The assignment inside the condition checks the runtime class and captures the cast,
			// so dimensions is non-null past this point; a wrong anchor type or class throws.
			if (wireAttachmentDimensions.WireSecondaryAnchorType != this.WireAttachmentType ||
				(dimensions = wireAttachmentDimensions as DClipDimensions) == null)
			{
				throw new ArgumentException(
						"Wire attachment model that corresponds to SKU " +
						wireAttachmentDimensions.Name +
						" is not supported by this geometry builder",
						"dimensions");
			}

			double t = dimensions.MaterialThickness;
			double innerRadiusInMeters = totalDiam * 0.5;
			// Half of the scaled clip length (SmallClipToFullClipLengthRatio times L), used with
			// the wire radius to push the clip off the touch point.
			double clipToCenterShift = (DirectShapeConstants.SecondaryAnchorConstants.SmallClipToFullClipLengthRatio * dimensions.L).Value * 0.5;

			// Transforms compose right to left: the translation first moves the clip by
			// -(clipToCenterShift + radius) on X and by -1.5 t + radius on Z. The clip is then
			// turned 90 degrees about Z around the touch point, and the caller's transform applies
			// last.
			transform =
					transform *
					Transform.CreateRotationAtPoint(XYZ.BasisZ, 0.5 * Math.PI, wireTouchPoint) *
					Transform.CreateTranslation(new XYZ(-clipToCenterShift - innerRadiusInMeters, 0, -t * 1.5 + innerRadiusInMeters));

			// The first plate is extruded one material thickness along the transformed Z, starting
			// at the touch point.
			Solid clip1SurfaceSweptSolid =
					GeometryCreationUtilities.CreateExtrusionGeometry(this.CreateClipProfile(wireTouchPoint, dimensions, transform), transform.OfVector(XYZ.BasisZ), t);
			// The second plate starts 1.5 thicknesses above the first, so with both t thick a gap
			// of 0.5 t separates them; t 0.004 puts plate one at 0 to 0.004 and plate two at 0.006
			// to 0.010.
			XYZ clip2Center = wireTouchPoint + XYZ.BasisZ.Multiply(t * 1.5);
			Solid clip2SurfaceSweptSolid =
					GeometryCreationUtilities.CreateExtrusionGeometry(this.CreateClipProfile(clip2Center, dimensions, transform), transform.OfVector(XYZ.BasisZ), t);
			// The band width is a fixed fraction of W; CreateArcProfile sets its profile at +Y
			// half this width, so extruding along -Y by the full width centres the band on the
			// plates.
			double arcWidth = DirectShapeConstants.SecondaryAnchorConstants.ArcWidthToFullClipWidthRatio * dimensions.W.Value;

			Solid arcSurfaceSweptSolid =
					GeometryCreationUtilities.CreateExtrusionGeometry(
							this.CreateArcProfile(wireTouchPoint, clip2Center, totalDiam, dimensions, transform), transform.OfVector(-XYZ.BasisY), arcWidth);

			return new List<GeometryObject>() { clip1SurfaceSweptSolid, clip2SurfaceSweptSolid, arcSurfaceSweptSolid };
		}

		/// <inheritdoc />
		public Transform GetConnectionTransform(BoltConnectorType connectorType, WireModel wire, double? avaliableInsertDistance = null)
		{
			DClipDimensions dimensions = this.ConvertDimensions(wire.WireSecondaryAnchorDimensions);

			double wireRadius = wire.Radius;
			// Holds the same value as clipToCenterShift in CreateGeometry; the quarter turn about
			// Z there maps local -X onto -Y, which is why the offset appears on Y here.
			double clearanceHoleRadius = (DirectShapeConstants.SecondaryAnchorConstants.SmallClipToFullClipLengthRatio * dimensions.L).Value * 0.5;
			double materialThickness = dimensions.MaterialThickness;

			switch (connectorType)
			{
			case BoltConnectorType.Male:
				// Offsets by the wire radius plus half the scaled clip length along -Y, and by the same Z
				// lift as CreateGeometry, so a bolt lands on the clip hole.
				return Transform.CreateTranslation(new XYZ(0, -(wireRadius + clearanceHoleRadius), -materialThickness * 1.5 + wireRadius));
			case BoltConnectorType.Female:
				// Only a male connector is supported; a female request throws instead of returning
				// an offset.
				throw new InvalidOperationException("The D-Clip cannot be connected using a female connector.");
			default:
				// Any other connector type gets no offset.
				return Transform.CreateTranslation(XYZ.Zero);
				
			}
		}

		private CurveLoop[] CreateClipProfile(XYZ center, DClipDimensions dimensions, Transform transform)
		{
			// s scales the full clip length L by SmallClipToFullClipLengthRatio; half of it sets
			// how far the straight side and the rounded end reach from center on X.
			Length s = DirectShapeConstants.SecondaryAnchorConstants.SmallClipToFullClipLengthRatio * dimensions.L;

			double radiusInMeters = dimensions.ClearenceHoleSize.Value * 0.5;
			double clipWidthInMeters = dimensions.W.Value * 0.5;
			double clipLength = s.Value * 0.5;

			// Points 1 to 4 outline a rectangle from center.X to center.X + clipLength across the
			// full width W; point5 lies clipLength behind center and is where the rounded end
			// passes.
			XYZ point1 = new XYZ(center.X + clipLength, center.Y + clipWidthInMeters, center.Z);
			XYZ point2 = new XYZ(center.X + clipLength, center.Y - clipWidthInMeters, center.Z);
			XYZ point3 = new XYZ(center.X, center.Y - clipWidthInMeters, center.Z);
			XYZ point4 = new XYZ(center.X, center.Y + clipWidthInMeters, center.Z);
			XYZ point5 = new XYZ(center.X - clipLength, center.Y, center.Z);

			// Arc.Create takes the two ends first and a point on the arc third, so the curve runs
			// from point3 to point4 through point5, and the last line closes the loop at point1.
			List<Curve> curveLoop =
					new List<Curve>()
						{
								Line.CreateBound(point1, point2),
								Line.CreateBound(point2, point3),
								Arc.Create(point3, point4, point5),
								Line.CreateBound(point4, point1)
						};

			CurveLoop clipLoop = CurveLoop.Create(curveLoop);
			// A null or identity transform leaves the outline where it was built.
			if (transform != null && !transform.IsIdentity)
			{
				clipLoop.Transform(transform);
			}

			// The circle at center, with a radius of half the clearance hole size, lies inside the
			// outline, so the extrusion treats it as a hole.
			CurveLoop holeLoop = GeometryUtils.CreateCircleExtrusionProfile(center, XYZ.BasisZ, radiusInMeters, transform);

			return new CurveLoop[] { clipLoop, holeLoop };
		}

		private CurveLoop[] CreateArcProfile(
				XYZ clip1Center,
				XYZ clip2Center,
				double innerDiameter,
				DClipDimensions dimensions,
				Transform transform)
		{
			double clipLength = (DirectShapeConstants.SecondaryAnchorConstants.SmallClipToFullClipLengthRatio * dimensions.L).Value * 0.5;
			double arcWidth = DirectShapeConstants.SecondaryAnchorConstants.ArcWidthToFullClipWidthRatio * dimensions.W.Value * 0.5;
			double materialThickness = dimensions.MaterialThickness;

			// All four points share X at the plates' straight edge and Y at half the band width,
			// and differ only in Z: point1 and point2 are the bottom and top faces of the first
			// plate, and point3 and point4 those of the second.
			XYZ point1 = new XYZ(clip1Center.X + clipLength, clip1Center.Y + arcWidth, clip1Center.Z);
			XYZ point2 = new XYZ(clip1Center.X + clipLength, clip1Center.Y + arcWidth, clip1Center.Z + materialThickness);
			XYZ point3 = new XYZ(clip1Center.X + clipLength, clip1Center.Y + arcWidth, clip2Center.Z);
			XYZ point4 = new XYZ(clip1Center.X + clipLength, clip1Center.Y + arcWidth, clip2Center.Z + materialThickness);

			// innerDiameter is the wire diameter from CreateGeometry; the inner arc's
			// through-point is offset from point2 by that amount in X and Z, and the outer one
			// from point1 by one thickness more.
			double radiusOuter = innerDiameter + materialThickness;
			XYZ point5 = new XYZ(point1.X + radiusOuter, point1.Y, point1.Z + radiusOuter);
			XYZ point6 = new XYZ(point2.X + innerDiameter, point2.Y, point2.Z + innerDiameter);

			// The loop goes up the first plate's edge, around the inner arc to the second plate,
			// up that plate's edge, and back around the outer arc to the start.
			CurveLoop arcLoop =
					CurveLoop.Create(
							new List<Curve>() { Line.CreateBound(point1, point2), Arc.Create(point2, point3, point6), Line.CreateBound(point3, point4), Arc.Create(point4, point1, point5) });

			if (transform != null && !transform.IsIdentity)
			{
				arcLoop.Transform(transform);
			}

			return new CurveLoop[] { arcLoop };
		}

		private DClipDimensions ConvertDimensions(WireAttachmentDimensions dimensions)
		{
			if (dimensions.WireSecondaryAnchorType != this.WireAttachmentType ||
				!(dimensions is DClipDimensions))
			{
				throw new ArgumentException(
						"Wire attachment model that corresponds to SKU " +
						dimensions.Name +
						" is not supported by this geometry builder",
						"dimensions");
			}

			// Returns the catalog's D-clip entry instead of the passed record, so connection
			// offsets come from catalog sizes while CreateGeometry uses the wire's own record.
			return CatalogRegister.Instance.GetDClipDimensions();
		}
	}
}
