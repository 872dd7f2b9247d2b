/*
 * Replaces dimensions that include a tap with one dimension per plane, and moves a rectangular
 * duct's straight reference onto a corner point. BuildDefinition lets the base class build every
 * definition, then swaps each one that holds a tap reference for the list that
 * createMultiPlanarDimensions returns. That method clones the references once per plane of a basis
 * taken from the dimensioned straight, and reshapes them by plane, view type, duct shape and tap
 * form. It drops planes that do not apply and duplicates. The two protected internal members
 * forward base-typed arguments to the Revit-typed overloads by casting with as.
 * DimensionedStraight is set in the constructor and read for every replaced dimension.
 */
using Autodesk.Revit.DB;
using Dimensions;
using Dimensions.Common.Constants;
using Dimensions.Common.Enumerations;
using Dimensions.Engine.DimensionBuilders;
using Elements;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Extensions;
using BradeLia.Common.Enumerations;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.VectorMath;
using BradeLia.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using ViewFrames;
using ViewFrames_Revit.Views;
using ElementUtils = ObroLix.HELPERS.ElementUtils;
using ViewUtils = ViewFrames_Revit.Views.ViewUtils;

namespace Dimensions_Revit.Engine.DimensionBuilders
{
	internal class DimensionBuilder_Tap_Revit : IDimensionBuilder_Tap
	{
		/// <summary>
		/// Hides the base property so callers get the Revit element type; the getter casts with as,
		/// so a base value of another type reads as null.
		/// </summary>
		internal new BIMProElement_Revit DimensionedStraight
		{
			get { return base.DimensionedStraight as BIMProElement_Revit; }
			set { base.DimensionedStraight = value; }
		}

		public DimensionBuilder_Tap_Revit(IEnumerable<BIMProElement_Revit> elementsToDimension, IDimensionRule dimensionOptions, SketchableView sketchableView, BIMProElementPool elementPool) : base(elementsToDimension, dimensionOptions, sketchableView, elementPool)
		{
			// Takes the first element that reports IsStraight; FirstOrDefault leaves it null when
			// there is none.
			this.DimensionedStraight = _elementsToDimension.OfType<BIMProElement_Revit>().FirstOrDefault(x => x.IsStraight);
		}

		/// <summary>
		/// The as cast makes overload resolution pick the Revit-typed method below; a definition of
		/// another type arrives there as null.
		/// </summary>
		protected internal List<DimensionDefinition> createMultiPlanarDimensions(DimensionDefinition validDimDefinition, PlaneBasis_Revit planeBasis)
		{
			return createMultiPlanarDimensions(validDimDefinition as DimensionDefinition_Revit, planeBasis);
		}

		/// <summary>
		/// Routes the base hook to the private Revit overload; arguments of other types become null
		/// through the as casts.
		/// </summary>
		protected internal override IDimensionableReference updateRectangularDuctStraightReference(Elements.BIMProElement straight, IDimensionableReference _straightReference, IDimensionableReference tapReference)
		{
			return updateRectangularDuctStraightReference(straight as BIMProElement_Revit, _straightReference as DimensionableReference_Revit, tapReference as DimensionableReference_Revit);
		}

		public override void BuildDefinition(SketchableView view)
		{
			base.BuildDefinition(view);

			// ToList takes a snapshot, because the loop removes from and adds to
			// _dimensionDefinitions, and enumerating that list while changing it would throw.
			var dimsToReplace = _dimensionDefinitions.Where(x => x.LeftToRightReferences.Any(y => (y.Element as Elements.BIMProElement).FormType.IsTap())).ToList();

			foreach (var dim in dimsToReplace)
			{
				// The basis uses the straight's own axes, with its center as origin, so the planes
				// are laid out relative to the run and not to the view.
				var _planeBasis = new PlaneBasis_Revit(DimensionedStraight.Basis, DimensionedStraight.Center.AsVector3().Value.AsXYZ());

				var multiPlanarDims = this.createMultiPlanarDimensions(dim, _planeBasis);
				_dimensionDefinitions.Remove(dim);
				_dimensionDefinitions.AddRange(multiPlanarDims);
			}
		}

		internal List<DimensionDefinition> createMultiPlanarDimensions(DimensionDefinition_Revit validDimDefinition, PlaneBasis_Revit planeBasis)
		{
			var _multiPlanarDims = new List<DimensionDefinition>();

			foreach (var _plane in planeBasis.Planes)
			{
				var _refs = new List<DimensionableReference_Revit>();
				// Each plane gets its own clones, so the edits made for one plane do not leak into
				// the source definition or into the other planes.
				validDimDefinition.LeftToRightReferences.ForEach(x => _refs.Add(x.Clone()));

				var _returnDimension = new DimensionDefinition_Revit(validDimDefinition.DimensionedElement, _refs, SketchableView);
				_returnDimension.Basis = planeBasis.VectorBasis;

				if (_returnDimension.Plane == null)
				{
					// In a 3D view the dimension lies in the basis plane; in other views it always
					// lies in the view's plane.
					_returnDimension.Plane = this._is3dView ? _plane : SketchableView.Plane.AsRevitPlane();
				}

				var tapReferences = _returnDimension.LeftToRightReferences.Where(x => x.Element.IsTap);

				// The connector on the first tap that is nearest its reference point gives connZ,
				// the direction the tap runs.
				var closestConn = ElementUtils.GetClosestConnector(tapReferences.First().Coord, tapReferences.First().Element.Element);

				var connZ = closestConn.CoordinateSystem.BasisZ;

				// Outside 3D, the YZ plane is kept only when the tap axis is parallel to the view
				// direction, so the tap points toward or away from the viewer.
				if (!this._is3dView && _plane == planeBasis.YZ && !connZ.IsParallelTo(SketchableView.ViewDirection.AsXYZ()))
				{
					continue;
				}

				var straightRef = _returnDimension.LeftToRightReferences.FirstOrDefault(x => x.Element.IsStraight);

				if (_plane == planeBasis.YZ && tapReferences.Any())
				{
					if (this._is3dView)
					{
						// In 3D every planar-face reference becomes a point reference. The text
						// line passes through the connector origin along the cross product of the
						// reversed tap axis and the face direction, which is perpendicular to
						// both. The text line left after the loop is the one from the last face.
						foreach (var tapRef in _returnDimension.LeftToRightReferences.Where(x => x.GeometryObjectType.Equals(GeometryObjectTypes.PlanarFace, StringComparison.InvariantCultureIgnoreCase)))
						{
							var origin = tapRef.GeometryOrigin;
							var direction = tapRef.GeometryDirection;
							var continueDirection = connZ.Negate().CrossProduct(direction);
							var line = Line.CreateBound(origin, origin + (continueDirection * 100));

							tapRef.UpdateDimensionableReference(GeometryObjectTypes.Point);

							_returnDimension.TextLine = Line.CreateUnbound(closestConn.Origin, continueDirection);
						}
					}
					else if (straightRef.Shape == ConnectorProfileType.Oval || straightRef.Shape == ConnectorProfileType.Rectangular)
					{
						// Points down the view; it is used to probe below and above the tap face.
						XYZ projectByView = SketchableView.UpDirection.AsXYZ().Negate();

						if (Rule.StraightEndToDimension == DimensionedEndOfStraight.BothEnds)
						{
							// When both ends of the straight are dimensioned, the first
							// planar-face reference is removed before the tap face is split into
							// two points.
							var oldPlanarFaceRef = _returnDimension.LeftToRightReferences.First(x => x.GeometryObjectType.Equals(GeometryObjectTypes.PlanarFace, StringComparison.InvariantCultureIgnoreCase));
							_returnDimension.LeftToRightReferences.Remove(oldPlanarFaceRef);
						}

						// Only the first planar-face reference is handled. The break stops the
						// loop before the enumerator moves over the list that the Add below
						// changed, which would throw.
						foreach (var tapRef in _returnDimension.LeftToRightReferences.Where(x => x.GeometryObjectType.Equals(GeometryObjectTypes.PlanarFace, StringComparison.InvariantCultureIgnoreCase)))
						{
							var origin = tapRef.GeometryOrigin;
							var continueDirection = projectByView;									
							var line = Line.CreateBound(origin, origin + (continueDirection * 10));
							// The probe ends 10 units along the view's down direction, so pCenter
							// comes from below the face and bCenter from above it.
							var pCenter = GeometryUtils_4_4_2_2.GetPointByCoord(tapRef.Element.Element, line.GetEndPoint(1));

							var cloneTapRef = tapRef.Clone();
							cloneTapRef.UpdateDimensionableReference(GeometryObjectTypes.Point);

							continueDirection = projectByView.Negate();
							line = Line.CreateBound(origin, origin + (continueDirection * 10));
							var bCenter = GeometryUtils_4_4_2_2.GetPointByCoord(tapRef.Element.Element, line.GetEndPoint(1));

							tapRef.UpdateDimensionableReference(GeometryObjectTypes.Point);

							_returnDimension.LeftToRightReferences.Add(cloneTapRef);
							// Straight references map to 0 and all others to 1, so straights come
							// first. OrderBy is stable, so the two tap points keep their order.
							_returnDimension.LeftToRightReferences = _returnDimension.LeftToRightReferences.OrderBy(x => Convert.ToInt32(!x.Element.IsStraight)).ToList();
							// The text line runs from the upper probe point toward the lower one,
							// that is, along the view's vertical.
							_returnDimension.TextLine = Line.CreateUnbound(bCenter.Coord, bCenter.Coord.DirectionTo(pCenter.Coord));
							break;
						}
					}
					else if (tapReferences.Any(x => x.Element.FormType == FormType.Tap))
					{
						foreach (var tapRef in _returnDimension.LeftToRightReferences.Where(x => x.GeometryObjectType.Equals(GeometryObjectTypes.PlanarFace, StringComparison.InvariantCultureIgnoreCase)))
						{
							var origin = tapRef.GeometryOrigin;
							// A plain tap's planar face is changed to a line reference along the
							// tap line that ends at the face origin.
							var tapLine = GeometryUtils_4_4_2_2.GetLineByEndCoord(tapRef.Element.Element, origin, false);

							tapRef.UpdateDimensionableReference(GeometryObjectTypes.Line, tapLine.Direction.AsVector3(9), tapLine.Origin.AsVector3(9));
						}
					}
					else
					{
						// A YZ plane whose straight is round and whose tap is not a plain Tap is
						// not dimensioned.
						continue;
					}
				}
				else if ((planeBasis.XY == _plane) && tapReferences.Any())
				{
					// On XY, only angled taps with an oval or rectangular profile are changed.
					// Their line references become points, and the text runs along the basis X
					// through the left reference projected onto the plane. Other taps keep their
					// references as they are.
					if (tapReferences.Any(x => x.Element.FormType == FormType.AngledTap && (x.Shape == ConnectorProfileType.Oval || x.Shape == ConnectorProfileType.Rectangular)))
					{
						foreach (var tapRef in _returnDimension.LeftToRightReferences.Where(x => x.GeometryObjectType.Equals(GeometryObjectTypes.Line, StringComparison.InvariantCultureIgnoreCase)))
						{
							tapRef.UpdateDimensionableReference(GeometryObjectTypes.Point);
						}

						var ptProjectedOntoPlane = ViewUtils.ProjectOnto(_returnDimension.Plane, _returnDimension.LeftReference.Coord);
						_returnDimension.TextLine = Line.CreateUnbound(ptProjectedOntoPlane, planeBasis.VectorBasis.X.AsXYZ());
					}
				}
				else
				{
					// Any plane that is neither YZ nor XY, or that has no tap reference, is
					// dropped.
					continue;
				}

				// A plane whose reference list matches one already kept is skipped. A default text
				// line along basis X is given only when no branch above set one.
				if (!_multiPlanarDims.Any(x => x.IsReferenceListEquivalentTo(_returnDimension)))
				{
					var ptProjectedOntoPlane = ViewUtils.ProjectOnto(_returnDimension.Plane, _returnDimension.LeftReference.Coord);
					_returnDimension.TextLine = _returnDimension.TextLine ?? Line.CreateUnbound(ptProjectedOntoPlane, planeBasis.VectorBasis.X.AsXYZ());

					_multiPlanarDims.Add(_returnDimension);
				}
			}

			// Stamps each result with the builder's class name.
			_multiPlanarDims.ForEach(x => x.DimensionBuilder = nameof(DimensionBuilder_Tap_Revit));

			return _multiPlanarDims;
		}

		/// <summary>
		/// Moves the straight's reference to a corner point chosen by how the tap meets the run.
		/// With no points or no tap reference it returns the reference unchanged.
		/// </summary>
		private DimensionableReference_Revit updateRectangularDuctStraightReference(BIMProElement_Revit straight, DimensionableReference_Revit _straightReference, DimensionableReference_Revit tapReference)
		{
			var points = GeometryUtils_4_4_2_2.GetPoints(straight.Element)?.ToList();

			if (points == null || !points.Any() || tapReference == null)
				return _straightReference;

			var pointCoord = _straightReference.Coord;
			var straightPlanarFace = GeometryUtils_4_4_2_2.GetFaceByCoord(straight.Element, pointCoord);
			// The straight's basis follows its line through the reference point; when there is no
			// such line it falls back to the face normal.
			var straightBasis = new VectorBasis_Revit(GeometryUtils_4_4_2_2.GetLineByEndCoord(straight.Element, pointCoord, false)?.Direction ?? straightPlanarFace.FaceNormal);

			var tapConn = ElementUtils.GetClosestConnector(tapReference.Coord, tapReference.Element.Element);
			var tapBasisZ = tapConn.CoordinateSystem.BasisZ;
			// When the tap has no line at its reference, an unbound line along the connector axis
			// stands in.
			var tapLine = GeometryUtils_4_4_2_2.GetLineByEndCoord(tapReference.Element.Element, tapReference.Coord, false) ?? Line.CreateUnbound(tapReference.Coord, tapBasisZ);

			// Snaps the tap direction to the closest axis of the straight's basis, so which branch
			// runs depends on how the tap meets the run.
			var nearestBasisToTapLine = tapLine.Direction.GetNearestBasis(straightBasis);
			Point newPoint = null;

			if (nearestBasisToTapLine.IsAlmostEqualTo(straightBasis.Y) || nearestBasisToTapLine.IsAlmostEqualTo(straightBasis.Y.Negate()))
			{
				double _lowestCoordZ = points.Min(p => p.Coord.Z);

				// For a tap along ±Y it picks the points whose Z equals the minimum exactly, then
				// the one nearest the tap. For example, with Z values 0, 0 and 2, both Z = 0
				// points are kept and the closer one wins.
				newPoint = points.Where(p => p.Coord.Z == _lowestCoordZ).OrderBy(p => p.Coord.DistanceTo(tapReference.Coord)).FirstOrDefault();
			}
			else if (tapLine.Direction.IsAlmostEqualTo(straightBasis.Z) || tapLine.Direction.IsAlmostEqualTo(straightBasis.Z.Negate()))
			{	
				// Unlike the Y test, this compares the raw tap direction with ±Z, so only a tap
				// direction almost equal to ±Z gets here.
				var _bottomPlaneOfStraight = PlaneExtensions.CreateByNormalAndOrigin_Safe(straightBasis.Y, pointCoord);

				// Keeps the points more than 1/32 inch off the plane that passes through the
				// reference with normal Y, then takes the one nearest the tap.
				newPoint = points.Where(p => p.Coord.DistanceTo(ViewUtils.ProjectOnto(_bottomPlaneOfStraight, p.Coord)) > BradeLia.Maths.Geometry.GeometricTolerances.DecimalFeetTolerance_OneThirtysecondInch).OrderBy(p => p.Coord.DistanceTo(tapReference.Coord)).FirstOrDefault();
			}
			else
			{
				var faceLines = new List<Curve>();

				// Otherwise the candidates are the points that lie within 1e-9 of an edge of the
				// face at the reference point.
				foreach (EdgeArray tmpLoop in straightPlanarFace.EdgeLoops)
				{
					foreach (Edge edge in tmpLoop)
					{
						faceLines.Add(edge.AsCurve());
					}
				}

				var correctPoints = new List<Point>();

				foreach (var _point in points)
				{
					if (faceLines.Any(p => p.Distance(_point.Coord) <= 1e-09))
						correctPoints.Add(_point);
				}

				newPoint = correctPoints.OrderBy(p => p.Coord.DistanceTo(tapReference.Coord)).FirstOrDefault();
			}

			if (newPoint != null)
			{
				// The new reference keeps the face normal and origin and the old size data; only
				// Coord moves to the chosen corner. When no point is found, the original reference
				// is returned.
				_straightReference = new DimensionableReference_Revit(straight)
				{
					GeometryObjectType	= GeometryObjectTypes.PlanarFace,
					GeometryDirection 	= straightPlanarFace.FaceNormal,
					GeometryOrigin		= straightPlanarFace.Origin,
					Coord 				= newPoint.Coord,
					Shape 				= _straightReference.Shape,
					Width 				= _straightReference.Width,
					Height 				= _straightReference.Height,
					Diameter 			= _straightReference.Diameter
				};
			}

			return _straightReference;
		}
	}
}
