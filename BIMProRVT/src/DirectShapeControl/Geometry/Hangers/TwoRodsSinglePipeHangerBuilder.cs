/*
 * Builds the Revit geometry for a hanger that carries one pipe on two rods, and refreshes the
 * hanger's settings when it is snapped or re-attached. Derived classes supply the hanger model and
 * the position of each rod. BuildGeometry combines the hanger body, the rod geometry, and each
 * rod's top hardware and coupler. RefreshAttachmentProperties works out each rod's upper
 * attachment: a beam clamp, heavy clamp or weld, a rod-to-rod coupling, a bolt or strut nut on
 * another trapeze hanger, or an anchor. It then recomputes rod lengths that are not overridden and
 * writes the rod top points into the field points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

using Autodesk.Revit.DB;

using DirectShapeControl.Attachment;
using DirectShapeControl.Geometry.Anchors.Management;
using DirectShapeControl.Geometry.BeamsLogic.BeamsManagement;
using DirectShapeControl.Geometry.Clamp.HangerClampBuilders;
using DirectShapeControl.Geometry.Couplers.Management;
using DirectShapeControl.Geometry.Hangers.Base.Hangers;
using DirectShapeControl.Geometry.HangerClamps;
using DirectShapeControl.Geometry.HangerClamps.Management;
using DirectShapeControl.Geometry.Hardware.StrutNuts.Management;
using DirectShapeControl.Geometry.PrimaryAnchors;
using DirectShapeControl.Geometry.TopBoltConnection.Management;
using DirectShapeControl.Geometry.Utils;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Anchors.Management;
using DirectShapeControl.Model.Couplers.Management;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Settings;
using static DirectShapeControl.Static.Constants;
using DirectShapeControl.Utils;

using DirectShapeModel;
using DirectShapeModel.Enums;
using DirectShapeModel.PrimaryAnchors;

using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.VectorMath;

using Galrinix.Revit;

using static DirectShapeControl.Geometry.BeamsLogic.BeamsManagement.BeamsLogicManager;
using static DirectShapeControl.Geometry.Utils.TopClampUtils;
using static DirectShapeControl.Model.RodModel;
using static DirectShapeControl.Utils.HangerParametersUtils;
using static BradeLia.Maths.ScalarMath;
using static BradeLia.Revit.ElementDistillation.ElementLocation;
using static BradeLia.Revit.VectorMath.XyzExtensions;

namespace DirectShapeControl.Geometry.Hangers
{
	/// <summary>
	/// Shared base for two-rod single-pipe hangers. Both rods are handled by the same per-rod
	/// methods, which take the rod's RodModel (Rod or SecondRod) and the rod center from
	/// getRodCenter.
	/// </summary>
	public abstract class TwoRodsSinglePipeHangerBuilder : MonoHangerBuilder
	{
		protected abstract TwoRodsSinglePipeHanger twoRodsHanger { get; }
		/// <summary>
		/// Returns the bottom point of the first rod when isFirstRod is true, otherwise of the
		/// second rod. BuildSeparateRodGeometry and RefreshAttachmentProperties rely on it.
		/// </summary>
		protected abstract XYZ getRodCenter(XYZ center, bool isFirstRod);

		public TwoRodsSinglePipeHangerBuilder() { }

		public override IList<GeometryObject> BuildGeometry(Transform transform, XYZ center)
		{
			var result = new List<GeometryObject>();
			// GetGeometryCenterByCenter returns its input unchanged here, so all pieces are built
			// around the given center.
			var geometryCenter = GetGeometryCenterByCenter(center);

			result.AddRange(twoRodsHanger.CreateHangerGeometry(geometryCenter, transform));
			result.AddRange(twoRodsHanger.CreateRod(geometryCenter, transform));
			// The first rod pairs Properties.Rod with isFirstRod true, and the second pairs
			// SecondRod with false. Swapping them would put each rod's hardware on the other rod.
			result.AddRange(BuildSeparateRodGeometry(transform, geometryCenter, twoRodsHanger.Properties.Rod, true));
			result.AddRange(BuildSeparateRodGeometry(transform, geometryCenter, twoRodsHanger.Properties.SecondRod, false));

			return result;
		}

		public override void RefreshSnappingProperties(XYZ origin, IEnumerable<Element> galrinix, bool clearOutOfScope)
		{
			base.RefreshSnappingProperties(origin, galrinix, clearOutOfScope);

			// Everything below reads baseSettings directly, so Settings is expected to be a
			// TwoRodsSinglePipeHangerSettings.
			var baseSettings = Settings as TwoRodsSinglePipeHangerSettings;
			if (snappedMep != null)
			{
				// The pipe width comes from the outer MEP size, and insulation counts only when
				// IncludeInsulation is true (null counts as false). UpdateDimensions must follow
				// so that AssignElevationFloor reads the new HangerDimensions.MepSize.
				baseSettings.MepSize = snappedMep.GetOuterMepSize(baseSettings.IncludeInsulation ?? false).Width;
				twoRodsHanger.UpdateDimensions();
			}

			AssignElevationFloor(baseSettings, origin, galrinix);
			
			baseSettings.RefreshHardwareQuantity();

			// globalHangerSettings is fetched anew on every read, so it is read once into a local
			// and reused for both rods.
			var globalSettings = globalHangerSettings;
			var leftRodModel = baseSettings.Rod;
			var rightRodModel = baseSettings.SecondRod;

			// The coupler is chosen from each rod's own diameter and length. Where no condition
			// matches, the rod's Coupler becomes an empty string instead of keeping an old value.
			var leftCondition = globalSettings.RodCouplerSettings.GetConditionByRodSizeAndLength(leftRodModel.Diameter, leftRodModel.Length);
			var rightCondition = globalSettings.RodCouplerSettings.GetConditionByRodSizeAndLength(rightRodModel.Diameter, rightRodModel.Length);

			leftRodModel.Coupler = leftCondition?.Coupler ?? string.Empty;
			rightRodModel.Coupler = rightCondition?.Coupler ?? string.Empty;
		}

		public override void RefreshAttachmentProperties(Document doc, Transform transform, DirectShape directShapeHanger)
		{
			// Rod centers are computed around the origin and then mapped through the hanger
			// transform, so attachment searches run in model coordinates.
			var geometryCenter = GetGeometryCenterByCenter(XYZ.Zero);

			var leftRodCenter = transform.OfPoint(getRodCenter(geometryCenter, true));
			var rightRodCenter = transform.OfPoint(getRodCenter(geometryCenter, false));

			var baseSettings = Settings as TwoRodsSinglePipeHangerSettings;
			
			var leftRodOffset = RefreshRodAttachment(doc, transform, directShapeHanger, leftRodCenter, baseSettings.Rod, baseSettings);
			var rightRodOffset = RefreshRodAttachment(doc, transform, directShapeHanger, rightRodCenter, baseSettings.SecondRod, baseSettings);

			// The larger of the two rods' deck offsets is the one handed on to SetFieldPoints.
			var maxOffset = leftRodOffset > rightRodOffset ? leftRodOffset : rightRodOffset;

			SetFieldPoints(baseSettings, leftRodCenter, rightRodCenter, transform, maxOffset);
		}

		protected override XYZ GetGeometryCenterByCenter(XYZ center)
		{
			return center;
		}

		/// <summary>
		/// Picks the top-hardware geometry for one rod at rodTopCenter. Clamp, Heavy, Weld and the
		/// default case use a transform that first applies the hanger transform and then lifts
		/// along world Z by ClampZOffset; for example, an offset of 0.25 ft raises the clamp 0.25
		/// ft. Bolt and StrutNut get the plain transform and receive ClampZOffset as an argument.
		/// Coupling and Anchor use the plain transform with no offset.
		/// </summary>
		protected IEnumerable<GeometryObject> GetHangerRodAttachment(Transform transform, RodModel rodModel, XYZ rodTopCenter)
		{
			var factorValue = XYZ.BasisZ.Multiply(rodModel.ClampZOffset);
			var factoredTransform = Transform.CreateTranslation(factorValue).Multiply(transform);

			switch (rodModel.RodTopHardware)
			{
				case RodTopHardware.Clamp:
					var sideHangerClampBuilder = BeamAttachmentBuilderManager.GetInstance()
						.GetHangerClampGeometryByName(rodModel.SideHangerClamp);
					return sideHangerClampBuilder.CreateGeometry(factoredTransform, rodTopCenter, rodModel);
				case RodTopHardware.Heavy:
				case RodTopHardware.Weld:
					var centerHangerClampBuilder = BeamAttachmentBuilderManager.GetInstance()
						.GetHangerClampGeometryByName(rodModel.CenterHangerClamp);
					return centerHangerClampBuilder.CreateGeometry(factoredTransform, rodTopCenter, rodModel);
				case RodTopHardware.Bolt:
					var boltBuilder = HangerTopBoltBuilderManager.GetInstance()
						.GetHangerBoltGeometryByName("Bolt connection");
					return boltBuilder.CreateGeometry(transform, rodTopCenter, rodModel.ClampZOffset, rodModel.Diameter);
				case RodTopHardware.StrutNut:
					var strutNutBuilder = StrutNutBuilderManager.GetInstance()
						.GetStrutNutGeometryByName("Strut Nut");
					
					return strutNutBuilder.CreateTrapezeAttachmentGeometry(transform,
						rodTopCenter,
						DirectShapeControl.Static.Constants.Geometry.Trapeze.INSIDE_WIDTH,
						rodModel.Diameter,
						rodModel.ClampZOffset);
				// The coupler is looked up by rod diameter (in decimal feet) within the rod-to-rod
				// attachment setting. If none matches, no attachment geometry is drawn.
				case RodTopHardware.Coupling:
					var globalRodSettings = rodModel.CouplingRodToRodAttachment;
					var globalCouplerDiameter = new Length(rodModel.Diameter, LengthUnits.DecimalFeet);
					var attachmentCouplerByDiameter = CouplerManager.GetInstance()
						.GetCouplerByDiameter(globalRodSettings, globalCouplerDiameter);

					if (attachmentCouplerByDiameter != null)
					{
						var attachmentCouplerBuilder = CouplerBuilderManager.GetInstance()
							.GetCouplerGeometryByName(attachmentCouplerByDiameter.Number);
						return attachmentCouplerBuilder.CreateGeometry(transform, rodTopCenter);
					}

					return Enumerable.Empty<GeometryObject>();
				case RodTopHardware.Anchor:
					return AnchorBuilderManager.GetInstance(Document)
						.GetAnchorGeometry(rodModel.Anchor)
						.CreateGeometry(transform, rodTopCenter, rodModel.Diameter);
				// Any other hardware value is handed to the primary-anchor builder chosen by
				// hardware, diameter and anchor name.
				default:
					var builder = PrimaryAnchorBuilderManager.GetInstance()
						.GetBuilder(rodModel.RodTopHardware, rodModel.Diameter, rodModel.Anchor);
					return builder.CreateGeometry(factoredTransform, rodTopCenter, Document);
			}
		}

		/// <summary>
		/// Returns the extra rod length needed for anchor hardware, in decimal feet. A named Anchor
		/// uses the anchor's configured Offset, and a primary-anchor hardware type uses its
		/// builder's GetRodOffset. Any other hardware, or a failed lookup, gives 0.
		/// </summary>
		private double GetAnchorOffset(RodModel rodModel)
		{
			if (rodModel.RodTopHardware == RodTopHardware.Anchor && !rodModel.Anchor.IsNullOrEmpty())
			{
				var anchorSettings = AnchorManager.GetInstance().GetAnchor(rodModel.Anchor);
				if (anchorSettings is null)
				{
					return 0;
				}

				return anchorSettings.Offset[LengthUnits.DecimalFeet];
			}
			else if (PrimaryAnchorManager.GetInstance().RodTopHardwares.Contains(rodModel.RodTopHardware))
			{
				var builder = PrimaryAnchorBuilderManager.GetInstance().GetBuilder(rodModel.RodTopHardware, rodModel.Diameter, rodModel.Anchor);
				if (builder is null)
				{
					return 0;
				}

				return builder.GetRodOffset();
			}

			return 0;
		}

		/// <summary>
		/// Returns the Z of the rod's top attachment, or 0 when none was found, and updates
		/// rodModel's hardware and clamp fields on the way. It returns 0 before any search if the
		/// hanger has no MEP id or the element is missing. Branches are exclusive: a beam element
		/// that yields no weld or heavy attachment returns 0 without trying the side-clamp search.
		/// </summary>
		private double GetUpperAttachmentInfo(Document doc, Element attachElement, MonoHangerSettings settings, RodModel rodModel, XYZ rod, XYZ attachPoint, Transform transform)
		{
			var globalHangerSettingsUtils = new GlobalHangerSettingStoringUtils();
			var beamSettings = globalHangerSettingsUtils.GetSettings().AutomatedBeamDetectionSettings;
			Element mepElement = null;
			var mepId = settings.MepIds.FirstOrDefault();
			if (!string.IsNullOrEmpty(mepId))
			{
				mepElement = doc.GetElement(mepId);
			}

			if (mepElement == null) return 0;

			var pipeLine = mepElement.GetLocationCurveLine();

			if (attachElement is not null && attachElement.IsBeamCategory())
			{
				var weldBeamAttachment = GetWeldBeamAttachment(attachElement, attachPoint, rodModel, doc, pipeLine, beamSettings, rod, transform);
				if (weldBeamAttachment != 0) return weldBeamAttachment;
			}
			else if (attachElement is not null && attachElement is DirectShape directShapeHanger)
			{
				if (GetRodToRodAttachment(directShapeHanger, attachPoint, rodModel))
				{
					return attachPoint.Z;
				}

				return GetHangerToHangerAttachment(directShapeHanger,
					attachPoint,
					rodModel,
					globalHangerSettingsUtils.GetSettings(),
					beamSettings.ChangesByDockablePanelValue);
			}
			else if ((beamSettings.AutomaticBeamConnectionSettings && beamSettings.AutomaticBeamConnectionSingleRodToleranceSetting > 0) ||
				(beamSettings.ManualAttachFunctionality || beamSettings.ChangesByDockablePanelValue))
			{
				var heavyClampBuilder = BeamAttachmentBuilderManager.GetInstance().GetHangerClampGeometryByName(rodModel.SideHangerClamp) as IHangerClampBuilder;
				var minTolerance = heavyClampBuilder?.GetMinTolerance(rodModel.Diameter) ?? 0;
				var maxTolerance = heavyClampBuilder?.GetMaxTolerance(rodModel.Diameter) ?? 0;
				// In manual-attach mode only the clamp's own maximum reach is used. Otherwise the
				// larger value wins, e.g. a clamp maximum of 0.5 and a setting of 1.0 give 1.0.
				var maxToleranceUnion = beamSettings.ManualAttachFunctionality ? maxTolerance : Math.Max(maxTolerance, beamSettings.AutomaticBeamConnectionSingleRodToleranceSetting);
				// Elements are searched inside a vertical cylinder around the rod point whose
				// radius is the tolerance and whose height is float.MaxValue.
				var intersectedElementsOn = GeometryUtils.GetIntersectedElementsByCylinder(doc, rod, maxToleranceUnion, float.MaxValue);

				if (intersectedElementsOn.Any())
				{
					// In dockable-panel mode the rod's own ClampTopOfBeam decides (null as false);
					// otherwise the global TopOfBeam setting decides.
					var topOfBeamFlag = beamSettings.ChangesByDockablePanelValue ? rodModel.ClampTopOfBeam ?? false : beamSettings.TopOfBeam;
					var clampCalculationResults = intersectedElementsOn.Select(element => BeamsLogicManager.GetInstance().GetClampCalculationInfo(
						doc, rod, element, topOfBeamFlag,	transform, true, pipeLine)).ToList();
					
					ClampCalculationResult closestClamp = null;
					var minLength = double.MaxValue;

					// A candidate must pass four checks. Its horizontal distance must fall within
					// [minTolerance, maxToleranceUnion] or lie within 0.01 of minTolerance. It
					// must be nearer in 3D than any earlier match. It must lie below attachPoint
					// when one exists. Its point minus AdjustedDistance must stay above the rod
					// point. For example, a clamp at Z 12 with AdjustedDistance 0.3 qualifies for
					// a rod at Z 10, since 11.7 > 10.
					foreach (var clampInfo in clampCalculationResults)
					{
						var offsetFromPoint = clampInfo.ClampAttachmentPoint.ProjectOntoXYPlane().DistanceTo(rod.ProjectOntoXYPlane());
						var attachmentDistance = clampInfo.ClampAttachmentPoint.DistanceTo(rod);

						if (((offsetFromPoint <= maxToleranceUnion && offsetFromPoint >= minTolerance) || offsetFromPoint.IsAlmostEqualTo(minTolerance, 0.01)) &&
							attachmentDistance < minLength &&
							(attachPoint is null || clampInfo.ClampAttachmentPoint.Z < attachPoint.Z) &&
							(clampInfo.ClampAttachmentPoint.Z - clampInfo.AdjustedDistance > rod.Z))
						{
							closestClamp = clampInfo;
							minLength = attachmentDistance;
						}
					}

					// TrySetSideHardware can refuse the clamp, in which case no rod fields are
					// changed and 0 is returned.
					if (closestClamp != null &&
						rodModel.TrySetSideHardware(RodTopHardware.Clamp))
					{
						rodModel.ClampZOffset = closestClamp.AdjustedDistance;
						rodModel.UpperAttachmentWidth = closestClamp.AdjustedDistance;
						rodModel.BeamProfileLength = closestClamp.BeamProfileLength;
						rodModel.ClampAngle = closestClamp.ClampAngle;
						rodModel.CloseClampAttachment = closestClamp.CloseClampAttachment;
						rodModel.ClampTopOfBeam = closestClamp.TopOfBeam;
						rodModel.BeamType = closestClamp.BeamType;

						// The attachment height is the clamp point lowered by the clamp's adjusted
						// distance.
						return closestClamp.ClampAttachmentPoint.Z - closestClamp.AdjustedDistance;
					}
				}
			}
			else
			{
				// With no element and no beam-detection mode enabled, the rod reverts to its
				// original top hardware.
				rodModel.RodTopHardware = rodModel.OriginalRodTopHardware;
			}

			return 0;
		}

		/// <summary>
		/// Tries a heavy beam clamp first and then a weld, directly under a beam. It returns the
		/// rod-top Z, or 0 when neither applies or the rod cannot take either hardware.
		/// </summary>
		private static double GetWeldBeamAttachment(Element attachElement,
			XYZ attachPoint,
			RodModel rodModel,
			Document doc,
			Line pipeLine,
			AutomatedBeamDetectionSettings beamSettings,
			XYZ rod,
			Transform transform)
		{
			// Traced: attachPoint.Z = 10 and rod.Z = 8 give about 1.9167, which is positive, so
			// the attempt continues.
			var missingOffset = attachPoint.Z - 0.08333333333333333 - rod.Z;

			// Returns 0 when beam clamps are forced outside dockable-panel mode, or when the gap
			// is not strictly positive. The negated comparison also rejects NaN.
			if ((beamSettings.AlwaysBeamClamp && !beamSettings.ChangesByDockablePanelValue) ||
				!(missingOffset > 0))
			{
				return 0;
			}

			if (rodModel.TrySetCenterHardware(RodTopHardware.Heavy))
			{
				var heavyClampBuilder = BeamAttachmentBuilderManager.GetInstance().GetHangerClampGeometryByName("Heavy Beam Clamp") as HangerHeavyClampBuilder;
				// If the heavy clamp builder is not found, the hardware is still Heavy but
				// ClampZOffset and the clamp fields keep their previous values.
				if (heavyClampBuilder != null)
				{
					rodModel.ClampZOffset = heavyClampBuilder.GetRodOffset();

					var clampCalculationResult = GetInstance().GetClampCalculationInfo(
						doc, rod, attachElement,
						false,
						transform, true, pipeLine, null, false, SideTopClampAttachment.Center);
					rodModel.ClampAngle = clampCalculationResult.ClampAngle;
					rodModel.BeamProfileLength = clampCalculationResult.BeamProfileLength;
					rodModel.UpperAttachmentWidth = clampCalculationResult.AdjustedDistance;
					rodModel.BeamType = clampCalculationResult.BeamType;
				}
			}
			else if (rodModel.TrySetCenterHardware(RodTopHardware.Weld))
			{
				// A weld uses a fixed one-inch offset, given as a fractional-inch string and
				// converted to decimal feet.
				rodModel.ClampZOffset = new Length("1\"", LengthUnits.FractionalFootInches)[LengthUnits.DecimalFeet];

				rodModel.BeamType = GetInstance().GetBeamType(doc, attachElement, pipeLine);
			}
			else
			{
				return 0;
			}

			rodModel.CloseClampAttachment = SideTopClampAttachment.Center;
			rodModel.ClampTopOfBeam = false;

			// The rod top sits below the beam attach point by the chosen ClampZOffset.
			return attachPoint.Z - rodModel.ClampZOffset;
		}

		/// <summary>
		/// Attaches a rod to the first tier of a trapeze hanger. Hangers that are not trapezes, or
		/// trapezes with no tiers, give 0.
		/// </summary>
		private static double GetHangerToHangerAttachment(DirectShape directShapeHanger,
			XYZ attachPoint,
			RodModel rodModel,
			GlobalHangerSettings globalHangerSettings, bool isChangesByDockablePanelValue)
		{
			if (!(directShapeHanger.GetHangerProperties() is TrapezeHangerSettings trapezeAttachmentSettings))
			{
				return 0;
			}

			var firstTrapeze = trapezeAttachmentSettings.Trapezes.FirstOrDefault();

			if (firstTrapeze == null) return 0;

			var hangerTopBoltBuilder = HangerTopBoltBuilderManager.GetInstance().GetHangerBoltGeometryByName("Bolt connection");
			var strutNutBuilder = StrutNutBuilderManager.GetInstance().GetStrutNutGeometryByName("Strut Nut");

			// Strut nut needs a Strut or DoubleStrut first trapeze. In dockable-panel mode the
			// rod's current hardware decides; otherwise the global hanger-to-hanger mode decides.
			// Any other case falls back to a bolt.
			var isStrutNutAttachment = (firstTrapeze.Type == TrapezeHangerTierTypes.Strut ||
			firstTrapeze.Type == TrapezeHangerTierTypes.DoubleStrut) &&
			(globalHangerSettings.AutomatedBeamDetectionSettings.ChangesByDockablePanelValue
			? rodModel.RodTopHardware == RodTopHardware.StrutNut
			: globalHangerSettings.AttachmentSettings.HangerToHangerMode == RodTopHardware.StrutNut);

			// The height passed to the trapeze is the strut nut's height with offset, or the
			// bolt's length shift for this rod diameter.
			var strutHeight = isStrutNutAttachment
				? strutNutBuilder.GetHeightWithOffset()
				: hangerTopBoltBuilder.GetLenghtShift(rodModel.Diameter);

			var attachmentInfo = firstTrapeze.GetStrutNutAttachmentPoint(strutHeight, isStrutNutAttachment);

			// A Distance of 0 means the trapeze offered no attachment point, so the rod is left
			// unchanged and 0 is returned.
			if (attachmentInfo.Distance != 0)
			{
				rodModel.ClampZOffset = attachmentInfo.Offset;
				rodModel.RodTopHardware = isStrutNutAttachment ? RodTopHardware.StrutNut : RodTopHardware.Bolt;
				rodModel.CloseClampAttachment = SideTopClampAttachment.None;
				rodModel.ClampTopOfBeam = false;
				rodModel.BeamType = BeamTypes.None;

				return attachPoint.Z + attachmentInfo.Distance;
			}

			return 0;
		}

		/// <summary>
		/// Returns true only when the other hanger has a rod whose XY position matches attachPoint
		/// within 0.001, and the global settings call for a coupler. In that case the rod is
		/// switched to Coupling with no clamp offset. A match that uses no coupler still returns
		/// false, so the caller falls back to the hanger-to-hanger path.
		/// </summary>
		private bool GetRodToRodAttachment(DirectShape directShapeHanger, XYZ attachPoint, RodModel rodModel)
		{
			var rodsPointData = directShapeHanger.GetRodsPointData();

			if (rodsPointData.IsNullOrEmpty())
			{
				return false;
			}

			var rodsPoint = rodsPointData.Select(p => p.Point.AsXYZ().ProjectOntoXYPlane())
				.Where(p => p.IsAlmostEqualTo(attachPoint.ProjectOntoXYPlane(), 0.001)).FirstOrDefault();

			if (rodsPoint == null)
			{
				return false;
			}

			var useCoupler = rodModel.UseCouplerForRodToRodConnection(globalHangerSettings);

			if (useCoupler)
			{
				rodModel.ClampZOffset = 0;
				rodModel.RodTopHardware = RodTopHardware.Coupling;
				rodModel.CloseClampAttachment = SideTopClampAttachment.None;
				rodModel.ClampTopOfBeam = false;
				rodModel.BeamType = BeamTypes.None;
			}

			return useCoupler;
		}

		/// <summary>
		/// Sets ElevationFloor to the pipe's bottom above the MEP level. For example, origin Z 12,
		/// MepSize 0.5 and level elevation 10 give 12 − 0.25 − 10 = 1.75. With no snapped element
		/// it is left unchanged, and a missing level counts as elevation 0.
		/// </summary>
		private void AssignElevationFloor(TwoRodsSinglePipeHangerSettings settings, XYZ origin, IEnumerable<Element> galrinix)
		{
			var snappedUepEntity = galrinix.FirstOrDefault();
			if (snappedUepEntity != null)
			{
				var center = new XYZ(
					origin.X,
					origin.Y,
					origin.Z - twoRodsHanger.HangerDimensions.MepSize.Value / 2);
				var level = snappedUepEntity.GetMepLevel();
				var levelElevation = level?.ProjectElevation ?? 0;

				settings.ElevationFloor = center.Z - levelElevation;
			}
		}

		private void SetFieldPoints(TwoRodsSinglePipeHangerSettings settings, XYZ leftRodPoint, XYZ rightRodPoint, Transform transform, double deckOffset)
		{
			// Each rod's top point is its bottom point raised by its length, stored as a Vector3
			// through AsVector3(9).
			var wirePointInFt = (leftRodPoint + new XYZ(0, 0, settings.Rod.Length)).AsVector3(9);
			var secondWirePointInFt = (rightRodPoint + new XYZ(0, 0, settings.SecondRod.Length)).AsVector3(9);

			settings.Rod.Point = wirePointInFt;
			settings.SecondRod.Point = secondWirePointInFt;

			if (settings.FieldPoints != null)
			{
				// A non-empty list is expected to hold at least two entries, with index 0 for the
				// first rod and index 1 for the second. An empty list is filled with both, and a
				// null list is left alone.
				if (settings.FieldPoints.Any())
				{
					settings.FieldPoints[0].Point = wirePointInFt;
					settings.FieldPoints[1].Point = secondWirePointInFt;
				}
				else
				{
					settings.FieldPoints.Add(new FieldPointModel(0, wirePointInFt));
					settings.FieldPoints.Add(new FieldPointModel(1, secondWirePointInFt));
				}
			}
		}

		/// <summary>
		/// Resolves one rod's attachment and, unless the length is overridden, recomputes its
		/// length. It returns the deck offset, which is non-zero only when the rod attaches to a
		/// floor.
		/// </summary>
		private double RefreshRodAttachment(Document doc, Transform transform, DirectShape directShapeHanger, XYZ rodPoint, RodModel rodModel, TwoRodsSinglePipeHangerSettings settings)
		{
			// Both rods share the hanger's single RodAttachmentSettings, so they look up the same
			// attachment type and target.
			var attachable = Attachable.GetAttach(Settings.RodAttachmentSettings.Type, Settings.RodAttachmentSettings.AttachedToUniqueId);
			// The hanger's own id is excluded so the search cannot find the hanger itself.
			var excludedIds = directShapeHanger == null ? null : new List<ElementId>() { directShapeHanger.Id };
			var attachToCoordinate = attachable.GetAttachPosition(rodPoint, doc, excludedIds);
			var offset = GetUpperAttachmentInfo(doc, attachToCoordinate.Item2, settings, rodModel, rodPoint, attachToCoordinate.Item1, transform);
			var deckOffset = isFloor(attachToCoordinate.Item2) ? globalHangerSettings.AnchorDeckOffsetSettings.DeckOffset : 0;
			var anchorOffset = GetAnchorOffset(rodModel);
			// Hardware is read after GetUpperAttachmentInfo because that call may change it.
			var topHardware = rodModel.RodTopHardware;

			// not manual changed main rod length
			if(rodModel.IsLengthOverridden == false)
			{
				if (attachToCoordinate.Item1 != null &&
					(topHardware == RodTopHardware.Anchor || PrimaryAnchorManager.GetInstance().IsPrimaryAnchor(topHardware)))
				{
					// Anchors reach the attach point plus deck and anchor offsets. For example,
					// attach Z 15, rod Z 10, deck 0.1 and anchor 0.05 give a length of 5.15.
					rodModel.Length = attachToCoordinate.Item1.Z - rodPoint.Z + deckOffset + anchorOffset;
				}
				else if (topHardware == RodTopHardware.Clamp &&
						!offset.IsAlmostEqualTo(0, 1e-6))
				{
					// Clamped rods run to the clamp-derived top and then extend by the global
					// BeamClampRodExtension.
					rodModel.Length = offset - rodPoint.Z + globalHangerSettings.AutomatedBeamDetectionSettings.BeamClampRodExtension;
				}
				else if ((topHardware == RodTopHardware.Bolt ||
						topHardware == RodTopHardware.StrutNut ||
						topHardware == RodTopHardware.Weld ||
						topHardware == RodTopHardware.Heavy ||
						topHardware == RodTopHardware.Coupling) &&
						!offset.IsAlmostEqualTo(0, 1e-6))
				{
					rodModel.Length = offset - rodPoint.Z;
				}
				else
				{
					// When no attachment height was found, the hardware is reset from the anchor
					// name and the length keeps its old value.
					rodModel.RodTopHardware = PrimaryAnchorManager.GetHardwareType(rodModel.Anchor);
				}
			}

			return deckOffset;
		}

		/// <summary>
		/// Places the rod's top hardware at the rod bottom point raised by its length. It adds a
		/// coupler at the rod bottom point only when a coupler condition matches this rod's
		/// diameter and length.
		/// </summary>
		private IList<GeometryObject> BuildSeparateRodGeometry(Transform transform, XYZ geometryCenter, RodModel rodModel, bool isFirstRod)
		{
			var result = new List<GeometryObject>();
			var rod = getRodCenter(geometryCenter, isFirstRod);
			var rodTopCenter = rod + XYZ.BasisZ.Multiply(rodModel.Length);

			result.AddRange(GetHangerRodAttachment(transform, rodModel, rodTopCenter));

			var condition = globalHangerSettings.RodCouplerSettings.GetConditionByRodSizeAndLength(rodModel.Diameter, rodModel.Length);

			if (condition != null)
			{
				result.AddRange(BuildCoupler(condition, rodModel.Diameter, transform, rod));
			}

			return result;
		}

		/// <summary>
		/// A new storing-utils object is created and asked for settings each time this property is
		/// read.
		/// </summary>
		private GlobalHangerSettings globalHangerSettings => new GlobalHangerSettingStoringUtils().GetSettings();
	}
}
