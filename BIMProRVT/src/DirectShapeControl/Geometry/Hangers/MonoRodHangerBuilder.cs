/*
 * Builds and updates a single-rod hanger. Its geometry is the hanger body from the hanger model,
 * the hardware at the rod top, the rod itself and, when the global rod coupler settings return a
 * condition for the rod's diameter and length, a coupler. Subclasses supply the hanger model and
 * where the rod starts relative to the geometry center. A snapping refresh copies the snapped MEP
 * width and the floor elevation into the settings. An attachment refresh finds the point the rod
 * top meets, sets Rod.Length from it unless the length is overridden, and stores the rod top
 * point, the first field point and the elevation from structure.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.Hangers.Base.Hangers;
using DirectShapeControl.Geometry.HangerClamps;
using DirectShapeControl.Geometry.HangerClamps.Management;
using DirectShapeControl.Geometry.Hardware.StrutNuts;
using DirectShapeControl.Geometry.Hardware.StrutNuts.Management;
using DirectShapeControl.Geometry.TopBoltConnection;
using DirectShapeControl.Geometry.TopBoltConnection.Management;
using DirectShapeControl.Geometry.UpperAttachmentLogic;
using DirectShapeControl.Geometry.Utils;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Hangers;
using static DirectShapeControl.Static.Constants;
using DirectShapeModel.Enums;
using BradeLia.Maths;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using DirectShapeControl.Geometry.PrimaryAnchors;
using DirectShapeModel.PrimaryAnchors;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Revit;
using DirectShapeControl.Geometry.Couplers;
using DirectShapeControl.Geometry.Couplers.Management;
using System;
using BradeLia.Revit.VectorMath;
using DirectShapeControl.Attachment;
using DirectShapeControl.Model.Anchors.Management;
using DirectShapeControl.Geometry.Anchors.Management;
using DirectShapeControl.Geometry.PrimaryAnchors.Builders;
using DirectShapeModel.Clamps.Dimensions.PrimaryAnchors;
using BradeLia.Maths.Units;
using DirectShapeModel.Clamps;
using DirectShapeControl.Utils;
using DirectShapeModel.Clamps.Dimensions;
using Galrinix.Revit;

namespace DirectShapeControl.Geometry.Hangers
{
    public abstract class MonoRodHangerBuilder : MonoHangerBuilder
    {
        /// <summary>
        /// The hanger model whose Properties and HangerDimensions supply the rod sizes and MEP size
        /// used below.
        /// </summary>
        protected abstract MonoRodHanger monoRodHanger { get; }

        /// <summary>
        /// Returns the rod's bottom point for a given geometry center; BuildGeometry and
        /// RefreshAttachmentProperties both run the rod straight up along Z from this point.
        /// </summary>
        protected abstract XYZ getRodCenter(XYZ center);

        /// <summary>
        /// A new settings reader is constructed on each access.
        /// </summary>
        private GlobalHangerSettings globalHangerSettings => new GlobalHangerSettingStoringUtils(false).GetSettings();

        public override IList<GeometryObject> BuildGeometry(Transform transform, XYZ center)
        {
            var geometryCenter = GetGeometryCenterByCenter(center);
            List<GeometryObject> result = new List<GeometryObject>();

            result.AddRange(monoRodHanger.CreateHangerGeometry(geometryCenter, transform));

            var rodCenter = getRodCenter(geometryCenter);

            // Example: a rod center at Z 10 with a rod length of 4 puts the top hardware at Z 14.
            var rodTopCenter = rodCenter + XYZ.BasisZ.Multiply(monoRodHanger.Properties.Rod.Length);
            result.AddRange(GetHangerRodAttachment(transform, monoRodHanger.Properties, rodTopCenter));

            result.AddRange(monoRodHanger.CreateRod(rodCenter, transform));

            var globalSettings = new GlobalHangerSettingStoringUtils(false).GetSettings();
            // A null condition means no coupler rule matches this diameter and length, so no
            // coupler geometry is added.
            var conditionBasedOnRodSize = globalSettings.RodCouplerSettings.GetConditionByRodSizeAndLength(monoRodHanger.Properties.Rod.Diameter, monoRodHanger.Properties.Rod.Length);
            if (conditionBasedOnRodSize != null)
            {
                result.AddRange(BuildCoupler(conditionBasedOnRodSize, monoRodHanger.Properties.Rod.Diameter, transform, rodCenter, globalSettings.RodCouplerSettings.UsingCouplerJamNut));
            }

            return result;
        }

        public override void RefreshSnappingProperties(XYZ origin, IEnumerable<Element> galrinix, bool clearOutOfScope)
        {
            base.RefreshSnappingProperties(origin, galrinix, clearOutOfScope);

            var settings = Settings as MonoHangerSettings;

            // Without a snapped MEP element, MepSize and the hanger dimensions keep their previous
            // values.
            if (snappedMep != null)
            {
                // Only the outer width is used, and an unset IncludeInsulation counts as false.
                settings.MepSize = snappedMep.GetOuterMepSize(settings.IncludeInsulation ?? false).Width;
                monoRodHanger.UpdateDimensions();
            }

            // Floor elevation, hardware quantities and jam nut quantities are refreshed even when
            // nothing was snapped.
            AssignElevationFloor(settings, origin, galrinix);
            settings.RefreshHardwareQuantity();
            settings.RefreshCouplingJamNutsQuantity();
        }

        public override void RefreshAttachmentProperties(Document doc, Transform transform, DirectShape directShapeHanger)
        {
            // The geometry center is taken about the zero point and the transform is applied
            // afterwards, so rod_center is the rod bottom in model coordinates.
            var geometryCenter = GetGeometryCenterByCenter(XYZ.Zero);
            var rod_center = transform.OfPoint(getRodCenter(geometryCenter));

            // attach.Item1 is the attach point and can be null; attach.Item2 is the value that
            // isFloor tests. When a hanger DirectShape exists, its id is passed in the id list.
            var attach = Attachable.GetAttach(Settings.RodAttachmentSettings.Type, Settings.RodAttachmentSettings.AttachedToUniqueId)
                .GetAttachPosition(rod_center, doc, directShapeHanger == null ? null : new List<ElementId> { directShapeHanger.Id });

            var settings = Settings as MonoHangerSettings;

            var beamExtension = new MonoRodHangerUpperAttachmentLogic()
                .GetUpperAttachmentInfo(doc, attach.Item1, settings, rod_center, transform, attach.Item2);

            // The deck offset applies only to a floor target. It lengthens the rod here and is
            // subtracted again from the elevation from structure further down.
            double floorOffset = isFloor(attach.Item2) ? globalHangerSettings.AnchorDeckOffsetSettings.DeckOffset : 0;
            double anchorOffset = GetAnchorOffset(settings);

            RodTopHardware rodTopHardware = settings.Rod.RodTopHardware;

            // An overridden length is kept as set; in that case only the rod top point, the field
            // point and the elevation below are recomputed.
            if (settings.Rod.IsLengthOverridden == false)
            {
                if (attach.Item1 != null && (rodTopHardware == RodTopHardware.Anchor || PrimaryAnchorManager.GetInstance().IsPrimaryAnchor(rodTopHardware)))
                {
                    // The length is the vertical gap from the rod bottom to the attach point plus
                    // the deck offset; for example, attach Z 12, rod Z 9 and deck offset 0.1 give
                    // 3.1.
                    double length = attach.Item1.Z - rod_center.Z + floorOffset;

                    // If the anchor offset would leave a zero or negative rod, the offset is
                    // dropped. For example, length 0.05 with offset -0.1 keeps 0.05 rather than
                    // -0.05, and the zeroed offset also drops out of the elevation computed below.
                    if (ScalarMath.IsLessThanEqualTo(length + anchorOffset, 0, 0.000001))
                    {
                        anchorOffset = 0;
                    }

                    settings.Rod.Length = length + anchorOffset;
                }
                else if (rodTopHardware == RodTopHardware.Clamp && beamExtension != null)
                {
                    // A beam clamp rod reaches the beam extension elevation plus the configured
                    // clamp rod extension.
                    settings.Rod.Length = (double)beamExtension - rod_center.Z + globalHangerSettings.AutomatedBeamDetectionSettings.BeamClampRodExtension;
                }
                else if (((rodTopHardware == RodTopHardware.Weld
                        || rodTopHardware == RodTopHardware.Coupling
                        || rodTopHardware == RodTopHardware.Bolt
                        || rodTopHardware == RodTopHardware.StrutNut
                        || rodTopHardware == RodTopHardware.Heavy))
                        && beamExtension != null)
                {
                    // Weld, coupling, bolt, strut nut and heavy hardware stop exactly at the beam
                    // extension elevation, with no added length.
                    settings.Rod.Length = (double)beamExtension - rod_center.Z;
                }
                else
                {
                    // With no usable attach point or beam, the length stays as it was and the top
                    // hardware is reset to the type that the selected anchor maps to.
                    settings.Rod.RodTopHardware = PrimaryAnchorManager.GetHardwareType(settings.Rod.Anchor);
                }
            }

            // The rod top comes from whichever length is now set, overridden or computed.
            var location = new XYZ(rod_center.X, rod_center.Y, rod_center.Z + settings.Rod.Length);
            var point = location.AsVector3();
            settings.Rod.Point = point;

            // Only the first field point follows the rod top. An empty list gets a new entry built
            // from 0 and the point, and a null list is left alone.
            if (settings.FieldPoints != null)
            {
                var fieldPointModel = settings.FieldPoints.FirstOrDefault();

                if (fieldPointModel == null)
                {
                    settings.FieldPoints.Add(new FieldPointModel(0, point));
                }
                else
                {
                    fieldPointModel.Point = point;
                }
            }

            // The structure origin is the transform origin lowered by half the MEP size.
            var structureOrigin = new XYZ(transform.Origin.X,
                transform.Origin.Y,
                transform.Origin.Z - monoRodHanger.HangerDimensions.MepSize.Value / 2);

            settings.ElevationFromStructure =
                structureOrigin.DistanceTo(location) - anchorOffset - floorOffset;

            settings.RefreshCouplingJamNutsQuantity();
        }

        protected IEnumerable<GeometryObject> GetHangerRodAttachment(Transform transform, MonoHangerSettings settings, XYZ rodTopCenter)
        {
            // The translation is applied after transform, so this shifts the hardware along global
            // Z by ClampZOffset. Clamp, weld, heavy and primary anchor hardware use this shifted
            // transform; bolt and strut nut builders get the unshifted transform with ClampZOffset
            // passed separately.
            var rodTopTransform = Transform.CreateTranslation(XYZ.BasisZ.Multiply(settings.Rod.ClampZOffset)).Multiply(transform);

            switch (settings.Rod.RodTopHardware)
            {
                case RodTopHardware.Clamp:
                    // A clamp name with no registered builder produces no geometry rather than an
                    // error; the other cases handle a missing builder the same way.
                    var clampBuilder = BeamAttachmentBuilderManager.GetInstance().GetHangerClampGeometryByName(settings.Rod.SideHangerClamp);
                    if (clampBuilder == null)
                    {
                        return Enumerable.Empty<GeometryObject>();
                    }

                    return clampBuilder.CreateGeometry(rodTopTransform, rodTopCenter, settings.Rod);
                case RodTopHardware.Weld:
                // Weld and Heavy both use the center hanger clamp, while Clamp uses the side
                // hanger clamp.
                case RodTopHardware.Heavy:

                    var heavyClampBuilder = BeamAttachmentBuilderManager.GetInstance().GetHangerClampGeometryByName(settings.Rod.CenterHangerClamp);
                    if (heavyClampBuilder == null)
                    {
                        return Enumerable.Empty<GeometryObject>();
                    }

                    return heavyClampBuilder.CreateGeometry(rodTopTransform, rodTopCenter, settings.Rod);
                case RodTopHardware.Bolt:
                    var topBoltBuilder = HangerTopBoltBuilderManager.GetInstance().GetHangerBoltGeometryByName("Bolt connection");
                    if (topBoltBuilder == null)
                    {
                        return Enumerable.Empty<GeometryObject>();
                    }

                    return topBoltBuilder.CreateGeometry(transform, rodTopCenter, settings.Rod.ClampZOffset, settings.Rod.Diameter, null, null);
                case RodTopHardware.StrutNut:
                    var strutNutBuilder = StrutNutBuilderManager.GetInstance().GetStrutNutGeometryByName("Strut Nut");
                    if (strutNutBuilder == null)
                    {
                        return Enumerable.Empty<GeometryObject>();
                    }

                    return strutNutBuilder.CreateTrapezeAttachmentGeometry(transform,
                        rodTopCenter, DirectShapeControl.Static.Constants.Geometry.Trapeze.INSIDE_WIDTH, settings.Rod.Diameter, settings.Rod.ClampZOffset, 0.0195);
                case RodTopHardware.Coupling:
                    return BuildCoupler(transform, settings.Rod.CouplingRodToRodAttachment, settings.Rod.Diameter, rodTopCenter, globalHangerSettings.AttachmentSettings.UsingCouplerJamNut);
                case RodTopHardware.Anchor:
                    var anchorBuilder = AnchorBuilderManager.GetInstance(Document).GetAnchorGeometry(settings.Rod.Anchor);
                    if (anchorBuilder == null)
                    {
                        return Enumerable.Empty<GeometryObject>();
                    }

                    return anchorBuilder.CreateGeometry(transform, rodTopCenter, settings.Rod.Diameter);
                default:
                    // Any other hardware value is resolved as a primary anchor from the hardware
                    // type, rod diameter and anchor description.
                    var primaryAnchorBuilder = PrimaryAnchorBuilderManager.GetInstance().GetBuilder(settings.Rod.RodTopHardware, settings.Rod.Diameter, settings.Rod.Anchor);
                    if (primaryAnchorBuilder == null)
                    {
                        return Enumerable.Empty<GeometryObject>();
                    }

                    var result = new List<GeometryObject>(primaryAnchorBuilder.CreateGeometry(rodTopTransform, rodTopCenter, Document));
                    var primaryAnchorDimensionsBase = PrimaryAnchorManager.GetInstance().GetAnchorByDescription(settings.Rod.Anchor, settings.Rod.Length).DimensionBase;
                    // A male anchor that needs a secondary part gets a coupler sized from its
                    // first connection size, falling back to 0 when it lists no sizes.
                    if (primaryAnchorDimensionsBase.RequireSecondary && primaryAnchorDimensionsBase.ConnectorType == BoltConnectorType.Male)
                    {
                        var size = new Length(primaryAnchorDimensionsBase.ConnectionSizes?.FirstOrDefault() ?? 0, LengthUnits.FractionalFootInches);
                        var couplers = CouplerBuilderManager.BuildCoupler(size, rodTopCenter, rodTopTransform);
                        result.AddRange(couplers);
                    }

                    return result;
            }
        }

        /// <summary>
        /// Gives the distance the top hardware adds to the rod. A plain anchor returns its catalog
        /// offset in decimal feet, and a primary anchor returns its builder's rod offset. An
        /// unknown anchor, a missing builder or any other hardware returns 0.
        /// </summary>
        private double GetAnchorOffset(MonoHangerSettings settings)
        {
            if (settings.Rod.RodTopHardware == RodTopHardware.Anchor
                && !string.IsNullOrEmpty(settings.Rod.Anchor))
            {
                var matchedAnchor = AnchorManager.GetInstance().GetAnchor(settings.Rod.Anchor);

                if (matchedAnchor == null)
                {
                    return 0;
                }

                return matchedAnchor.Offset[BradeLia.Maths.Units.LengthUnits.DecimalFeet];
            }

            if (PrimaryAnchorManager.GetInstance().RodTopHardwares.Contains(settings.Rod.RodTopHardware))
            {
                var braterioBuilder = PrimaryAnchorBuilderManager.GetInstance().GetBuilder(settings.Rod.RodTopHardware, settings.Rod.Diameter, settings.Rod.Anchor);
                if (braterioBuilder == null)
                {
                    return 0;
                }

                return braterioBuilder.GetRodOffset();
            }

            return 0;
        }

        private void AssignElevationFloor(MonoHangerSettings settings, XYZ origin, IEnumerable<Element> galrinix)
        {
            // Only the first element sets the floor elevation, and an empty sequence leaves
            // ElevationFloor unchanged.
            var mepElement = galrinix.FirstOrDefault();
            if (mepElement != null)
            {
                var structureOrigin = new XYZ(origin.X,
                origin.Y,
                origin.Z - monoRodHanger.HangerDimensions.MepSize.Value / 2);
                var mepLevel = mepElement.GetMepLevel();

                // Without a level, elevation is measured from project zero. For example, an MEP
                // bottom at Z 15 on a level at 10 gives an ElevationFloor of 5.
                var elevationNominal = mepLevel?.ProjectElevation ?? 0;

                settings.ElevationFloor = structureOrigin.Z - elevationNominal;
            }
        }
    }
}
