/*
 * Builds Revit solid geometry for a threaded stud assembly used as a wire secondary anchor, and
 * gives the translations where bolts attach to it; MEF exports the class as an
 * IWireAttachmentBuilder so managers can look it up by WireAttachmentType. CreateGeometry and
 * GetConnectionTransform both first pass the wire's secondary anchor dimensions through
 * ConvertDimensions. That call rejects other anchor kinds and replaces the assembly record with
 * the catalog's threaded stud dimensions. The head is a holed rectangular block with a triangular
 * prism on each side, the stud is a cylinder, and all of it is placed through the caller's
 * transform.
 */
namespace DirectShapeControl.Geometry.CableHangerSystems
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel.Composition;
	using System.Linq;

	using Autodesk.Revit.DB;

	using DirectShapeControl.Geometry.Utils;
	using DirectShapeControl.Model;
	using DirectShapeControl.Model.CableHangerSystems;
	using DirectShapeControl.Model.Composition;

	using DirectShapeModel;
	using DirectShapeModel.CableHangerSystems.Dimensions;
	using DirectShapeModel.CableHangerSystems.WireAttachments.Dimensions.WireAttachment;
	using DirectShapeModel.Catalogs;
	using DirectShapeModel.Enums;

	/// <summary>
	/// MEF Builder Export for the threaded stud assembly.
	/// </summary>
	[Export(typeof(IWireAttachmentBuilder))]
	internal class ThreadedStudAssemblyBuilder : ISecondaryAnchorBuilder
	{
		/// <inherit-doc/>
		public WireSecondaryAnchorTypes WireAttachmentType
		{
			get
			{
				return WireSecondaryAnchorTypes.THREADED_STUD_ASSEMBLY;
			}
		}

		/// <inherit-doc/>
		public IList<GeometryObject> CreateGeometry(
				Transform transform, XYZ hangerTopPoint, WireModel wire, bool isInverted = false)
		{
			WireAttachmentDimensions wireAttachmentDimensions = wire.WireSecondaryAnchorDimensions;
			// Throws ArgumentException before any geometry is built when the wire carries a
			// different anchor type.
			ThreadedStudDimensions dimensions = this.ConvertDimensions(wireAttachmentDimensions);
			return CreateThreadedStudGeometry(hangerTopPoint, dimensions, transform);
		}

		/// <inheritdoc />
		public Transform GetConnectionTransform(BoltConnectorType connectorType, WireModel wire, double? avaliableInsertDistance = null)
		{
			ThreadedStudDimensions dimensions = this.ConvertDimensions(wire.WireSecondaryAnchorDimensions);

			switch (connectorType)
			{
			case BoltConnectorType.Male:
				// The male connector sits at the far end of the stud plus half the head height;
				// StudLength 0.1 and HeadHeight 0.01 give an offset of 0.105 along Z.
				return Transform.CreateTranslation(XYZ.BasisZ.Multiply(dimensions.StudLength.Value + dimensions.HeadHeight.Value * 0.5));

			case BoltConnectorType.Female:
				{
					// A null or zero insert distance leaves no free stud, so only the half-head
					// offset applies; otherwise the inserted part is subtracted from the stud
					// length.
					double freeStudLength = avaliableInsertDistance.HasValue && avaliableInsertDistance.Value != 0
						? dimensions.StudLength.Value - avaliableInsertDistance.Value
						: 0.0;

					// Math.Max clamps a negative free length to zero: with HeadHeight 0.01 and
					// StudLength 0.1, an insert of 0.03 gives 0.005 + 0.07 = 0.075, while an
					// insert of 0.15 gives just 0.005.
					return Transform.CreateTranslation(XYZ.BasisZ.Multiply(dimensions.HeadHeight.Value * 0.5 + Math.Max(0.0, freeStudLength)));
				}

			default:
				// Connector types other than male or female get no offset.
				return Transform.CreateTranslation(XYZ.Zero);
			}
		}

		private static List<GeometryObject> CreateThreadedStudGeometry(
				XYZ hangerTopPoint,
				ThreadedStudDimensions dimensions,
				Transform transform)
		{
			double hHeight = dimensions.HeadHeight.Value;
			double hDim = dimensions.HeadHexagonWidth.Value;
			double extrusionRectangleWidth = 0.5 * hDim;
			double z = hangerTopPoint.Z - 0.5 * hHeight;
			double x = hangerTopPoint.X - extrusionRectangleWidth;
			// Equals hDim divided by the square root of 3: hDim 0.02 gives a half-width of 0.01
			// and an edge of about 0.011547, which sets the rectangle's Y width and the triangle
			// offsets below.
			double midHexagonEdgeLen = extrusionRectangleWidth / 0.86602540378;

			// The half-head lift is composed on the right, so it acts in local coordinates before
			// the caller's transform, and every profile and the cylinder below inherit it.
			transform *= Transform.CreateTranslation(XYZ.BasisZ.Multiply(0.5 * hHeight));

			// create the first subelement of the profile - one rectangle-shaped head
			XYZ rectPoint = new XYZ(x, hangerTopPoint.Y, z);
			// The rectangle lies in the Y-Z plane, midHexagonEdgeLen wide and hHeight tall, and
			// starts half a head width before the top point on X, so the extrusion along X by hDim
			// is centred on it.
			CurveLoop rectangleProfile =
					GeometryUtils.CreateRectangleExtrusionProfile(
							rectPoint, XYZ.BasisY, XYZ.BasisZ, midHexagonEdgeLen, hHeight, transform);

			// create the second subelement of the profile - one circle-shaped Pin head hole
			CurveLoop circleProfile =
					GeometryUtils.CreateCircleExtrusionProfile(
							rectPoint,
							XYZ.BasisX,
							0.5 * dimensions.HoleDiameter.Value,
							transform);

			// Both loops form one profile, so the circle becomes a hole through the block; the
			// direction goes through OfVector so it follows any rotation in the transform.
			Solid firstHexagon =
					GeometryCreationUtilities.CreateExtrusionGeometry(
							new CurveLoop[] { rectangleProfile, circleProfile },
							transform.OfVector(XYZ.BasisX),
							hDim);

			// The stud starts at the hanger top point and runs StudLength along Z, with a radius
			// of half StudDiameter.
			Solid cylinder =
					GeometryUtils.CreateCylinder(
							hangerTopPoint,
							XYZ.BasisZ,
							dimensions.StudLength.Value,
							0.5 * dimensions.StudDiameter.Value,
							transform);

			// The triangle's base spans the full head width at the rectangle's +Y edge, and its
			// apex lies half an edge further out, at mid X.
			double rectf1Y = hangerTopPoint.Y + 0.5 * midHexagonEdgeLen;
			XYZ p1 = new XYZ(x, rectf1Y, hangerTopPoint.Z);
			XYZ p2 = new XYZ(x + hDim, rectf1Y, hangerTopPoint.Z);
			XYZ p3 = new XYZ(0.5 * (p1.X + p2.X), rectf1Y + 0.5 * midHexagonEdgeLen, hangerTopPoint.Z);

			// Extruded downward along -Z by the head height from the hanger top's Z.
			GeometryObject pyramid1 = CreateTriangularExtrusion(p1, p2, p3, -XYZ.BasisZ, transform, hHeight);

			// Mirror of the first triangle at the rectangle's -Y edge, with its apex toward -Y.
			double rectf2Y = hangerTopPoint.Y - 0.5 * midHexagonEdgeLen;
			XYZ p4 = new XYZ(p1.X, rectf2Y, hangerTopPoint.Z);
			XYZ p5 = new XYZ(p2.X, rectf2Y, hangerTopPoint.Z);
			XYZ p6 = new XYZ(p3.X, rectf2Y - 0.5 * midHexagonEdgeLen, hangerTopPoint.Z);

			GeometryObject pyramid2 = CreateTriangularExtrusion(p4, p5, p6, -XYZ.BasisZ, transform, hHeight);

			return new List<GeometryObject>() { firstHexagon, cylinder, pyramid1, pyramid2 };
		}

		private static GeometryObject CreateTriangularExtrusion(
				XYZ p1,
				XYZ p2,
				XYZ p3,
				XYZ dir,
				Transform transform,
				double extrusionLength)
		{
			CurveLoop triangle =
					CurveLoop.Create(
							new List<Curve>()
								{
										Line.CreateBound(p1, p2),
										Line.CreateBound(p2, p3),
										Line.CreateBound(p3, p1)
								});

			// A null transform is treated as identity, so OfVector below still has an object to
			// call.
			if (transform == null)
			{
				transform = Transform.Identity;
			}

			// An identity transform would not move the loop, so the call is skipped.
			if (!transform.IsIdentity)
			{
				triangle.Transform(transform);
			}

			return GeometryCreationUtilities.CreateExtrusionGeometry(
					new CurveLoop[] { triangle },
					transform.OfVector(dir),
					extrusionLength);
		}

		private ThreadedStudDimensions ConvertDimensions(WireAttachmentDimensions dimensions)
		{
			// Both the anchor type and the runtime dimension class must match; a mismatch throws
			// with the SKU name in the message.
			if (dimensions.WireSecondaryAnchorType != this.WireAttachmentType ||
					!(dimensions is ThreadedStudAssemblyDimensions))
			{
				throw new ArgumentException(
						"Wire attachment model that corresponds to SKU " +
						dimensions.Name +
						" is not supported by this geometry builder",
						"dimensions");
			}

			ThreadedStudAssemblyDimensions dims = dimensions as ThreadedStudAssemblyDimensions;
			// The geometry is sized from the catalog entry named by ThreadedStud, not from the
			// assembly record itself.
			return CatalogRegister.Instance.GetThreadedStudDimensionsByName(dims.ThreadedStud);
		}
	}
}
