/*
 * Provides the steps for placing pipe and duct hangers in Revit. The steps are: trim a straight
 * set to the runs that pass a HangerPlacementRule's length, size, insulation and material filters;
 * compute insertion points along the set's placement line; turn each point into a hanger
 * definition with its hosts, connector, offset and matching button or family type; then create
 * fabrication hangers or family-based hangers from those definitions. Bearer hangers are
 * disconnected from their host, then resized and moved under the run. Rods are either hosted to
 * structure or lengthened to the structure or level above. The remaining helpers read levels,
 * services, ancillary kits, rod lengths and attachment family IDs. StructuralCategories is the one
 * shared piece of state, and every ray cast here filters on it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Fabrication;
using Autodesk.Revit.UI;
using DocumentFormat.OpenXml;
using ZalraVel;
using BradeLia.Logging;
using BradeLia.Maths.Geometry;
using BradeLia.Maths.Units;
using BradeLia.Maths.Vectors;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.VectorMath;
using BradeLia.Revit.Utilities;
using static BradeLia.Revit.Traversal.Selections;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Extensions;
using ObroLix.HELPERS.Parameters;
using ObroLix.BRADELIA.WPF;
using Enumerations = BradeLia.Common.Enumerations;
using Application = Autodesk.Revit.ApplicationServices.Application;
using BradeLia.Data;
using ZalraVel.Data;
using BradeLia.Common.Enumerations;
using BradeLia.Revit.Data;
using BradeLia.Revit;
using ZalraVel.Hangers;


namespace ObroLix.Hangers
{
	/// <summary>
	/// Stateless apart from the StructuralCategories list; every member works on the Revit elements
	/// and rule objects passed in.
	/// </summary>
	internal static class HangerHelpers
	{
		#region ApplyFilters

		/// <summary>
		/// Rewrites straightSet.Straights in place with only the straights that pass every filter.
		/// Each filter returns true when its switch on the rule is off, so a rule with no filters
		/// enabled keeps the whole set. The material names are prepared once here, not once per
		/// straight, because the same list is reused for every element.
		/// </summary>
		public static void ApplyFilters(FabricationConfiguration config, IStraightSet straightSet, HangerPlacementRule hangerPlacementRule,
			BIMProElementPool elementPool)
		{
			// Holds the rule's material names cut at the first '{'. For example, "Steel{Sch40}"
			// becomes "Steel", so they compare equal to the bare names returned by the fabrication
			// configuration.
			var _sanitizedMaterials = new List<string>();

			if (hangerPlacementRule.FiltersByMaterial)
			{
				foreach (var material in hangerPlacementRule.Materials)
				{
					// IndexOf gives -1 when there is no brace, but the value is only used in the
					// branch where a brace exists, so Substring always gets a valid length there.
					var indexFound = material.IndexOf('{');
					if (!material.Contains("{"))
					{
						_sanitizedMaterials.Add(material);
					}
					else
					{
						_sanitizedMaterials.Add(material.Substring(0, indexFound));
					}
				}
			}

			// The Where is lazy, so the filters only run when ToList enumerates below. Because &&
			// short-circuits, the element wrapper in the last filter is built only for straights
			// that already passed the length and size checks.
			var filtered = straightSet.Straights.Where(x =>
				passesLengthFilter(x, hangerPlacementRule) &&
				passesSizeFilter(x, hangerPlacementRule) &&
				passesBIMProElementFilters(x, config, hangerPlacementRule, _sanitizedMaterials, elementPool));

			straightSet.Straights = filtered.ToList();
		}

		/// <summary>
		/// Both the insulation and the material test must pass. The BIMProElement_Revit wrapper is
		/// built from the pool only when one of those two filters is enabled.
		/// </summary>
		private static bool passesBIMProElementFilters(
			Element straight,
			FabricationConfiguration config,
			HangerPlacementRule hangerPlacementRule,
			List<string> sanitizedMaterials,
			BIMProElementPool elementPool
		)
		{
			// When both switches are off, returning early skips creating the wrapper for this
			// straight.
			if (!hangerPlacementRule.FiltersByMaterial && !hangerPlacementRule.FilterByInsulation) { return true; }
			var bimproElement = BIMProElement_Revit.Create(straight, elementPool);
			return passesInsulationFilter(bimproElement, hangerPlacementRule) &&
			       passesMaterialFilter(config, straight, hangerPlacementRule, sanitizedMaterials);
		}

		/// <summary>
		/// Keeps straights whose length falls in the rule's inclusive min–max range, with a 0.001
		/// tolerance passed to IsBetweenInclusive.
		/// </summary>
		private static bool passesLengthFilter(Element straight,
			HangerPlacementRule hangerPlacementRule)
		{
			if (!hangerPlacementRule.FilterByLengthOfStraight) { return true; }

			// GetLength returns null for element types it cannot measure and for invalid lengths.
			var straightLength = straight.GetLength();

			// An unmeasurable straight passes rather than being removed, so missing data never
			// filters a run out.
			if (straightLength == null)
				return true;

			return straightLength.IsBetweenInclusive(hangerPlacementRule.MinStraightLength,
				hangerPlacementRule.MaxStraightLength, 0.001);
		}

		/// <summary>
		/// Compares the straight's fabrication material name against the prepared list.
		/// </summary>
		private static bool passesMaterialFilter(FabricationConfiguration fabConfig, Element straight,
			HangerPlacementRule hangerPlacementRule, List<string> sanitizedMaterials)
		{
			if (!hangerPlacementRule.FiltersByMaterial) { return true; }

			// GetElementMaterials only looks at FabricationPart elements, so for an MEPCurve it
			// yields an empty list and FirstOrDefault gives null.
			var elementMaterial = GetElementMaterials(fabConfig, new List<Element>{straight})?.FirstOrDefault();

			// An element with no material name passes, which means MEPCurve straights are never
			// rejected by this filter.
			if (string.IsNullOrEmpty(elementMaterial)) { return true; }

			// List.Contains is an exact, case-sensitive string match against the names cut at '{'.
			return sanitizedMaterials.Contains(elementMaterial);
		}

		/// <summary>
		/// With the filter on, a straight passes only when the rule asks for Insulated and it has
		/// insulation, or asks for NonInsulated and it has none. Any other InsulationOptions value
		/// matches neither clause and rejects every straight.
		/// </summary>
		private static bool passesInsulationFilter(BIMProElement_Revit bimproElement, HangerPlacementRule hangerPlacementRule)
		{
			if (!hangerPlacementRule.FilterByInsulation) { return true; }

			return hangerPlacementRule.ElementInsulation == InsulationOptions.Insulated && bimproElement.HasInsulation
			       || hangerPlacementRule.ElementInsulation == InsulationOptions.NonInsulated && !bimproElement.HasInsulation;
		}

		/// <summary>
		/// Size filter driven by one end connector. Round profiles are checked by diameter.
		/// Rectangular and oval profiles are checked by width and height, after deciding which
		/// connector dimension lies across the run. Straights with no usable connector, or with
		/// another profile shape, pass.
		/// </summary>
		private static bool passesSizeFilter(Element straight,
			HangerPlacementRule hangerPlacementRule)
		{
			if (!hangerPlacementRule.FilterBySize_Rect && !hangerPlacementRule.FilterBySize_Round) { return true; }

			var connectors = straight.GetConnectorsSortedById();

			// The primary connector is the one flagged primary, or else the lowest-Id connector.
			// It can only be null when the element has no connectors.
			var _primaryConnector = GetPrimaryConnector(connectors);

			if (_primaryConnector == null)
			{
				// Falls back to the first connector that is not a Curve-type connector.
				_primaryConnector = connectors.Where(p => p.ConnectorType != ConnectorType.Curve).FirstOrDefault();
			}

			var connector = _primaryConnector;

			// No connector means the size cannot be read, so the straight is kept.
			if (connector == null) { return true; }


			switch (connector.Shape)
			{
				case ConnectorProfileType.Round:
					if (!hangerPlacementRule.FilterBySize_Round) { return true; }

					// Connector radius is in feet, so radius × 2 × 12 gives the diameter in
					// inches. For example, radius 0.25 ft gives a 6 in diameter, which is then
					// tested against MinRoundSize and MaxRoundSize.
					var rndWidth = new Length(connector.Radius * 2.0 * 12, LengthUnits.FractionalInches);

					return rndWidth.IsBetweenInclusive(hangerPlacementRule.MinRoundSize,
						hangerPlacementRule.MaxRoundSize, 0.001);

				case ConnectorProfileType.Rectangular:
				case ConnectorProfileType.Oval:

					// Each profile family has its own switch, so a rule that filters only round
					// sizes lets rectangular and oval straights through.
					if (!hangerPlacementRule.FilterBySize_Rect) { return true; }

					// Measures the element's outer extent across the run at the connector origin,
					// in feet. Insulation is included because CalculateHangerWidth defaults to it,
					// and the result is 0 when it cannot be measured.
					var _elementOuterWidth = new Length(
						HangerHelpers.CalculateHangerWidth(new List<Element>{straight}, 
							             connector.Origin),
						LengthUnits.DecimalFeet
						);

					//This ensures that if an element is set at a rotation that doesn't correspond to the connector width
					//and height, filter design will still be met.
					_elementOuterWidth.Units = LengthUnits.FractionalInches;

					// Sorts the connector's width and height by how close each is to the measured
					// outer width, so the closer one is treated as the width. For example, a 12 ×
					// 8 in connector rolled so that it measures about 8 in across gives rectWidth
					// 8 and rectHeight 12. When both are equally close, OrderBy keeps the
					// connector width first.
					var widthHeightOrdered = new List<Length>
						{
							new Length(
								connector.Width * 12.0, 
								LengthUnits.FractionalInches
								),
							new Length(
								connector.Height * 12.0, 
								LengthUnits.FractionalInches)
						}
						.OrderBy(x =>
							 {
								 return Math.Abs(x[LengthUnits.DecimalFeet] - _elementOuterWidth[LengthUnits.DecimalFeet]);
							 })
						;

					// First is the dimension closest to the measured width and Last is the other,
					// so both range tests use the orientation as placed in the model.
					var rectWidth = widthHeightOrdered.First();
					var rectHeight = widthHeightOrdered.Last();

					return rectWidth.IsBetweenInclusive(hangerPlacementRule.MinRectWidth,
						       hangerPlacementRule.MaxRectWidth, 0.001) &&
					       rectHeight.IsBetweenInclusive(hangerPlacementRule.MinRectHeight,
						       hangerPlacementRule.MaxRectHeight, 0.001);

				default:
					break;
			}


			// Shapes other than round, rectangular and oval are not size-filtered.
			return true;
		}

		#endregion

		#region Utils

		/// <summary>
		/// Extension that returns the run length in decimal feet, or null.
		/// </summary>
		public static Length GetLength(this Element _straight)
		{
			Length length = null;

			// A fabrication part uses its location curve length. An MEPCurve reads its "Length"
			// parameter, and a missing parameter gives NaN, which then goes through the IsValid
			// check below. Any other element, or a fabrication part without a LocationCurve,
			// leaves length null.
			if (_straight is FabricationPart _fabricationPart &&
			    _fabricationPart.Location is LocationCurve _locationCurve)
				length = new Length(_locationCurve.Curve.Length, LengthUnits.DecimalFeet);
			else if (_straight is MEPCurve _mepCurve)
				length = new Length(_mepCurve.LookupParameter("Length")?.AsDouble() ?? double.NaN, LengthUnits.DecimalFeet);


			if (length == null || !length.IsValid)
				return null;

			return length;
		}

		/// <summary>
		/// Creates a fabrication hanger instance
		/// </summary>
		/// <param name="doc"> Document in which to create fabrication hanger</param>
		/// <param name="hangerPlacementRule"> Configuration of hanger creation</param>
		/// <param name="fabricationServiceButton"> Fabrication Service Button</param>
		/// <param name="host"> element to which the hanger will be attached too</param>
		/// <param name="connector"> connector of the host for the hanger ot be inserted at</param>
		/// <param name="distanceFromConnector"> Distance along the host that the hanger will be placed</param>
		/// <param name="minimumOffsetForHosts"> Distance from the end connector that the hanger will not be placed before</param>
		/// <returns></returns>
		public static FabricationPart CreateFabricationHanger(Document doc,  HangerPlacementRule hangerPlacementRule,
			FabricationServiceButton fabricationServiceButton, Element host, Connector connector,
			double distanceFromConnector, double minimumOffsetForHosts)
		{
			// Needs a host with at least two connectors. The distance between the first two
			// connector origins is taken as the usable host length.
			var _connectors = host.GetConnectorsSortedById();
			// Step used to snap the host length down before clamping the requested distance.
			var _segmentLengthInUnits = 1.0 / 384.0;
			var _connector1 = _connectors.First();
			var _connector2 = _connectors.Skip(1).First();

			// this one makes sure the hanger is not placed at the end of a segment (where cap and other items live)
			var _distanceFromConnector1 = _connector1.Origin.DistanceTo(_connector2.Origin);


			// Snaps the host length down to a multiple of the step, takes the smaller of that and
			// the requested distance, then clamps into [minimumOffsetForHosts, length −
			// minimumOffsetForHosts]. For example, host 10 ft, offset 0.5: a request of 12 gives
			// min(10, 12) = 10, which is clamped to 9.5; a request of 0.2 is raised to 0.5. If the
			// host is shorter than twice the offset, the lower bound is checked first and wins for
			// small distances.
			var _calcDistanceFromConnector = Math.Min(Math.Floor(_distanceFromConnector1 / _segmentLengthInUnits) * _segmentLengthInUnits, distanceFromConnector);
			if ((_calcDistanceFromConnector < minimumOffsetForHosts))
				_calcDistanceFromConnector = minimumOffsetForHosts;
			else if (_calcDistanceFromConnector > _distanceFromConnector1 - minimumOffsetForHosts)
				_calcDistanceFromConnector = _distanceFromConnector1 - minimumOffsetForHosts;

			// Any exception from creation or from setting the rod kit is logged and null is
			// returned. CreateHangerInstances checks for that null.
			try
			{
				var _fabPart = FabricationPart.CreateHanger(
					doc,
					fabricationServiceButton,
					host.Id,
					connector,
					_calcDistanceFromConnector,
					hangerPlacementRule.AttachRodsToStructure
				);

				// The rod kit comes from the rule and is applied after creation, not passed to
				// CreateHanger.
				_fabPart.HangerRodKit = hangerPlacementRule.HangerRodId;

				return _fabPart;
			}
			catch (Exception e)
			{
				Log.Instance.Error(e);
			}

			return null;
		}

		/// <summary>
		/// Creates an instance of a BrateRio hanger
		/// </summary>
		/// <param name="doc"></param>
		/// <param name="hangerPlacementRule"></param>
		/// <param name="familySymbol"></param>
		/// <param name="host"></param>
		/// <param name="connector"></param>
		/// <param name="distanceFromConnector"></param>
		/// <param name="minimumOffsetForHosts"></param>
		/// <returns></returns>
		public static FamilyInstance CreateBrateRioHanger(Document doc, HangerPlacementRule hangerPlacementRule,
			FamilySymbol familySymbol, Element host, Connector connector, double distanceFromConnector,
			double minimumOffsetForHosts)
		{
			// Places a family-based hanger. It works out the point along the host, puts the
			// instance on the level plane below that point, then sets the attachment, anchor and
			// span parameters from the host face and an upward ray. Finally it rotates the
			// instance to cross the run.
			var _connectors = host.GetConnectorsSortedById();

			// this one makes sure the hanger is not placed at the end of a segment (where cap and other items live)
			var _segmentLengthInUnits = 256.0 / 65536.0;
			var _connector1 = _connectors.First();
			var _connector2 = _connectors.Skip(1).First();
			var _distanceFromConnector1 = _connector1.Origin.DistanceTo(_connector2.Origin);

			// Same snap-and-clamp as in CreateFabricationHanger, only with a different step. For
			// example, a 10 ft host with a 0.5 ft minimum offset keeps the hanger between 0.5 and
			// 9.5 ft from the connector.
			var _calcDistanceFromConnector = Math.Min(Math.Floor(_distanceFromConnector1 / _segmentLengthInUnits) * _segmentLengthInUnits,
				                                 distanceFromConnector);
			if ((_calcDistanceFromConnector < minimumOffsetForHosts))
				_calcDistanceFromConnector = minimumOffsetForHosts;
			else if (_calcDistanceFromConnector > _distanceFromConnector1 - minimumOffsetForHosts)
				_calcDistanceFromConnector = _distanceFromConnector1 - minimumOffsetForHosts;

			// Calculate Point
			Connector _remainderConnector;
			// The remainder connector is whichever of the first two sorted connectors is not at
			// the given connector's origin. The direction therefore always points from the given
			// connector into the host.
			if (!connector.Origin.IsAlmostEqualTo(_connectors.First().Origin))
			{
				_remainderConnector = _connectors.First();
			}
			else
			{
				_remainderConnector = _connectors.Skip(1).First();
			}

			// Bound line from the given connector to the remainder connector; only its direction
			// is used, for the offset and for the rotation.
			var l = Line.CreateBound(connector.Origin, _remainderConnector.Origin);

			// The offset is measured from the given connector along the host.
			var _insertionCoord = connector.Origin.Add(l.Direction.Multiply(_calcDistanceFromConnector));
			// Takes the highest level whose elevation lies strictly below the insertion point. All
			// the elevation parameters below are measured from it.
			var levels = LevelUtils.GetLevels(doc).OrderByDescending(p => p.ProjectElevation)
				.FirstOrDefault(p => p.ProjectElevation < _insertionCoord.Z);
			Reference levelReference = levels.GetPlaneReference();

			// Hosted on the level's plane reference with an X reference direction; the rotation
			// further down sets the final orientation.
			var _hanger = doc.Create.NewFamilyInstance(levelReference, _insertionCoord, XYZ.BasisX, familySymbol);

			// Get 3D view of model
			var _view3D = ViewUtils.GetHangerView(doc);

			// The host face closest to the connector origin; its edges give the profile size used
			// for the attachment offset and the span.
			var face = GeometryUtils_4_4_2_2.GetClosestFaceByCoord(host, connector.Origin);

			// Finds floors, roofs and structural framing in the hanger view, including linked
			// models, and hits elements, faces and edges. This intersector is used for the upward
			// search for anchors.
			var refIntersector = new ReferenceIntersector(
				new ElementMulticategoryFilter(StructuralCategories),
				FindReferenceTarget.Element | FindReferenceTarget.Face | FindReferenceTarget.Edge,
				_view3D)
			{
				FindReferencesInRevitLinks = true
			};

			// An arc edge on the face means a round profile; its radius is the half-size.
			var _hArc = face.EdgeLoops.OfType<EdgeArray>().SelectMany(p => p.OfType<Edge>()).Select(p => p.AsCurve() as Arc).Where(p => p != null).FirstOrDefault();

			// Horizontal straight edges, meaning those with a direction Z within 1e-9 of zero,
			// sorted lowest first. They stand in for the half-size when there is no arc.
			var _hLines = face.EdgeLoops.OfType<EdgeArray>()
				.SelectMany(p => p.OfType<Edge>())
				.Select(p => p.AsCurve() as Line)
				.Where(p => p != null && Math.Abs(p.Direction.Z) <= 1e-9)
				.OrderBy(p => p.Origin.Z)
				.ToList()
				;

			// Half-size below the centre: the arc radius if there is one; otherwise the distance
			// from the midpoint of the lowest horizontal edge to the connector origin; otherwise 1
			// ft.
			var radius = _hArc == null
				? _hLines.Count > 0 
					? _hLines.FirstOrDefault().Evaluate(.5, true).DistanceTo(connector.Origin) 
					: 1
				: _hArc.Radius
				;

			// Support span: the arc diameter, or twice the first horizontal edge's length, or 2
			// ft. Clearance is then added on each side; for example, radius 0.25 ft with a 0.1 ft
			// clearance gives 0.5 + 0.2 = 0.7 ft.
			var width = _hArc == null 
				? 2 * (_hLines.FirstOrDefault()?.Length ?? 1)
				: _hArc.Radius*2
				;
			width += 2 * hangerPlacementRule.RodEdgeToElementEdge[LengthUnits.DecimalFeet];

			// Attachment height above the level at the bottom of the host. For example, point Z 12
			// ft, radius 0.25 ft and level 10 ft give 1.75 ft.
			var newOffsetValue = _insertionCoord.Z - radius - levels.Elevation;

			ParameterHelpers.SetParameterValue(
				_hanger.LookupParameter("Attachment 1 Elevation"), 
				newOffsetValue, 
				newOffsetValue.ToString(), 
				true);

			// Find Elements 
			var _getUpwards = refIntersector.FindNearest(_insertionCoord,
					XYZ.BasisZ)?.GetReference()
				?.GlobalPoint;

			// Only a structural hit above the point updates the anchors. With no hit, the family
			// keeps its own anchor values.
			if (_getUpwards != null)
			{
				// The anchor offset is the hit height measured from the same level as the
				// attachment elevation.
				var _anchor1Offset = _getUpwards.Z - levels.Elevation;
				var _anchor2Offset = _getUpwards.Z - levels.Elevation;

				ParameterHelpers.SetParameterValue(_hanger.LookupParameter("Anchor 1 Elevation"), _anchor1Offset, _anchor1Offset.ToString(), true);
				ParameterHelpers.SetParameterValue(_hanger.LookupParameter("Anchor 2 Elevation"), _anchor1Offset, _anchor2Offset.ToString(), true);
			}

			// Rotate Hanger to correct angle
			var XDirection = l.Direction.CrossProduct(XYZ.BasisZ);

			// The span is written before the rotation; the parameter does not depend on
			// orientation.
			ParameterHelpers.SetParameterValue(_hanger.LookupParameter("Support Span"), width, width.ToString(), true);

			// The family's arm is taken to lie along +X as placed, so the angle is measured from
			// BasisX.
			var YArmDirection = new XYZ(1, 0, 0);
			var VerticalLine = Line.CreateBound(_insertionCoord, _insertionCoord.Add(XYZ.BasisZ));
			// AngleOnPlaneTo returns the counter-clockwise angle about Z, from 0 to 2π. For a run
			// along +X, direction × Z = (0, −1, 0), so the angle is 3π/2.
			var angle = YArmDirection.AngleOnPlaneTo(XDirection, XYZ.BasisZ);

			// Rotates about a vertical axis through the insertion point, so the hanger turns in
			// place without moving.
			_hanger.Location.Rotate(VerticalLine, angle);
			
			return _hanger;
		}

		/// <summary>
		/// Extends the hanger rods in the event they cannot be associated to a structure or if they intersect with the 
		/// floor. This will return them to the floor.
		/// </summary>
		/// <param name="doc"></param>
		/// <param name="hangerPlacementRule"></param>
		/// <param name="host"></param>
		/// <param name="view3D"></param>
		/// <param name="hangerFabricationPart"></param>
		public static void ExtendHangerRods(Document doc, HangerPlacementRule hangerPlacementRule, Element host, View3D view3D,
			FabricationPart hangerFabricationPart)
		{
			// If Last Level Don't host rods to structure
			var prHangerAttachRodsToStructure = hangerPlacementRule.AttachRodsToStructure;

			// On the top level there is no structure above to host to, so hosting is turned off
			// there even when the rule asks for it.
			var lastlevel = IsLastLevel(host);

			// The rod info object carries the hosting flag, the rod count and the per-rod lengths
			// changed below.
			var rodInfo = hangerFabricationPart.GetRodInfo();

			// Hosting is attempted only when the rule asks for it and the host is not on the
			// highest level.
			if (prHangerAttachRodsToStructure && !lastlevel)
			{
				rodInfo.CanRodsBeHosted = true;
				rodInfo.AttachToStructure();
			}
			else
			{
				// Unhosted rods are then sized by ray casting when a view is supplied.
				rodInfo.CanRodsBeHosted = false;
			}

			// Rods whose hosting was not enabled are sized only when a 3D view is given; without
			// one, they keep their created lengths.
			if (!rodInfo.CanRodsBeHosted && view3D != null)
				// Extend Fab Hanger Rods

			{
				var refIntersector = new ReferenceIntersector(
					new ElementMulticategoryFilter(StructuralCategories),
					FindReferenceTarget.All,
					view3D)
				{
					FindReferencesInRevitLinks = true
				};

				// for each rod, determine if intersects element upwards
				// if so, extend
				var rodCount = rodInfo.RodCount;
				// Each rod is sized on its own, because the rods sit at different XY positions and
				// can meet different structure.
				for (var i = 0; i < rodCount; i++)
				{
					var rodEndPoint = rodInfo.GetRodEndPosition(i);
					// The ray starts at the rod's XY but at the hanger origin height, so structure
					// below the current rod end but above the hanger is still found.
					var startPoint = new XYZ(rodEndPoint.X, rodEndPoint.Y, hangerFabricationPart.Origin.Z);
					var find = refIntersector.FindNearest(startPoint,
						XYZ.BasisZ);
					// A hit point counts only when both the reference and its global point are
					// present.
					var check = find?.GetReference()?.GlobalPoint;

					if (find != null && check != null)
					{
						var currentLength = rodInfo.GetRodLength(i);
						// Moves the rod end to the hit. For example, a 2 ft rod whose end is at Z
						// 9 with a hit at 10 grows to 3 ft; an end above the hit shrinks by the
						// distance instead.
						if (rodEndPoint.Z < check.Z)
							currentLength += rodEndPoint.DistanceTo(check);
						else
							currentLength -= rodEndPoint.DistanceTo(check);
						rodInfo.SetRodLength(i, currentLength);
					}
					else
					{
						// With no structure above, the rod is sized to the next level up.
						// GetElevationAbove returns start + 3 ft when there is no higher level.
						var levelAbove = GetElevationAbove(startPoint.Z, doc);

						// When the level above coincides with the start height, within 1e-9, the
						// rod is set to a fixed 3 ft.
						if (!(Math.Abs(levelAbove - startPoint.Z) > 1.0e-9))
						{
							rodInfo.SetRodLength(i, 3);
							continue;
						}

						// The rod is resized by the vertical gap only, unlike the structural
						// branch, which uses 3D distance.
						var currentLength = rodInfo.GetRodLength(i);
						if (rodEndPoint.Z < levelAbove)
							currentLength += Math.Abs(rodEndPoint.Z - levelAbove);
						else
							currentLength -= Math.Abs(rodEndPoint.Z - levelAbove);
						rodInfo.SetRodLength(i, currentLength);
					}
				}
			}


			// Regenerates so the new rod lengths and hosting show up in geometry before callers
			// read it.
			doc.Regenerate();
		}


		/// <summary>
		/// Returns every level's ProjectElevation in ascending order, duplicates included. Callers
		/// use the last entry as the top level and scan for the first higher entry.
		/// </summary>
		public static List<double> GetSortedElevations(Document doc)
		{
			var levelsNoOrder = LevelUtils.GetLevels(doc).ToList();

			var levels = new List<double>();

			foreach (var lev in levelsNoOrder)
			{
				levels.Add(lev.ProjectElevation);
			}

			levels.Sort();

			return levels;
		}

		/// <summary>
		/// Support rod kit IDs: those from the (true, true) query minus those from the (false,
		/// false) query. Except also removes duplicate IDs.
		/// </summary>
		public static IList<int> GetAncillaryKitIds(FabricationConfiguration fabricationConfiguration)
		{
			var allAnc = fabricationConfiguration.GetAncillaries(FabricationAncillaryType.SupportRod, true, true);

			var nonAnc = fabricationConfiguration.GetAncillaries(FabricationAncillaryType.SupportRod, false, false);

			return (allAnc.Except(nonAnc)).ToList();
		}

		/// <summary>
		/// Names of the given kits, with "Default" always present. Names containing "valve" in any
		/// case are skipped, duplicate names are collapsed by the set, and a failing name lookup is
		/// logged and skipped.
		/// </summary>
		public static List<string> GetValidAncillaryKitNames(FabricationConfiguration fabricationConfiguration, IList<int> ancillaryKitIds)
		{
			var _result = new HashSet<string>()
				{
					"Default",
				}
				;

			foreach (var _ancid in ancillaryKitIds)
			{
				try
				{
					var _antName = fabricationConfiguration.GetAncillaryName(_ancid);
					if (_antName.ToLower().Contains("valve")) { continue; }
					if (!_result.Contains(_antName))
						_result.Add(_antName);
				}
				catch (Exception e)
				{
					Log.Instance.Error(e);
				}
			}

			return _result.ToList();
		}

		/// <summary>
		/// Reads LEVEL_ELEV from the level with the given ID. It returns 0.0 when no level matches
		/// or the parameter is missing.
		/// </summary>
		public static double GetElevationFromLevelId(ElementId levelId, Document doc)
		{
			var properties = LevelUtils.GetLevels(doc).ToList();

			var elevation = 0.0;

			foreach (var prop in properties)
			{
				if (prop.Id == levelId)
				{
					var paramE = prop.get_Parameter(BuiltInParameter.LEVEL_ELEV);
					if (paramE != null) elevation = paramE.AsDouble();
				}
			}

			return elevation;
		}

		/// <summary>
		/// Clear height from the structure below up to the bottom of the supported run, in feet.
		/// For example, a bottom at 12.5 ft over a slab at 10 ft gives 2.5. It returns null only
		/// for an unhosted hanger with no fabrication straights near it.
		/// </summary>
		public static double? GetBottomOfPipeElevation(View3D view3D, FabricationPart fabricationHanger,
			List<Element> straights)
		{
			// IF attached to a trunk line.................
			//..............USE TRUNK LINE ELEVATION
			var result = 0.0;

			// A hanger hosted to a trunk measures from that trunk. If the host is not a
			// fabrication part, the run bottom stays 0.
			var hostedInfo = fabricationHanger.GetHostedInfo();
			if (hostedInfo != null && hostedInfo.HostId != ElementId.InvalidElementId)
			{
				if (view3D.Document.GetElement(hostedInfo.HostId) is FabricationPart trunkP)
				{
					result = trunkP.GetLowestElevationAtPoint(fabricationHanger.Origin);
				}
			}
			else
			{
				// Unhosted hangers use the fabrication straights whose bounding boxes touch the
				// hanger. MEPCurves found there are dropped by the cast.
				var parts = GetBearerHangerStraights(fabricationHanger, straights)
					.Select(x => x as FabricationPart)
					.Where(x => x != null)
					.ToList();

				if (!parts.Any())
					return null;

				result = parts.GetLowestElevationAtPoint(fabricationHanger.Origin);
			}

			var structureElevationBelow = 0.0;
			// cast a ray from the hanger origin straight down until a collision occurs.
			var refIntersector = new ReferenceIntersector(
				new ElementMulticategoryFilter(StructuralCategories),
				FindReferenceTarget.All,
				view3D)
			{
				FindReferencesInRevitLinks = true
			};

			// Casts a ray straight down from the hanger origin through the structural categories,
			// linked models included.
			var find = refIntersector.FindNearest(fabricationHanger.Origin, XYZ.BasisZ.Negate());
			var check = find?.GetReference()?.GlobalPoint;
			if (find != null && check != null)
			{
				structureElevationBelow = check.Z;
			}
			else
			{
				// With no structure below, the level elevation below the hanger origin is used
				// instead.
				structureElevationBelow = LevelUtils.GetElevationBelow(view3D.Document, fabricationHanger.Origin.Z);
			}


			return result - structureElevationBelow;
		}

		/// <summary>
		/// Keeps MEPCurves and fabrication straights from the input, then narrows them to those
		/// whose bounding box intersects the hanger's bounding box.
		/// </summary>
		public static List<Element> GetBearerHangerStraights(FabricationPart fabricationHanger, IEnumerable<Element> elements)
		{
			var straights = new List<Element>();

			foreach (var element in elements)
			{
				// MEPCurves are kept without further checks; other elements must be fabrication
				// parts that report IsAStraight.
				if (!(element is MEPCurve))
				{
					if (!(element is FabricationPart fabPart) || !fabPart.IsAStraight())
					{
						continue;
					}
				}

				straights.Add(element);
			}

			// Returning early avoids building a FilteredElementCollector from an empty ID list.
			if (straights.Count < 1)
				return straights;

			var bbox = GeometryUtils_4_4_2_2.GetElementsBBox(new List<Element> { fabricationHanger });
			var outline = new Outline(bbox.Min, bbox.Max);
			var bbfil = new BoundingBoxIntersectsFilter(outline);

			// The collector is limited to the candidate IDs, so only those straights are tested
			// against the hanger's outline.
			return new FilteredElementCollector(fabricationHanger.Document, straights.Select(p => p.Id).ToList())
				.WherePasses(bbfil)
				.ToList();

		}

		/// <summary>
		/// Returns the lowest level elevation strictly above the given height, or the height plus 3
		/// ft when none is higher. For example, with levels 0, 10 and 20: 12 gives 20 and 25 gives
		/// 28.
		/// </summary>
		public static double GetElevationAbove(double elevation, Document doc)
		{
			var elevations = GetSortedElevations(doc);

			var elevationAbove = 0.0;
			// The loop runs to Count inclusive so that the extra pass lands on the fallback branch
			// once every level has been checked.
			for (var i = 0; i <= elevations.Count(); i++)
			{
				if (i >= elevations.Count)
				{
					elevationAbove = elevation + 3;
					break;
				}
				else
				{
					var p = elevations[i];
					if (p > elevation)
					{
						elevationAbove = p;
						break;
					}
				}
			}

			return elevationAbove;
		}

		#endregion

		#region GetHangerDefinitions

		/// <summary>
		/// Distinct material names of the fabrication parts in the list; other element types
		/// contribute nothing, so the result can be empty.
		/// </summary>
		internal static List<string> GetElementMaterials(FabricationConfiguration config, List<Element> elements)
		{
			return elements.OfType<FabricationPart>().Select(x => config.GetMaterialName(x.Material)).Distinct()?.ToList();
		}

		/// <summary>
		/// returns the connector of the given Element where P is either explicitly marked as Primary (in fabrication this is the connector ID Origin)
		/// or sorted by ID (to encapsulate all reasonable assumptions).
		/// </summary>
		/// <param name="element"></param>
		/// <returns></returns>
		public static Connector GetPrimaryConnector(this Element element)
		{
			return GetPrimaryConnector(element.GetConnectorsSortedById());
		}

		/// <summary>
		/// Picks the connector flagged primary in its MEP info. If none is flagged, it takes the
		/// lowest Id; it returns null for an empty list.
		/// </summary>
		public static Connector GetPrimaryConnector(this List<Connector> connectors)
		{
			var _result = connectors.FirstOrDefault(p => p.GetMEPConnectorInfo()?.IsPrimary ?? false);

			// OrderBy runs again here, so the fallback does not depend on the list already being
			// sorted.
			if (_result == null && connectors.Count > 0)
			{
				_result = connectors.OrderBy(p => p.Id).FirstOrDefault();
			}

			return _result;
		}

		/// <summary>
		/// returns the connector of the given Element where P is either explicitly marked as Secondary (in fabrication this is the connector id Remainder)
		/// or sorted by ID (to encapsulate all reasonable assumptions).
		/// </summary>
		/// <param name="element"></param>
		/// <returns></returns>
		public static Connector GetSecondaryConnector(this Element element)
		{
			return GetSecondaryConnector(element.GetConnectorsSortedById());
		}


		/// <summary>
		/// Picks the connector flagged secondary. If none is flagged, it takes the second-lowest
		/// Id; with fewer than two connectors the result is null.
		/// </summary>
		public static Connector GetSecondaryConnector(this List<Connector> connectors)
		{
			var _result = connectors.FirstOrDefault(p => p.GetMEPConnectorInfo()?.IsSecondary ?? false);

			if (_result == null && connectors.Count > 0)
			{
				_result = connectors.OrderBy(p => p.Id).Skip(1).FirstOrDefault();
			}

			return _result;
		}

		/// <summary>
		/// Gets the service of the fabrication part from the given services
		/// </summary>
		/// <param name="fabricationPart"></param>
		/// <param name="services"></param>
		/// <returns></returns>
		public static FabricationService GetCurrentService(FabricationPart fabricationPart, IEnumerable<FabricationService> services)
		{
			// First service whose ServiceId matches the part's; null when the part's service is
			// not in the given set.
			return services.FirstOrDefault(service => service.ServiceId == fabricationPart.ServiceId);
		}

		/// <summary>
		/// Delegates to FabricationParts.GetCurrentService with the part alone.
		/// </summary>
		public static FabricationService GetCurrentService(FabricationPart fabricationPart, Document doc)
		{
			return FabricationParts.GetCurrentService(fabricationPart);
		}

		/// <summary>
		/// Gets fabrication hanger service group index
		/// </summary>
		/// <param name="doc"></param>
		/// <param name="fabricationService"></param>
		/// <returns></returns>
		public static int GetFabricationHangerServiceGroupIndex(Document doc, FabricationService fabricationService)
		{
			return FabricationParts.GetFabricationHangerServiceGroupIndex(fabricationService, doc);
		}

		/// <summary>
		/// A button counts as a bearer when HangerUtilities says its name can support multiple
		/// runs.
		/// </summary>
		public static bool IsBearerHanger(FabricationServiceButton button)
		{
			return ZalraVel.Hangers.HangerUtilities.CanSupportMultiRun(button.Name);
		}

		/// <summary>
		/// Family types are named "Family: Type" for the same multi-run test that buttons use.
		/// </summary>
		public static bool IsBearerHanger(FamilySymbol familySymbol)
		{
			return ZalraVel.Hangers.HangerUtilities.CanSupportMultiRun(familySymbol.FamilyName + ": " + familySymbol.Name);
		}

		/// <summary>
		/// True when the element's level elevation equals the highest sorted level elevation
		/// exactly.
		/// </summary>
		public static bool IsLastLevel(Element element)
		{
			var doc = element.Document;
			var isLastLevel = false;

			var elevation = GetElevationFromLevelId(element.LevelId, doc);
			var elevations = GetSortedElevations(doc);
			var lastIndex = elevations.Count - 1;

			// The comparison has no tolerance. An element whose level cannot be found reads 0.0
			// and matches only when the top level is at 0.
			if (elevation == elevations[lastIndex])
				isLastLevel = true;

			return isLastLevel;
		}

		/// <summary>
		/// Pairs each service in the configuration with each of its hanger buttons, showing one
		/// progress step per service. It returns null when there are no services or the user
		/// cancels.
		/// </summary>
		internal static List<(FabricationService, FabricationServiceButtonData)> GetFabricationServiceAndHangerButtonPairs(
			FabricationConfiguration fabConfig)
		{
			var services = fabConfig.GetAllServices();

			if (!services.Any()) { return null; }

			var fabConfigData = FabricationConfigurationData.Instance(fabConfig.Document);

			var _result = new List<(FabricationService, FabricationServiceButtonData)>();

			var progressForm = new ProgressForm("Processing Services", "Loading Services", services.Count, true, false, true);

			foreach (var fabService in services)
			{
				progressForm.Increment();
				// On cancel, the form is closed before returning null, so callers must treat null
				// as "no pairs".
				if (progressForm.IsCancelled)
				{
					progressForm.Close();
					return null;
				}

				// Only buttons flagged IsAHanger are kept; a service with none adds nothing.
				var hangerButtons = fabConfigData.GetFabricationServiceButtons(fabService).Where(button => button.IsAHanger);
				_result.AddRange(hangerButtons.Select(x => (fabService, x)));

			}

			progressForm.Close();

			return _result;
		}


		/// <summary>
		/// Gets a dictionary of hanger IDs and the services they are associated to.
		/// </summary>
		/// <param name="serviceAndHangerButtonData"></param>
		/// <returns></returns>
		public static Dictionary<string, HashSet<string>> GetHangerToAssociatedServicesMap(
			List<(FabricationService, FabricationServiceButtonData)> serviceAndHangerButtonData)
		{
			// Group by hanger name and create a dictionary mapping each to a unique list of service names
			return serviceAndHangerButtonData
				.GroupBy(pair => pair.Item2.Name) // Group by hanger name
				.ToDictionary(
					group => group.Key, // Use hanger name as the key
					group => group.Select(x => x.Item1.Name).ToHashSet() // Get distinct service names for each hanger
				);
		}

		/// <summary>
		/// Maps each relevant service to its hanger buttons. The relevant services are those of the
		/// given fabrication elements, or all loaded services when there are no elements or none of
		/// them resolve.
		/// </summary>
		public static Dictionary<FabricationService, List<FabricationServiceButton>> GetHangerFabricationServiceButtons(
			FabricationConfiguration config,
			List<Element> elements,
			List<(FabricationService, FabricationServiceButtonData)> serviceAndHangerButtonData)
		{
			var loadedServices = config.GetAllLoadedServices();
			IEnumerable<FabricationService> services = loadedServices;

			// Services are collected from the elements' ServiceIds against loaded services and
			// de-duplicated by name, taking the first of each name.
			if (elements != null && elements.Any())
			{
				var elementServices = elements
					.OfType<FabricationPart>()
					.Select(x => GetCurrentService(x, loadedServices))
					.Where(service => service != null)
					.GroupBy(service => service.Name)
					.Select(x => x.First())
					;

				// If no element service resolves, the full loaded list stays in use rather than an
				// empty one.
				if (elementServices != null && elementServices.Any())
					services = elementServices;
			}

			// Pairs are matched to services by name, then grouped by the pair's own service
			// object, which becomes the dictionary key.
			return serviceAndHangerButtonData
				.Where(pair => services.Any(service => service.Name == pair.Item1.Name))
				.GroupBy(entry => entry.Item1)
				.ToDictionary(
					group => group.Key,
					group => group.Select(x => x.Item2.Button).ToList()
				)
			;

		}

		#endregion

		#region Filtering

		/// <summary>
		/// Service names for fabrication parts, and system abbreviations for MEPCurves,
		/// de-duplicated. An MEPCurve without a system adds a null entry.
		/// </summary>
		public static List<string> GetServices(FabricationConfiguration fabricationConfiguration,
			IEnumerable<Element> elements)
		{
			var _services = new List<string>();

			foreach (var _element in elements)
			{
				if (_element is FabricationPart _fabricationPart)
				{
					_services.Add(fabricationConfiguration
						.GetService(_fabricationPart.ServiceId).Name);
				}
				else if (_element is MEPCurve _mepCurve)
				{
					// The MEPCurve value comes from the RBS_SYSTEM_ABBREVIATION_PARAM parameter of
					// its MEP system, shown as its value string.
					_services.Add(_mepCurve.MEPSystem?.get_Parameter(BuiltInParameter.RBS_SYSTEM_ABBREVIATION_PARAM)?.AsValueString());
				}
			}

			// GetHangerDefinitions treats the first entry as the host service.
			return _services.Distinct().ToList();
		}

		/// <summary>
		/// Expands assemblies into their members, removes duplicate IDs, then keeps MEPCurves and
		/// fabrication straights whose location is a Line not pointing up or down within 1/256.
		/// Sloped runs therefore pass as well as flat ones.
		/// </summary>
		public static List<Element> GetHorizontalStraights(UIDocument uiDoc, IEnumerable<ElementId> elementIds)
		{
			if (!elementIds.Any())
				return new List<Element>();

			var _elementIds = new List<ElementId>();
			foreach (var straightElementId in elementIds)
			{
				// An assembly is replaced by its members; the assembly element itself is not
				// added.
				if (uiDoc.Document.GetElement(straightElementId) is AssemblyInstance assemblyInstance)
				{
					_elementIds.AddRange(assemblyInstance.GetMemberIds());
				}
				else // if not an assembly instance, add the selected element.
				{
					_elementIds.Add(straightElementId);
				}
			}

			// A member picked both on its own and through its assembly appears only once.
			_elementIds = _elementIds.Distinct().ToList();

			var _elements = uiDoc.Document.GetElements(_elementIds);

			//get ONLY the straights
			// remove the fabrication hangers
			if (_elements.Count == 0)
				return new List<Element>();

			var _elem = _elements
				.Where(p =>
				{
					if (p is MEPCurve) return true;

					return p is FabricationPart fabricationPart && fabricationPart.IsAStraight();
				}).ToList();

			var _twoFiftySixth = 1.0 / 256.0;
			var horizontalStraights = _elem
				.Where(p =>
				{
					if (p.Location is LocationCurve locationCurve)
					{
						if (locationCurve is { } _locationCurve)
						{
							if(_locationCurve.Curve is Line _cline)
							{
								// Both vertical directions are rejected because a line can be
								// drawn either way.
								if (_cline != null && _cline.Direction
										.IsAlmostEqualTo(
											XYZ.BasisZ, _twoFiftySixth) == false && _cline.Direction
										.IsAlmostEqualTo(XYZ.BasisZ.Negate(),
											_twoFiftySixth) == false)
								{
									return true;
								}
							}
						}
					}

					return false;
				}).ToList();

			return horizontalStraights;
		}

		/// <summary>
		/// Categories counted as structure by every ray cast in this class, when looking for rod
		/// anchors and the surface below.
		/// </summary>
		internal static List<BuiltInCategory> StructuralCategories = new List<BuiltInCategory>()
		{
			BuiltInCategory.OST_Floors,
			BuiltInCategory.OST_Roofs,
			BuiltInCategory.OST_RoofsStructure,
			BuiltInCategory.OST_FloorsStructure,
			BuiltInCategory.OST_StructuralFoundation,
			BuiltInCategory.OST_StructuralFraming,
			BuiltInCategory.OST_StructuralTruss
		};

		#endregion

		#region CreateHangers

		/// <summary>
		/// Returns the first support rod kit ID whose name matches exactly, case-sensitive.
		/// </summary>
		public static int GetAncillaryIdByName(string ancillaryName, FabricationConfiguration config)
		{
			var kitIds = config.GetAncillaries(FabricationAncillaryType.SupportRod, true, true);
			foreach (var kitId in kitIds)
			{
				if (config.GetAncillaryName(kitId) == ancillaryName)
				{
					return kitId;
				}
			}

			// 0 is returned when no kit has that name.
			return 0;
		}

		/// <summary>
		/// Chooses the point layout by spacing option: None gives end points only, Evenly gives a
		/// fixed count, and any other option walks the line at HangerSpacing, keeping clear of
		/// o-let coordinates.
		/// </summary>
		public static List<XYZ> GetHangerInsertionPoints(IStraightSet straightSet, HangerPlacementRule hangerRule)
		{
			var output = new List<XYZ>();

			output = hangerRule.HangerSpacingOption == HangerSpacingOptions.None 
								? HangerHelpers.getHangerInsertionPoints_NoneDistribution(straightSet.PlacementLine,
										hangerRule)
				: hangerRule.HangerSpacingOption == HangerSpacingOptions.Evenly 
												? HangerHelpers.getHangerInsertionPoints_DistributeEvenly(straightSet.PlacementLine,
														hangerRule)
				: HangerHelpers.getHangerInsertionPoints(straightSet.PlacementLine,straightSet.OLetCoords, hangerRule)
				;

			return output;
		}

		/// <summary>
		/// Walks the line at HangerSpacing, starting at 0 or at the end offset. When the offset
		/// applies, hangers are placed in pairs around o-lets. For example, a 20 ft line with
		/// spacing 8 and offset 1 gives 1, 9 and 17, then stops since 25 &gt; 19, and adds 19.
		/// </summary>
		private static List<XYZ> getHangerInsertionPoints(Line line, List<XYZ> oLetCoords, HangerPlacementRule hangerRule)
		{
			var _hangerSpacing = hangerRule.HangerSpacing[LengthUnits.DecimalFeet];
			var _offset = hangerRule.OffsetFromEndLength[LengthUnits.DecimalFeet];
			// Every option except Straight applies the end offset. The loop's stop test subtracts
			// _offset either way.
			var _addOffset = hangerRule.HangerOffsetOption != HangerOffsetOptions.Straight;

			var insertCoords = new List<XYZ>();

			var traversedLength = 0.0;
			// Evaluate with false uses the raw parameter, which is used here as distance from the
			// line start.
			if (_addOffset)
				traversedLength = _offset;

			// A working copy, so each o-let is handled once while the original list is still used
			// for the Count check.
			var _oLetCoordsProcessed = oLetCoords.ToList();

			do
			{
				// Get Coord at X Distance from last point
				var insertCoord = line.Evaluate(traversedLength, false);

				// The do-while places at least one point even on a line shorter than the spacing.
				if (_addOffset && oLetCoords.Count > 0)
				{
					// O-lets lying before the current position plus the offset. For example, an
					// o-let 5 ft in is skipped at position 1 (5 < 2 is false) but picked up at
					// position 9 (5 < 10).
					var _elIntersectsWithPoint = _oLetCoordsProcessed.Where(p =>
						p.DistanceTo(line.GetEndPoint(0)) < traversedLength + _offset).ToList();

					if (_elIntersectsWithPoint.Count > 0)
					{
						foreach (var _element in _elIntersectsWithPoint)
						{
							// Places a hanger one offset before the o-let and one offset after it.
							// For an o-let at 5 ft with offset 1, this gives 4 and 6. The point at
							// the current position is not added in this pass.
							var _length = _element.DistanceTo(line.GetEndPoint(0)) - _offset;
							traversedLength = _length;
							var _point1 = line.Evaluate(traversedLength, false);
							insertCoords.Add(_point1);

							// The walk moves on from the point after the o-let, so the next
							// regular hanger is one spacing past it, at 14 in the example.
							traversedLength = traversedLength + 2 * _offset;
							var _point2 = line.Evaluate(traversedLength, false);
							insertCoords.Add(_point2);

							// Removing the o-let keeps it from producing another pair on later
							// passes.
							_oLetCoordsProcessed.Remove(_element);
						}

						traversedLength = traversedLength + _hangerSpacing;
					}
					else
					{
						insertCoords.Add(insertCoord);

						traversedLength = traversedLength + _hangerSpacing;
					}
				}
				else
				{
					insertCoords.Add(insertCoord);
					traversedLength = traversedLength + _hangerSpacing;
				}
			} while (traversedLength <= line.Length - _offset);

			if (_addOffset)
			{
				// The closing hanger sits one offset from the far end, added after the walk
				// whatever its last position.
				var lastInsert = line.Evaluate(line.Length - _offset, false);
				insertCoords.Add(lastInsert);
			}

			// Sorting is needed because o-let pairs and the closing point can be added out of
			// order.
			insertCoords = insertCoords.SortPointsOnLine(line);

			return insertCoords;
		}

		/// <summary>
		/// Gets a set of coordinates to place the hangers at to ensure hangers are distributed evenly across a line
		/// </summary>
		/// <param name="line"></param>
		/// <param name="hangerRule"></param>
		/// <returns></returns>
		private static List<XYZ> getHangerInsertionPoints_DistributeEvenly(Line line,
			HangerPlacementRule hangerRule)
		{
			// Spreads NumberOfHangers points from end to end. With the offset, the spacing is (L −
			// 2o)/(n − 1) starting at o; without it, L/(n − 1) from 0. For example, L = 20, o = 1,
			// n = 3 gives spacing 9 and points 1, 10 and 19.
			var _numberOfHangers = hangerRule.NumberOfHangers;
			var _offset = hangerRule.OffsetFromEndLength[LengthUnits.DecimalFeet];
			var _addOffset = hangerRule.HangerOffsetOption != HangerOffsetOptions.Straight;

			var insertCoords = new List<XYZ>();

			// guard clause for problematic hanger counts
			if (_numberOfHangers < 1)
				return insertCoords;

			// Single hanger case
			if (_numberOfHangers == 1)
			{
				// A single hanger goes at the normalized midpoint, and the offset is ignored.
				var singleHangerInsertCoord = line.Evaluate(0.5, true);
				insertCoords.Add(singleHangerInsertCoord);
				return insertCoords;
			}

			var traversedLength = 0.0;
			var _hangerSpacing = 0.0;

			if (_addOffset)
			{
				traversedLength = _offset;

				// Zero or negative spacing means the offsets use up the whole line, and no points
				// are returned.
				_hangerSpacing = (line.Length - 2 * _offset) / (_numberOfHangers - 1);
				if (_hangerSpacing <= 0)
					return insertCoords;
			}
			else
			{
				// _offset is zeroed so that the loop's stop test reaches the far end of the line.
				_hangerSpacing = line.Length / (_numberOfHangers - 1);
				_offset = 0;
			}

			// Adding the spacing repeatedly means the last point depends on floating-point sums
			// staying at or below L − offset.
			do
			{
				// Get Coord at X Distance from last point
				var insertCoord = line.Evaluate(traversedLength, false);

				insertCoords.Add(insertCoord);

				traversedLength = traversedLength + _hangerSpacing;
			} while (traversedLength <= line.Length - _offset);

			insertCoords = insertCoords.SortPointsOnLine(line);

			return insertCoords;
		}

		/// <summary>
		/// Gives exactly two points, one offset in from each end, when the offset applies. It gives
		/// none for the Straight option.
		/// </summary>
		private static List<XYZ> getHangerInsertionPoints_NoneDistribution(Line line, HangerPlacementRule hangerRule)
		{
			var _offset = hangerRule.OffsetFromEndLength[LengthUnits.DecimalFeet];
			var _addOffset = hangerRule.HangerOffsetOption !=
			                 HangerOffsetOptions.Straight;

			var insertCoords = new List<XYZ>();

			// Checks the spacing option again, so a direct call with another option also returns
			// no points.
			if (hangerRule.HangerSpacingOption == HangerSpacingOptions.None &
			    _addOffset)
			{
				var coord1 = line.Evaluate(_offset, false);
				var coord2 = line.Evaluate(line.Length - _offset, false);

				insertCoords.Add(coord1);
				insertCoords.Add(coord2);

				return insertCoords;
			}

			// if none and no offset
			return insertCoords;
		}

		/// <summary>
		/// Unpacks the rule's rack flag, offset option and grouping rule into the overload below.
		/// </summary>
		internal static List<IStraightSet> GetStraightSets(this HangerPlacementRule hangerPlacementRule, List<ITraversable_Revit> straights)
		{
			return GetStraightSets(hangerPlacementRule.IsRack, hangerPlacementRule.HangerOffsetOption, hangerPlacementRule.ParallelRunGroupingRule, straights);
		}

		/// <summary>
		/// Racks are grouped into rack sets by the parallel-run rule. Non-rack runs are chained
		/// into sets when an offset applies. Otherwise each straight with a location line becomes
		/// its own set, using that line's direction.
		/// </summary>
		internal static List<IStraightSet> GetStraightSets(bool isRack, HangerOffsetOptions hangerOffsetOption, ParallelRunGroupingRule parallelRunGroupingRule,
			List<ITraversable_Revit> straights)
		{
			var rv = new List<IStraightSet>();

			// For racks, the offset option does not change which call is made.
			if (isRack && hangerOffsetOption != HangerOffsetOptions.Straight)
			{
				rv = straights.GetRackStraightSets(parallelRunGroupingRule).ToList<IStraightSet>();
			}
			else if (isRack && hangerOffsetOption == HangerOffsetOptions.Straight)
			{
				rv = straights.GetRackStraightSets(parallelRunGroupingRule).ToList<IStraightSet>();
			}
			else if (!isRack && hangerOffsetOption != HangerOffsetOptions.Straight)
			{
				rv = straights.GetStraightSets().ToList<IStraightSet>();
			}
			else
			{
				// Straights without a location line are dropped here and get no set.
				rv = straights
					.Select(x => x.Element).Where(x => x.GetLocationCurveLine() != null)
					.Select(x => new StraightSet(x.GetLocationCurveLine().Direction, new List<Element> { x }))
					.ToList<IStraightSet>();

			}

			return rv;
		}


		/// <summary>
		/// Builds one definition per insertion point that resolves to a host, a service that passes
		/// the rule, and a matching hanger type. Points failing any of these are skipped without
		/// logging.
		/// </summary>
		internal static List<IHangerDefinition> GetHangerDefinitions(Document doc, HangerPlacementDataModel_Revit dataModel,
			List<XYZ> insertPoints, HangerPlacementRule hangerRule, IStraightSet straightSet,
			BIMProElementPool elementPool)
		{
			var fabConfig = FabricationConfiguration.GetFabricationConfiguration(doc);

			var hangerDefinitions = new List<IHangerDefinition>();

			foreach (var _insertPoint in insertPoints)
			{
				string _currentHostService;
				List<string> _hostServices;

				List<Element> hosts = null;
				// A rack hanger spans every straight at the point; otherwise only the first
				// straight found there is hosted.
				if (hangerRule.IsRack)
				{
					hosts = straightSet.GetStraightsAtCoordinate(_insertPoint);
				}
				else
				{
					var _straight =
						straightSet.GetStraightsAtCoordinate(_insertPoint).FirstOrDefault();
					if (_straight != null)
					{
						hosts = new List<Element> { _straight };
					}
				}

				// Points that miss every straight in the set are dropped.
				if (hosts is null || !(hosts.Count >= 1)) { continue; }

				// Only the first host's service is checked against the filter and used for the
				// button lookup.
				_hostServices = GetServices(fabConfig, hosts);
				if (_hostServices.Count < 1) { continue; }

				_currentHostService = _hostServices.FirstOrDefault();

				// With service filtering on, the service name must equal one of the rule's
				// services exactly.
				if (hangerRule.FiltersByService && !hangerRule.Services.Any(x => x == _currentHostService)) { continue; }

				// The connector comes from the first host; primary if flagged, else lowest Id,
				// else the first in the list.
				var connectors = hosts.FirstOrDefault().GetConnectorsSortedById();

				Connector _primaryConnector = GetPrimaryConnector(connectors);

				if (_primaryConnector == null)
				{
					_primaryConnector = connectors.FirstOrDefault();
				}

				var connector = _primaryConnector;
				// The offset from the connector is measured using the set's placement line; it is
				// clamped later, when the hanger is created.
				var distanceFromConnector = connector.Origin.DistanceTo(_insertPoint, straightSet.PlacementLine);

				// The wrapper supplies the material and service abbreviations stored on the
				// definition.
				var bimroElement = BIMProElement_Revit.Create(hosts.FirstOrDefault(), elementPool);

				if (hangerRule.HangerSource == HangerSource.BrateRioFamily)
				{
					// The family is looked up by the rule's hanger name, and its type must be
					// named "Default". A missing family or type skips the point.
					var familySymbol =
						dataModel.BrateRioHangerFamilySymbolsByFamilyName.ContainsKey(hangerRule.Hanger.HangerName) 
								? dataModel
									        .BrateRioHangerFamilySymbolsByFamilyName[
										        hangerRule.Hanger.HangerName]
									        .FirstOrDefault(p => p.Name == "Default")
								: null;

					if (familySymbol is null) { continue; }

					var isBearer = IsBearerHanger(familySymbol);

					var hangerDefinition = new HangerDefinition_BrateRio(
						hangerRule, 
						familySymbol,
						isBearer, 
						connector, 
						distanceFromConnector,
						hosts,
						_insertPoint,
						bimroElement.GetMaterialAbbreviation(), 
						bimroElement.GetServiceAbbreviation());
					
					hangerDefinitions.Add(hangerDefinition);
				}
				else if (hangerRule.HangerSource == HangerSource.FabricationPart)
				{
					// Finds the button named after the rule's hanger, among the buttons of the
					// service whose name matches the first host service.
					var hangerButton = dataModel.HangerFabricationButtonsByService
						.Where(x => x.Key.Name == _hostServices.FirstOrDefault())
						.SelectMany(x => x.Value)
						.FirstOrDefault(x => x.Name == hangerRule.Hanger.HangerName);

					if (hangerButton is null) { continue; }

					var isBearer = IsBearerHanger(hangerButton);

					var hangerDefinition = new HangerDefinition_Fabrication(
						hangerRule,
						hangerButton,

						isBearer,

						connector,
						distanceFromConnector,

						hosts,
						_insertPoint,

						bimroElement.GetMaterialAbbreviation(),
						bimroElement.GetServiceAbbreviation());
					
					hangerDefinitions.Add(hangerDefinition);
				}
			}

			return hangerDefinitions;
		}

		internal static void CreateHangerInstances(Document doc, List<IHangerDefinition> hangerDefinitions)
		{
			// Creates one fabrication hanger. A bearer is disconnected from its host, sized to
			// span every host at the hanger origin, and then moved beneath them.
			FabricationPart _createFabricationHanger(HangerDefinition_Fabrication hangerDefinition)
			{
				var fabricationHanger = CreateFabricationHanger(
					doc, 
					hangerDefinition.HangerPlacementRule,
					hangerDefinition.HangerButton,
					hangerDefinition.Hosts.FirstOrDefault(),
					hangerDefinition.Connector,
					hangerDefinition.DistanceFromConnector.Value, 
					hangerDefinition.MinimumOffsetForHosts.Value);

				if(fabricationHanger is null) { return null; }

				// Disconnecting first lets the bearer be resized and moved without its host.
				if (hangerDefinition.IsBearer)
				{
					// When the hanger has no hosted info, there is nothing to disconnect and the
					// resizing continues.
					var hostedInfo = fabricationHanger.GetHostedInfo();
					if (hostedInfo != null)
					{
						hostedInfo.DisconnectFromHost();
					}

					if (hangerDefinition.Hosts == null ||
					    hangerDefinition.Hosts.Count == 0)
					{
						return fabricationHanger;
					}

					// The bearer span is measured across all hosts at the hanger's origin.
					var bearerCenterLine = HangerHelpers.GetBearerCenterLine(hangerDefinition.Hosts, fabricationHanger.Origin);
					var bearerLength = bearerCenterLine?.Length ?? 0;
					// A missing or zero-length centerline leaves the bearer disconnected but at
					// its created size and place.
					if (bearerLength == 0) { return fabricationHanger; }

					// set the bearer dimensions and springer locations.
					HangerHelpers.SetBearerHangerDimensions(
						fabricationHanger, 
						bearerLength, 
						hangerDefinition.HangerPlacementRule.RodExtensionLength,
						hangerDefinition.HangerPlacementRule.RodCenterToBearerEnd,
						hangerDefinition.HangerPlacementRule.RodEdgeToElementEdge,
						hangerDefinition.HangerPlacementRule.BearerLengthRounding,
						hangerDefinition.HangerPlacementRule.RoundBearerLength
						);

					// The move runs after the resize because SetBearerCoordinate reads the
					// top-of-attachment height. That height depends on the dimensions set, and on
					// the regeneration at the end of SetBearerHangerDimensions.
					HangerHelpers.SetBearerCoordinate(
						fabricationHanger, 
						hangerDefinition.Hosts, 
						bearerCenterLine
						);
				}

				return fabricationHanger;
			}

			// Family hangers are placed with the first host only, even when a rack definition
			// lists several.
			FamilyInstance _createBrateRioHanger (HangerDefinition_BrateRio hangerDefinition_BrateRio)
			{
				var familySymbol = hangerDefinition_BrateRio.HangerSymbol;
				return HangerHelpers.CreateBrateRioHanger(doc, 
					hangerDefinition_BrateRio.HangerPlacementRule,
					familySymbol,hangerDefinition_BrateRio.Hosts.FirstOrDefault(),
					hangerDefinition_BrateRio.Connector,
					hangerDefinition_BrateRio.DistanceFromConnector.Value,
					hangerDefinition_BrateRio.MinimumOffsetForHosts.Value);
			}

			// Creation runs with Reveal Hidden turned on in the hanger view when its
			// RevealConstraintsMode flag is false. The temporary mode is turned off again
			// afterward under the same condition.
			if (hangerDefinitions.Count > 0)
			{
				var _hangerView = ViewUtils.GetHangerView(doc);

				var _rhv = _hangerView.RevealConstraintsMode;
				if (_rhv == false)
				{
					_hangerView.EnableRevealHiddenMode();
				}

				foreach (var hanger in hangerDefinitions)
				{
					// Each definition has its own try, so one failure is logged and the rest are
					// still created. A definition that throws gets no SetHanger call.
					try
					{
						if (hanger is HangerDefinition_Fabrication fab)
						{
							var _fabricationHanger = _createFabricationHanger(fab);
							fab.SetHanger(_fabricationHanger);
						}
						else if (hanger is HangerDefinition_BrateRio brateRio)
						{
							var _familyInstance = _createBrateRioHanger(brateRio);
							brateRio.SetHanger(_familyInstance);
						}
					}
					catch (Exception e)
					{
						Log.Instance.Error(e);
					}
				}


				// Restores the view only when this method switched the mode on.
				if (_rhv == false)
				{
					_hangerView.DisableTemporaryViewMode(TemporaryViewMode.RevealHiddenElements);
				}
			}
		}

		/// <summary>
		/// Bearer width is the length of the centerline across the outer points. It is 0 when the
		/// line cannot be built or anything throws.
		/// </summary>
		public static double CalculateHangerWidth(List<Element> straights, XYZ point, bool includeInsulation = true)
		{
			try
			{
				var _line = GetBearerCenterLine(straights, point, includeInsulation);
				return _line == null ? 0 : _line.Length;
			}
			catch (Exception e)
			{
				Log.Instance.Error(e);
				return 0;
			}
		}

		public static Line GetBearerCenterLine(List<Element> straights, XYZ point, bool includeInsulation = true)
		{
			try
			{
				// Only straights are considered, and the run direction comes from the first one
				// whose location line is more than one degree off vertical.
				var _straightsOnly = straights.Where(x => x.IsStraight()).ToList();

				// choose a direction to build the line with. This may not be the final direction depending on what the other
				// elements in the collection are directed as...
				var left = _straightsOnly.Select(p => p.GetLocationCurveLine()).Where(p => p != null && !p.Direction.IsParallelTo(XYZ.BasisZ, Math.PI / 180.0)).FirstOrDefault()?.Direction;

				// With only vertical or curve-less straights there is no horizontal run direction,
				// and null is returned.
				if (left == null)
				{
					return null;
				}

				// a line of infinite length perpendicular to the location curve, along which we'll determine depth.
				var _perpendicularLine = left.CrossProduct(XYZ.BasisZ).ToLineUnbound(point);

				// get outer points and sort them along the perpendicular line
				var pts = GetOuterPoints(_straightsOnly, point, OuterPointsCalcOption.Width, includeInsulation)
					.Select(x => x.ProjectOnto(_perpendicularLine)).SortAlongLine(_perpendicularLine).ToList();

				// Fewer than two points cannot form a line, which happens when no straight yields
				// a solid edge basis.
				if (pts.Count < 2)
				{
					return null;
				}

				// Runs from one extreme point to the other across all straights. The result spans
				// the full group plus each element's insulation, when insulation is included.
				return pts.First().ToLineBound(pts.Last());
			}
			catch (Exception e)
			{
				Log.Instance.Error(e);
				return null;
			}

		}

		/// <summary>
		/// Same as the overload below, but with the insulation flag given per straight in the
		/// tuple.
		/// </summary>
		public static List<XYZ> GetOuterPoints(List<(Element, bool)> straights, XYZ point, OuterPointsCalcOption outerPointsCalcOption)
		{
			var _outerPoints = new List<XYZ>();
			Line _perpendicularLine = null;

			try
			{
				// A straight without a LocationCurve contributes no points.
				foreach (var _straight in straights)
				{
					if (_straight.Item1.Location is LocationCurve _locationCurve)
					{
						var _points = GetOuterPoints(point, outerPointsCalcOption, _straight.Item2, ref _perpendicularLine, _straight.Item1, _locationCurve);
						if (_points.Count > 0)
							_outerPoints.AddRange(_points);
					}
				}
			}
			catch (Exception e)
			{
				Log.Instance.Error(e);
			}

			// No basis from any element means no shared line to sort along, and an empty list is
			// returned.
			if (_perpendicularLine == null || _outerPoints.Count == 0)
				return new List<XYZ>();

			var _sorted = _outerPoints.SortAlongLine(_perpendicularLine).ToList();

			// Only the two extremes along the shared line are returned.
			return new List<XYZ> { _sorted.First(), _sorted.Last() };
		}

		/// <summary>
		/// Collects the ±half-size points of every straight at the given point, then returns the
		/// two outermost along the first element's cross direction. One straight failing is logged
		/// and skipped.
		/// </summary>
		public static List<XYZ> GetOuterPoints(List<Element> straights, XYZ point, OuterPointsCalcOption outerPointsCalcOption, bool includeInsulation = true)
		{
			var _result = new List<XYZ>();
			var _outerPoints = new List<XYZ>();
			Line _perpendicularLine = null;

			try
			{
				foreach (var _straight in straights)
				{
					// Exceptions from a single straight are caught here, so the remaining
					// straights still contribute.
					try
					{
						if (!(_straight.Location is LocationCurve _locationCurve))
							continue;

						var _points = GetOuterPoints(point, outerPointsCalcOption, includeInsulation, ref _perpendicularLine, _straight, _locationCurve);
						if (_points.Count > 0)
							_outerPoints.AddRange(_points);
					}
					catch (Exception e)
					{
						Log.Instance.Error(e);
					}
				}

				if (_perpendicularLine == null || _outerPoints.Count == 0)
					return new List<XYZ>();

				var _sorted = _outerPoints.SortAlongLine(_perpendicularLine).ToList();
				_result = new List<XYZ> { _sorted.First(), _sorted.Last() };
			}
			catch (Exception e)
			{
				Log.Instance.Error(e);
			}

			return _result;
		}

		/// <summary>
		/// Projects the point onto the element's curve and reads a half-size from its solid edges:
		/// the arc radius, the horizontal edge half-length for Width, or the non-horizontal edge
		/// half-length for Height. It returns the two points at ±(half-size + insulation) along the
		/// edge face's outward or upward direction.
		/// </summary>
		private static List<XYZ> GetOuterPoints(XYZ point, OuterPointsCalcOption outerPointsCalcOption, bool includeInsulation,
			ref Line _perpendicularLine, Element _element, LocationCurve _locationCurve)
		{
			var _result = new List<XYZ>();
			VectorBasis _basis = null;

			// Projecting puts both outer points on the element's own centerline, level with the
			// given point.
			var _projectedPoint = _locationCurve.Curve.Project(point).XYZPoint;

			double? _insulationThickness;
			// Fabrication parts read InsulationThickness. Other elements read
			// RBS_REFERENCE_INSULATION_THICKNESS, and a missing value counts as 0.
			if (includeInsulation)
			{
				_insulationThickness = _element is FabricationPart _fabricationPart
					? _fabricationPart.InsulationThickness
					: _element.get_Parameter(BuiltInParameter.RBS_REFERENCE_INSULATION_THICKNESS)?.AsDouble();
			}
			else
			{
				_insulationThickness = 0.0;
			}

			var _insulation = _insulationThickness ?? 0.0;
			var _halfSize = 0.0;

			// break only leaves the edge loop, so a later solid can overwrite the half-size and
			// basis found in an earlier one.
			foreach (var _solid in GeometryUtils_4_4_2_2.GetSolids(_element))
			{
				foreach (Edge _edge in _solid.Edges)
				{
					var _curve = _edge.AsCurve();
					// The basis is taken from each visited edge's first face, even for edges whose
					// size is then skipped. It is null when that face is not planar.
					_basis = new VectorBasis_Revit((_edge.GetFace(0) as PlanarFace)?.FaceNormal, default(XYZ));

					// An arc means a round profile, and its radius is the half-size in every
					// direction.
					if (_curve is Arc _arc)
					{
						_halfSize = _arc.Radius;
						break;
					}

					if (_curve is Line _line)
					{
						// Horizontal edges give the width, so they are skipped when measuring
						// height.
						if (Math.Abs(_line.Direction.Z) <= 1e-9)
						{
							if (outerPointsCalcOption != OuterPointsCalcOption.Width)
								continue;

							_halfSize = _line.Length / 2.0;
							break;
						}

						// Non-horizontal edges set the half-size only for Height; in Width mode
						// they are passed over.
						if (outerPointsCalcOption == OuterPointsCalcOption.Height)
						{
							_halfSize = _line.Length / 2.0;
							break;
						}
					}
				}
			}

			// Without a planar face basis the element gives no points, even if a half-size was
			// found.
			if (_basis != null)
			{
				var _direction = outerPointsCalcOption == OuterPointsCalcOption.Width
					? _basis.OutwardDirection.AsXYZ()
					: _basis.UpwardDirection.AsXYZ();

				// For example, a 0.25 ft radius pipe with 0.083 ft insulation gives points 0.333
				// ft either side of its centerline.
				var _distance = _halfSize + _insulation;

				_result.Add(_projectedPoint.Add(_direction.Multiply(_distance)));
				_result.Add(_projectedPoint.Add(_direction.Multiply(-_distance)));

				// The first element to produce a basis defines the ±10000 ft line that all points
				// are later sorted along. It is shared through ref.
				if (_perpendicularLine == null)
				{
					_perpendicularLine = Line.CreateBound(
						_projectedPoint.Add(_direction.Multiply(10000.0)),
						_projectedPoint.Add(_direction.Multiply(-10000.0)));
				}
			}

			return _result;
		}

		#endregion


		/// <summary>
		/// Gets the display size of a support rod ancillary.
		/// </summary>
		/// <param name="_supportRodAncillary"></param>
		/// <returns></returns>
		public static string GetRodSize(FabricationAncillaryUsage _supportRodAncillary)
		{
			// Formats a support rod ancillary's size. With a depth it gives width × depth in
			// fractional foot-inches; without one it gives the diameter in fractional inches. It
			// returns an empty string for other ancillary types or zero sizes.
			var _result = string.Empty;
			if (_supportRodAncillary.Type == FabricationAncillaryType.SupportRod)
			{
				// Ancillary sizes are read as feet; each is multiplied by 12 before being wrapped
				// in a Length.
				if (_supportRodAncillary.AncillaryDepth > 0)
				{
					if (_supportRodAncillary.AncillaryWidthOrDiameter > 0 &&
					    _supportRodAncillary.AncillaryDepth > 0)
					{
						_result = $"{new Length((_supportRodAncillary.AncillaryWidthOrDiameter * 12.0), LengthUnits.FractionalFootInches)}"
						          + " x " +
						          $"{new Length((_supportRodAncillary.AncillaryDepth * 12.0), LengthUnits.FractionalFootInches)}";
					}
				}
				else
				{
					if (_supportRodAncillary.AncillaryWidthOrDiameter > 0)
					{
						_result = new Length( _supportRodAncillary.AncillaryWidthOrDiameter * 12.0, LengthUnits.FractionalInches).DisplayValue;
					}
				}
			}

			return _result;
		}
		
		/// <summary>
		/// Delegates to HangerUtils with the same display units.
		/// </summary>
		public static Length GetRodSizeValue(FabricationPart hanger, LengthUnits returnDisplayUnits = LengthUnits.FractionalFootInches)
		{
			return HangerUtils.GetRodSizeValue(hanger, returnDisplayUnits);
		}

		/// <summary>
		/// One rod length per distinct vertical line of hanger geometry that ends at a hanger
		/// connector. Each is the line's length plus the rod extension read from the attachment
		/// family for that connector, if there is one.
		/// </summary>
		internal static List<Double> GetRodLengthsByGeometry(FabricationPart fabricationHanger, Dictionary<string, FamilyInstance> attachmentFamilies)
		{
			var _result = new List<double>();

			// Keeps lines pointing straight up or down, within IsAlmostEqualTo's default
			// tolerance.
			var _fabLines = fabricationHanger.GetGeometryObjects().OfType<Line>().Where(p => p.Direction.IsAlmostEqualTo(XYZ.BasisZ) || p.Direction.IsAlmostEqualTo(XYZ.BasisZ.Negate()));

			// Lines are keyed by their two end points, so two connectors on the same rod line
			// count it once.
			GroupingLine _getKey(Line line) => new GroupingLine(line.GetEndPoint(0).AsVector3(), line.GetEndPoint(1).AsVector3());

			var processed = new Dictionary<GroupingLine, Line>();

			var _connectors = fabricationHanger.GetConnectorsSortedById();

			foreach (var _connector in _connectors)
			{
				// make the hanger geometry into a line
				var _hangerLine = _fabLines.GetLineByEndCoord_Temporary(_connector.Origin);
				// A connector with no vertical line ending at it adds no length.
				if(_hangerLine is null) { continue; }

				var _lineId = _getKey(_hangerLine);
				if (!processed.ContainsKey(_lineId))
				{
					processed.Add(_lineId, _hangerLine);

					var _value = 0.0;

					// The key "hangerId-connectorId" has the same form that SetAttachmentId writes
					// to attachment families.
					var attachmentId = $"{fabricationHanger.Id.GetValue_Integer()}-{_connector.Id}";
					FamilyInstance _family = null;
					if (attachmentFamilies.ContainsKey(attachmentId))
						_family = attachmentFamilies[attachmentId];

					var param =
						_family?.get_Parameter(KeyDefs.BIMPro.FpHangerRodExtensionLength.GUID);
					if (param != null)
						_value = param.AsDouble();

					

					// For example, a 3 ft rod line with a 0.5 ft extension gives 3.5.
					_result.Add(_hangerLine.Length + _value);
				}
			}

			return _result;
		}


		/// <summary>
		/// Works for up and down hung floor and beam hangers.
		/// </summary>
		/// <param name="attachmentFamilies"></param>
		/// <param name="fabricationHanger"></param>
		/// <returns></returns>
		internal static List<double> GetRodLengthsByDimensions(FabricationPart fabricationHanger, Dictionary<string, FamilyInstance> attachmentFamilies)
		{
			// Estimates rod lengths from named hanger dimensions, matched in any case. One branch
			// applies by rod count and which dimensions exist. Each adds the extension from the
			// attachment family on the first connector, and both rods of two-rod hangers get the
			// same value.
			var _rodLengths = new List<double>();

			var _rodInfo = fabricationHanger.GetRodInfo();
			var _rodCount = 0;
			if (_rodInfo != null)
				_rodCount = _rodInfo.RodCount;
			// A hanger with no rod info or no rods returns an empty list.
			if (_rodCount == 0)
			{
				return _rodLengths;
			}


			var _dims = fabricationHanger.GetDimensions();

			// support different hanger types
			var prHangerDimDiameter = _dims.FirstOrDefault(p => p.Name.ToLower() == "diameter");
			var prHangerDimRodExtensionToHangerEdge = _dims.FirstOrDefault(p => p.Name.ToLower() == "rod extn above");

			// A single-rod hanger with "diameter" and "rod extn above" is measured by its loop
			// circumference plus the extension above.
			if (_rodCount == 1 && prHangerDimDiameter != null && prHangerDimRodExtensionToHangerEdge != null)
			{
				var rodLength = 0.0;

				var _connector = fabricationHanger.GetConnectorsSortedById().FirstOrDefault();
				var attachmentId = $"{fabricationHanger.Id.GetValue_Integer()}-{_connector.Id}";
				FamilyInstance _family = null;
				if (attachmentFamilies.ContainsKey(attachmentId))
					_family = attachmentFamilies[attachmentId];

				var param =
					_family?.get_Parameter(KeyDefs.BIMPro.FpHangerRodExtensionLength.GUID);
				if (param != null)
					rodLength = param.AsDouble();


				// For example, diameter 0.5 ft and rod extn above 0.25 ft with no attachment
				// extension give π × 0.5 + 0.25 ≈ 1.821 ft.
				var length = rodLength + Math.PI * fabricationHanger.GetDimensionValue(prHangerDimDiameter) +
				             fabricationHanger.GetDimensionValue(prHangerDimRodExtensionToHangerEdge);

				_rodLengths.Add(length);


				return _rodLengths;
			}


			var prHangerDimBearer = _dims.FirstOrDefault(p => p.Name.ToLower() == "bearer extn");
			var prHangerDimFabBots = _dims.FirstOrDefault(p => p.Name.ToLower() == "bottom extension");
			var prHangerDimCopperDepth = _dims.FirstOrDefault(p => p.Name.ToLower() == "depth");
			var prHangerDimCopperOverhang = _dims.FirstOrDefault(p => p.Name.ToLower() == "supported depth");
			var prHangerDimCopperWidth = _dims.FirstOrDefault(p => p.Name.ToLower() == "supported width");


			var prHangerDimUpWidth = _dims.FirstOrDefault(p => p.Name.ToLower() == "width");

			// Single-rod hanger with the full set of bearer, depth, supported depth, supported
			// width and width dimensions.
			if (_rodCount == 1 && prHangerDimBearer != null && prHangerDimCopperDepth != null &&
			    prHangerDimCopperOverhang != null && prHangerDimCopperWidth != null && prHangerDimUpWidth != null)
			{
				var rodLength = 0.0;

				var _connector = fabricationHanger.GetConnectorsSortedById().FirstOrDefault();
				var attachmentId = $"{fabricationHanger.Id.GetValue_Integer()}-{_connector.Id}";
				FamilyInstance _family = null;
				if (attachmentFamilies.ContainsKey(attachmentId))
					_family = attachmentFamilies[attachmentId];

				var param =
					_family?.get_Parameter(KeyDefs.BIMPro.FpHangerRodExtensionLength.GUID);
				if (param != null)
					rodLength = param.AsDouble();


				// The depth and the supported depth count twice; the other dimensions once.
				var length = rodLength + fabricationHanger.GetDimensionValue(prHangerDimBearer) +
				             fabricationHanger.GetDimensionValue(prHangerDimCopperDepth) * 2 +
				             fabricationHanger.GetDimensionValue(prHangerDimCopperOverhang) * 2 +
				             fabricationHanger.GetDimensionValue(prHangerDimCopperWidth) +
				             fabricationHanger.GetDimensionValue(prHangerDimUpWidth);

				_rodLengths.Add(length);

				return _rodLengths;
			}


			// Two-rod hanger with every named dimension present; the sum is taken once and used
			// for both rods.
			if (_rodCount == 2 && prHangerDimBearer != null && prHangerDimFabBots != null &&
			    prHangerDimCopperDepth != null && prHangerDimCopperOverhang != null &&
			    prHangerDimCopperWidth != null)
			{
				var rodLength = 0.0;

				var _connector = fabricationHanger.GetConnectorsSortedById().FirstOrDefault();
				var attachmentId = $"{fabricationHanger.Id.GetValue_Integer()}-{_connector.Id}";
				FamilyInstance _family = null;
				if (attachmentFamilies.ContainsKey(attachmentId))
					_family = attachmentFamilies[attachmentId];

				var param =
					_family?.get_Parameter(KeyDefs.BIMPro.FpHangerRodExtensionLength.GUID);
				if (param != null)
					rodLength = param.AsDouble();

				var length = rodLength + fabricationHanger.GetDimensionValue(prHangerDimBearer) +
				             fabricationHanger.GetDimensionValue(prHangerDimFabBots) +
				             fabricationHanger.GetDimensionValue(prHangerDimCopperDepth) +
				             fabricationHanger.GetDimensionValue(prHangerDimCopperOverhang) +
				             fabricationHanger.GetDimensionValue(prHangerDimCopperWidth);

				_rodLengths.Add(length);
				_rodLengths.Add(length);

				return _rodLengths;
			}


			// Two-rod fallback: sums whichever of the same five dimensions exist, skipping the
			// missing ones.
			if (_rodCount == 2)
			{
				var rods = new List<FabricationDimensionDefinition>()
						{
							prHangerDimBearer,
							prHangerDimFabBots,
							prHangerDimCopperDepth,
							prHangerDimCopperOverhang,
							prHangerDimCopperWidth
						}
					;

				var rodLength = 0.0;

				var _connector = fabricationHanger.GetConnectorsSortedById().FirstOrDefault();
				var attachmentId = $"{fabricationHanger.Id.GetValue_Integer()}-{_connector.Id}";
				FamilyInstance _family = null;
				if (attachmentFamilies.ContainsKey(attachmentId))
					_family = attachmentFamilies[attachmentId];

				var param =
					_family?.get_Parameter(KeyDefs.BIMPro.FpHangerRodExtensionLength.GUID);
				if (param != null)
					rodLength = param.AsDouble();

				var length = rodLength + rods.Where(x => x != null).Sum(x => fabricationHanger.GetDimensionValue(x));

				_rodLengths.Add(length);
				_rodLengths.Add(length);

				return _rodLengths;
			}

			// Rod counts above two, and single-rod hangers without either dimension set, return an
			// empty list.
			return _rodLengths;
		}

		#region CreateBearerHanger

		/// <summary>
		/// Gets the top of fabricationHanger attachment height - i.e. elevation in relation to origin
		/// </summary>
		/// <returns></returns>
		public static double GetTopOfBearerToOrigin(FabricationPart hanger)
		{
			// Top-of-attachment elevation minus the origin Z, so positive means the top lies above
			// the origin.
			return hanger.GetTopOfHangerAttachmentElevation() - hanger.Origin.Z;
		}

		/// <summary>
		/// Sets the dimensions for the bearer hanger
		/// </summary>
		/// <param name="hanger"></param>
		/// <param name="hangerWidth"></param>
		/// <param name="rodExtensionLength"></param>
		/// <param name="rodCenterToBearerEndDistance"></param>
		/// <param name="rodEdgeToElementEdgeDistance"></param>
		/// <param name="bearerLengthRounding"></param>
		/// <param name="roundBearerLength"></param>
		/// <returns></returns>
		public static double SetBearerHangerDimensions(FabricationPart hanger, double hangerWidth, Length rodExtensionLength,
			Length rodCenterToBearerEndDistance, Length rodEdgeToElementEdgeDistance, Length bearerLengthRounding, bool roundBearerLength)
		{
			// Sets the strut extension and rod offsets, then the bearer dimension, so that the
			// bearer covers hangerWidth plus rod clearances, rounded up when requested. It returns
			// the value written to the bearer dimension, or 0 when none can be found.
			var _doc = hanger.Document;

			var _hangerDimDefs = hanger.GetDimensions();

			// The bearer dimension is the first one named Width, Duct Width or Diameter, in any
			// case.
			FabricationDimensionDefinition _getBearerDimDef()
			{
				foreach (var _def in _hangerDimDefs)
				{
					if (_def.Name.Equals("Width", StringComparison.InvariantCultureIgnoreCase) ||
						_def.Name.Equals("Duct Width", StringComparison.InvariantCultureIgnoreCase) ||
						_def.Name.Equals("Diameter", StringComparison.InvariantCultureIgnoreCase))
						return _def;
				}
				return null;
			}

			FabricationDimensionDefinition _getRightRodOffsetDimDef()
			{
				foreach (var _def in _hangerDimDefs)
				{
					if (_def.Name.Equals("Right Rod Offset", StringComparison.InvariantCultureIgnoreCase))
						return _def;
				}
				return null;
			}

			FabricationDimensionDefinition _getLeftRodOffsetDimDef()
			{
				foreach (var _def in _hangerDimDefs)
				{
					if (_def.Name.Equals("Left Rod Offset", StringComparison.InvariantCultureIgnoreCase))
						return _def;
				}
				return null;
			}

			FabricationDimensionDefinition _getStrutExtensionDimDef()
			{
				foreach (var _def in _hangerDimDefs)
				{
					if (_def.Name.Equals("Strut Extension", StringComparison.InvariantCultureIgnoreCase) ||
						_def.Name.Equals("Bearer Extn", StringComparison.InvariantCultureIgnoreCase))
						return _def;
				}
				return null;
			}

			var hBearer = _getBearerDimDef();
			var hRightRodOffset = _getRightRodOffsetDimDef();
			var hLeftRodOffset = _getLeftRodOffsetDimDef();
			var hDimStrutExtension = _getStrutExtensionDimDef();


			// With no named bearer dimension, the largest remaining length dimension is taken as
			// the bearer.
			if (hBearer == null)
			{
				var _hangerDimensionValues = new Dictionary<FabricationDimensionDefinition, double>();

				foreach (var _def in _hangerDimDefs)
				{
					// get dimension that has not been set...

					if (_def.IsModifiable == false) { continue; }

					// Only modifiable length dimensions qualify. Instance and default-yielding
					// types are skipped, as are names containing "Rod" or "Depth".
					if (!_def.UnitType.Equals(FabricationDimensionUnitType.Length)) { continue; }

					if (_def.Type is FabricationDimensionType.Instance or FabricationDimensionType.YieldsDefaultValue
						|| _def.Name.Contains("Rod") || _def.Name.Contains("Depth")) { continue; }

					// A dimension whose value equals the rod extension length exactly is taken to
					// be the extension and skipped.
					if (hanger.GetDimensionValue(_def) == rodExtensionLength[LengthUnits.DecimalFeet]) { continue; }

					_hangerDimensionValues.Add(_def, hanger.GetDimensionValue(_def));
				}

				// On an empty dictionary, the predicate never runs and Key is null, so the method
				// returns 0 below.
				hBearer = _hangerDimensionValues.FirstOrDefault(x => x.Value == _hangerDimensionValues.Values.Max()).Key;

				if(hBearer == null) { return 0; }
			}

			// Rod size in feet, used as rod diameter in every clearance below.
			var dimRodMin = GetRodSizeValue(hanger)[LengthUnits.DecimalFeet];
			var offsetWidth = hangerWidth;

			var offsetStrut = 0.0;


			// The strut extension is twice the edge clearance plus one rod size.
			if (hDimStrutExtension != null)
			{
				// Setting it before the width matters: the value read back is subtracted from
				// offsetWidth.
				offsetStrut = rodEdgeToElementEdgeDistance[LengthUnits.DecimalFeet] * 2 + dimRodMin;
				if (hDimStrutExtension.IsModifiable)
				{
					// must create Strut before adding width, otherwise offset value for Strut not accurate.
					hanger.SetDimensionValue(hDimStrutExtension, offsetStrut);
					offsetWidth -= hanger.GetDimensionValue(hDimStrutExtension);
				}
			}

			// Without a rod offset dimension, each side still counts half a rod in the total
			// below.
			var offsetRight = 0.5 * dimRodMin;

			// A modifiable offset is set to the rule's rod-centre-to-end distance; a fixed one
			// keeps its value. Either way it is added to offsetWidth.
			if (hRightRodOffset != null)
			{
				offsetRight = rodCenterToBearerEndDistance[LengthUnits.DecimalFeet];
				if (hRightRodOffset.IsModifiable)
				{
					hanger.SetDimensionValue(hRightRodOffset, offsetRight);
					offsetWidth += hanger.GetDimensionValue(hRightRodOffset);
				}
				else
				{
					offsetRight = hanger.GetDimensionValue(hRightRodOffset);
					offsetWidth += offsetRight;
				}
			}

			var offsetLeft = 0.5 * dimRodMin;

			if (hLeftRodOffset != null)
			{
				offsetLeft = rodCenterToBearerEndDistance[LengthUnits.DecimalFeet];
				if (hLeftRodOffset.IsModifiable)
				{
					hanger.SetDimensionValue(hLeftRodOffset, offsetLeft);
					offsetWidth += hanger.GetDimensionValue(hLeftRodOffset);
				}
				else
				{
					offsetLeft = hanger.GetDimensionValue(hLeftRodOffset);
					offsetWidth += offsetLeft;
				}
			}

			// Total bearer length before rounding. For example: width 2.0, both offsets 0.15 and
			// modifiable, rod 0.05, no strut dimension. Then offsetWidth = 2.3 and the total =
			// 0.15 + 0.15 + 2.3 + 0 + 0.05 = 2.65.
			var hDimRounded = new Length(offsetRight + offsetLeft + offsetWidth + offsetStrut + dimRodMin, LengthUnits.DecimalFeet);
			// Rounds up to the next multiple of bearerLengthRounding; in the example, rounding to
			// 0.25 gives 2.75.
			var hDimRv = roundBearerLength
							? hDimRounded.RoundTo_Ceiling<Length, LengthUnits>(bearerLengthRounding)
							: hDimRounded
				;

			// The rounding gain goes into the width; in the example, 2.3 + 0.1 = 2.4 is written to
			// the bearer.
			offsetWidth += Math.Abs((hDimRv - hDimRounded)[LengthUnits.DecimalFeet]);


			hanger.SetDimensionValue(hBearer, offsetWidth);

			// Regenerates so that later reads of attachment elevation see the new dimensions.
			_doc.Regenerate();

			return offsetWidth;
		}

		public static void SetAttachmentId(FamilyInstance attachmentSupport,
			string hangerId,
			string rodConnectorId)
		{
			// Writes "hangerId-rodConnectorId", the key that the rod length methods look up.
			var newCopperAttachmentId = $"{hangerId}-{rodConnectorId}";
			var _param =
				attachmentSupport.get_Parameter(KeyDefs.BIMPro.FpAttachmentId.GUID);
			// A missing or read-only parameter is left unchanged, without error.
			if (_param != null)
				if (!_param.IsReadOnly)
					_param.Set(newCopperAttachmentId);
		}

		/// <summary>
		/// Sets the hanger location to be under the bearer centerline
		/// </summary>
		/// <param name="hanger"></param>
		/// <param name="straightsAtCoord"></param>
		/// <param name="bearerCenterline"></param>
		public static void SetBearerCoordinate(FabricationPart hanger, List<Element> straightsAtCoord, Line bearerCenterline)
		{
			// The bearer centerline's midpoint is the target XY.
			var _coord = bearerCenterline.Evaluate(0.5, true);

			var _parentConnector = GetPrimaryConnector(hanger);
			// Lowest bottom of the fabrication straights at the hanger origin; MEPCurves in the
			// list are ignored.
			var _bottomOfStraights = straightsAtCoord.Select(x => x as FabricationPart).Where(x => x != null).ToList().GetLowestElevationAtPoint(hanger.Origin);

			var _topOfHanger = GetTopOfBearerToOrigin(hanger);

			// XY moves the primary connector onto the centerline midpoint. Z brings the top of
			// attachment to the run bottom: origin 10, bottom 10.5 and top offset 0.2 give a move
			// of −(10 − 10.5 + 0.2) = 0.3, placing the top at 10.5.
			var _loc = new XYZ(
				_coord.X - _parentConnector.Origin.X,
				_coord.Y - _parentConnector.Origin.Y,
				-1 * (hanger.Origin.Z - _bottomOfStraights  + _topOfHanger)
			);

			// move the hanger so that its Z orientation is the center of the bearer, and the x-y origin 
			// is directly above the parent connector point. (this assumes the hanger generates with its parent
			// along the XAxis which it does, regardless of direction.)
			hanger.Location.Move(_loc
			);
		}

		#endregion

		#region Update Assemblies

		/// <summary>
		/// Gets the hanger attachments. This could be a geometry parsing step instead...
		/// </summary>
		/// <param name="doc"></param>
		/// <returns></returns>
		[Obsolete("To be replaced by a method in HangerSetFactory class")]
		internal static Dictionary<string, FamilyInstance> GetHangerAttachments(Document doc, ElementDataPool elementDataPool)
		{
			// Collects generic model family instances named "FabPro_Attachment", fixes their IDs,
			// and maps each attachment ID to its instance.
			var result = new Dictionary<string, FamilyInstance>();

			var _guiIds = KeyDefs.BIMPro.FpAttachmentId.GUID;

			// Filtered by class, category and exact instance name.
			var attachmentFamilies = new FilteredElementCollector(doc)
				.OfClass(typeof(FamilyInstance))
				.OfCategory(BuiltInCategory.OST_GenericModel)
				.Cast<FamilyInstance>().Where(x => x.Name.Equals("FabPro_Attachment"))
				.ToList();

			// IDs are fixed before the map is read, so keys include the owner ID wherever it was
			// missing.
			UpdateHangerAttachmentIDs(doc, attachmentFamilies, elementDataPool);

			foreach (var _family in attachmentFamilies)
			{
				string key = null;
				// With a data pool, the ID comes from its FpAttachmentId property; otherwise from
				// the parameter found by GUID.
				if (elementDataPool is not null)
				{
					key = elementDataPool.GetElementDataSet(_family)?.GetProperty(KeyDefs.BIMPro.FpAttachmentId)?.DisplayValue;
				} else
				{
					key = _family.get_Parameter(_guiIds)?.AsString();
				}

				// The first instance found for a key is kept; later duplicates and instances
				// without an ID are dropped.
				if (key != null && !result.ContainsKey(key)) // Cant add IDs already in list
				{
					result.Add(key, _family);
				}
				
			}

			return result;
		}

		/// <summary>
		/// Updates attachment IDs from the parameter that's just read-only identification data, unfortunately shown in the UI
		/// by default in new attachment generations, to the ancillary ID property known internally.
		/// </summary>
		/// <param name="doc"></param>
		/// <param name="attachmentFamilies"></param>
		[Obsolete("To be replaced by a method in HangerSetFactory class")]
		private static void UpdateHangerAttachmentIDs(Document doc, List<FamilyInstance> attachmentFamilies, ElementDataPool elementDataPool)
		{
			// Rewrites attachment IDs that do not contain their owner's ID as "owner-last part".
			// For example, "123-45" with owner "678" becomes "678-45".
			var csep = '-';
			var fixableAttachmentFamilies = new List<Tuple<FamilyInstance, string, string>>();
			foreach (var family in attachmentFamilies)
			{
				var attachmentIdValue = elementDataPool != null ? elementDataPool.GetElementDataSet(family)?.GetProperty(KeyDefs.BIMPro.FpAttachmentId)?.DisplayValue : family.get_Parameter(KeyDefs.BIMPro.FpAttachmentId.GUID)?.AsString();
				var ownerIdValue = elementDataPool != null ? elementDataPool.GetElementDataSet(family)?.GetProperty(KeyDefs.BIMPro.FpOwnerId)?.DisplayValue : KeyDefs.BIMPro.FpOwnerId.GetPotentiallyDepricatedFamilyParameter(family)?.AsString();
				// Both values must be present, and the attachment ID must not already contain the
				// owner ID.
				if (!string.IsNullOrWhiteSpace(attachmentIdValue) && !string.IsNullOrWhiteSpace(ownerIdValue) && !attachmentIdValue.Contains(ownerIdValue))
				{
					// The part after the last '-' is kept as the connector part of the new ID.
					var ancillaryId = attachmentIdValue.Split(csep).LastOrDefault();
					fixableAttachmentFamilies.Add(new Tuple<FamilyInstance, string, string>(family, ownerIdValue, ancillaryId));
				}
			}

			// Nothing to fix means no transaction is opened.
			if (fixableAttachmentFamilies.Count == 0)
			{
				return;
			}

			// The transaction starts only when the document is not already modifiable. If an outer
			// transaction is open, the edits run inside it and are not committed here.
			using (Transaction createHanger = new Transaction(doc, "Hanger Attachment IDs Update"))
			{
				if (doc.IsModifiable == false) createHanger.Start();

				try
				{
					foreach (var f in fixableAttachmentFamilies)
					{
						HangerHelpers.SetAttachmentId(f.Item1, f.Item2, f.Item3);
					}

					// Commit and rollback are called only when this method started the
					// transaction.
					if (createHanger.HasStarted()) createHanger.Commit();
				}
				catch (Exception e)
				{
					// On failure, a transaction started here is rolled back and the error logged,
					// so the caller still gets the map built from the existing IDs.
					if (createHanger.HasStarted()) createHanger.RollBack();
					Log.Instance.Error(e);
				}
			}
		}
		#endregion
		
	}
}
