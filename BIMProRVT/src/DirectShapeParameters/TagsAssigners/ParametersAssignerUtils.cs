/*
 * Copies hanger settings and dimensions onto the shared parameters of a Revit DirectShape hanger.
 * Each method finds its parameters with GetHangerParameter, keyed by names or per-index arrays in
 * HangerSettingsParameters, and then writes values. Most writes are null-conditional, so a
 * parameter missing from the element is skipped. Rod and wire lengths are rounded by the
 * document's RoundingSettings before they are written. Cut-length text comes from a rod coupler
 * condition in the global hanger settings when one matches the rod. The single-rod path ends in
 * SetRodParameters, which writes hardware last; the two-rod path fills rod slots 0 and 1 before
 * the hanger-level values.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using DirectShapeControl.DirectShapeUtils;
using DirectShapeControl.Extensions;
using DirectShapeControl.Geometry.PrimaryAnchors;
using DirectShapeControl.Model;
using DirectShapeControl.Model.CableHangerSystems;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Dimensions.Base;
using DirectShapeControl.Static;
using DirectShapeControl.Utils;
using DirectShapeManagement.Models;
using DirectShapeModel.Catalogs;
using DirectShapeModel.Enums;
using DirectShapeModel.Hangers;
using DirectShapeModel.Hangers.Dimensions;
using DirectShapeModel.PrimaryAnchors;
using DirectShapeModel.PrimaryAnchors.Models;
using DirectShapeRevitManagement.Settings;
using BradeLia.Revit.Extensions;

namespace DirectShapeParameters.TagsAssigners
{
    public static class ParametersAssignerUtils
    {
        public static void AssignSingleRodMonoHangerParams(DirectShape directShape, MonoHangerSettings settings, MonoRodHangerDimensions dimensions)
        {
            // Global settings are loaded once here and handed to SetRodParameters, where only
            // their RodCouplerSettings are read.
            var globalSettingStoringUtils = new GlobalHangerSettingStoringUtils(false);
            var globalSettings = globalSettingStoringUtils.GetSettings();
            var hangerSizeParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Size);
            var hangerTypeParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Type);
            var hangerNameParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Name);
            var insulationSpecificationParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Insulation_Specification);
            var insulationThicknessParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Insulation_Thickness);

            // The size comes from dimensions.MepSize, read in decimal feet, when dimensions is not
            // null, and otherwise from settings.MepSize. Either value is written as a
            // fractional-inch string.
            var hangerFormatedSize = new BradeLia.Maths.Units.Length(dimensions?.MepSize[BradeLia.Maths.Units.LengthUnits.DecimalFeet] ?? settings.MepSize).Format(
                BradeLia.Maths.Units.LengthUnits.FractionalInches);
            hangerSizeParameter?.Set(hangerFormatedSize);
            hangerTypeParameter?.Set(settings.HangerVisualName);

            if (insulationSpecificationParameter != null)
            {
                // The specification name is read only inside this check, so it is never touched
                // when the element lacks the parameter.
                insulationSpecificationParameter.Set(settings.InsulationSpecification.Name);
            }

            // With ?. the argument is evaluated only when the parameter exists, so
            // Thickness_DisplayValue is likewise read only for elements that carry the parameter.
            insulationThicknessParameter?.Set(settings.InsulationSpecification.Thickness_DisplayValue);

            // Rod parameters and the hanger name run in separate RunSafe calls with their own
            // messages, and the rod call comes first; the messages print "null" when directShape
            // is null.
            ExceptionsExtensions.RunSafe(() =>
                {
                    SetRodParameters(directShape, dimensions, settings, globalSettings);
                },
                $"Parameter Assigner: failed to set rod parameters for single rod hanger {directShape?.Id.GetValue_Integer().ToString() ?? "null"}.");

            ExceptionsExtensions.RunSafe(() =>
                {
                    var name = HangerNamesCreator.GetName(directShape, settings);
                    hangerNameParameter?.Set(name);
                }, //set hanger Name parameter
                $"Parameter Assigner: failed to set {HangerSettingsParameters.Hanger_Name} parameter for single rod hanger {directShape?.Id.GetValue_Integer().ToString() ?? "null"}.");
        }

        /// <summary>
        /// Writes the hardware quantity from settings but sets the hardware description to
        /// Constants.None instead of deriving it from the rod.
        /// </summary>
        public static void SetHardwareParametersEmpty(DirectShape directShape, HangerSettings settings)
        {
            var hardwareQuantityParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Hardware_Quantity);
            var hardwareParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Hardware);

            hardwareQuantityParameter?.Set(settings.HardwareQuantity);
            hardwareParameter?.Set(Constants.None);
        }

        /// <summary>
        /// Writes data for exactly two wires, using the document's global rounding configuration
        /// for lengths. The wire component is taken from LeftWire only.
        /// </summary>
        public static void AssignWireParameters(DirectShape directShape, IWireBased settings, RoundingConfiguration roundingConfig)
        {
            const int wiresCount = 2;
            var globalRoundingConfig = RoundingSettings.GetSettings(directShape.Document);

            var wireQuantityParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Wire_Quantity);
            var wireModels = settings.TrapezeWireModels;
            var wireDiameter = CatalogRegister.Instance.GetWireDiameterBySizeName(settings.LeftWire?.WireSize);
            // Only the first rod point is used, so both wire slots receive the same point name and
            // description; pointData is null when the element has no points.
            var pointData = directShape.GetRodsPointData().FirstOrDefault();

            var wireComponentParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Wire_Component);
            // Unlike most writes in this class, these two calls are not null-conditional, so the
            // component and quantity parameters must exist on the element.
            wireComponentParameter.Set(settings.LeftWire?.WireComponent);
            wireQuantityParameter.Set(wiresCount);

            // The point description is written for both slots even when no wire model exists. The
            // other fields are written only when TrapezeWireModels has an entry at that index.
            // With one model, slot 0 gets every field and slot 1 only the description.
            for (var wireIndex = 0; wireIndex < wiresCount; wireIndex++)
            {
                HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hangers_Point_Description[wireIndex]).Set(pointData?.Description);
                var wire = wireModels.ElementAtOrDefault(wireIndex);
                if (wire != null)
                {
                    var primaryAnchorNameParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hangers_Anchor_Name[wireIndex]);
                    var primaryAnchorNameCatalogParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hangers_Anchor_Name_Catalog[wireIndex]);
                    var pointNameParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hangers_Point_Name[wireIndex]);
                    var lockingDeviceParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Toughwire_Locking_Device[wireIndex]);
                    var lockingDeviceCatalogParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Toughwire_Locking_Device_Catalog[wireIndex]);
                    var secondaryAnchorNameParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Toughwire_Attachment[wireIndex]);
                    var secondaryAnchorNameCatalogParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Toughwire_Attachment_Catalog[wireIndex]);
                    var lengthParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Toughwire_Length[wireIndex]);
                    var sizeParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Toughwire_Size[wireIndex]);

                    // The wire's total length goes through the same rounding rule that rods use.
                    var roundedLength = globalRoundingConfig.GetRodRoundedLength(wire.TotalLength);

                    primaryAnchorNameCatalogParameter.Set(wire.PrimaryAnchor.NameCatalog);
                    primaryAnchorNameParameter.Set(wire.WirePrimaryAnchorSKU);
                    pointNameParameter.Set(pointData?.Name);
                    lockingDeviceParameter.Set(wire.WireLockingDevice);
                    lockingDeviceCatalogParameter.Set(wire.WireLockingDeviceSKU);

                    // SetOrClear is used here because the ?. chain yields null when the wire has
                    // no secondary anchor dimensions.
                    secondaryAnchorNameParameter.SetOrClear(wire?.WireSecondaryAnchorDimensions?.Description);
                    secondaryAnchorNameCatalogParameter.SetOrClear(wire?.WireSecondaryAnchorDimensions?.Name);
                    sizeParameter.Set(wire.WireSize);
                    lengthParameter.SetLength(roundedLength);
                }
            }
        }

        /// <summary>
        /// Writes both rods and the hanger-level values of a two-rod single-pipe hanger. The name
        /// is computed before the RunSafe block, and everything else runs inside one block in a
        /// fixed order: rod 0, rod 1, then hanger-level values.
        /// </summary>
        public static void AssignTwoRodSinglePipeHangerParameters(DirectShape directShape, TwoRodsSinglePipeHangerSettings settings)
        {
            var globalSettingStoringUtils = new GlobalHangerSettingStoringUtils(false);
            var globalSettings = globalSettingStoringUtils.GetSettings();
            const int rodsCount = 2;
            var globalRoundingConfig = RoundingSettings.GetSettings(directShape.Document);
            var rodQuantityParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Rod_Quantity);
            var rodSizeProperty = directShape.GetHangerParameter(HangerSettingsParameters.Hangers_Rod_Size);
            var hangerName = HangerNamesCreator.GetName(directShape, settings);
            var hangerNameParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Name);
            var hardwareParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Hardware);
            var hardwareQuantityParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Hardware_Quantity);
            var hangerTypeParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Type);
            var hangerSize = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Size);
            // Hardware text uses the first rod's diameter followed by the fixed text " Hex Nut &
            // Flat Washer"; SecondRod is not consulted.
            var hangerHardwareValue = $"{settings.Rod.Diameter.GetLength()} Hex Nut & Flat Washer";

            ExceptionsExtensions.RunSafe(() =>
                {
                    // The rod index picks both the indexed parameter slot and the entry in the
                    // element's rod point data.
                    SetRodParametersForTwoRodSinglePipeHanger(directShape, settings.Rod, globalSettings, 0);
                    SetRodParametersForTwoRodSinglePipeHanger(directShape, settings.SecondRod, globalSettings, 1);

                    hangerNameParameter?.Set(hangerName);
                    hardwareParameter?.Set(hangerHardwareValue);
                    hangerTypeParameter?.Set(settings.HangerVisualName);
                    hardwareQuantityParameter?.Set(settings.HardwareQuantity);
                    hangerSize?.Set(new BradeLia.Maths.Units.Length(settings.MepSize).Format(BradeLia.Maths.Units.LengthUnits.FractionalInches));
                    rodQuantityParameter?.Set(rodsCount);
                    // Rod size is taken from the first rod only.
                    rodSizeProperty?.SetLength(settings.Rod.Diameter);
                },
                $"Parameter Assigner: failed to set TwoRodsSinglePipe hanger parameters {directShape?.Id.GetValue_Integer().ToString() ?? "null"}.");
        }

        private static void SetRodParametersForTwoRodSinglePipeHanger(DirectShape directShape, RodModel rod, GlobalHangerSettings globalSettings, int rodIndex)
        {
            // Indexes the point data directly, so the element must have at least rodIndex + 1 rod
            // points.
            var pointData = directShape.GetRodsPointData()[rodIndex];

            var roundingSettings = RoundingSettings.GetSettings(directShape.Document);
            // The written length is rounded, while the coupler lookup below uses the unrounded
            // rod.Length.
            var rodLength = roundingSettings.GetRodRoundedLength(rod.Length);
            var rodTopHardwareNameParameter =
                directShape.GetHangerParameter(HangerSettingsParameters.Hangers_Rod_Upper_Attachement[rodIndex]);
            var rodTopHardwareSKUParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hangers_Anchor_Name[rodIndex]);
            var lengthParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hangers_Rod_Length[rodIndex]);
            var lengthFormulasProperty = directShape.GetHangerParameter(HangerSettingsParameters.Hangers_Rod_Cut_Lengths[rodIndex]);
            //set rods data
            var pointNameParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hangers_Point_Name[rodIndex]);
            var pointDescriptionParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hangers_Point_Description[rodIndex]);

            rodTopHardwareNameParameter?.Set(rod.GetRodTopHardwareName());
            rodTopHardwareSKUParameter?.Set(rod.GetRodTopHardwareDescription());
            lengthParameter?.SetLength(rodLength);
            pointNameParameter?.Set(pointData?.Name);
            pointDescriptionParameter?.Set(pointData?.Description);

            var rodCoupler = globalSettings.RodCouplerSettings.GetConditionByRodSizeAndLength(rod.Diameter, rod.Length);

            // When a coupler condition matches the rod's diameter and raw length, the cut-lengths
            // parameter gets the coupler's display text for the rounded length; otherwise it gets
            // the rounded length itself.
            if (rodCoupler != null)
            {
                lengthFormulasProperty?.Set(rodCoupler.GetDisplayCutLengthsValue(rodLength));
            }
            else
            {
                lengthFormulasProperty?.SetLength(rodLength);
            }
        }

        /// <summary>
        /// Writes the rod parameters of a single rod hanger, then its hardware. hangerDimensions is
        /// used for the length extension, which is skipped when it is null.
        /// </summary>
        public static void SetRodParameters(DirectShape directShape, MonoRodHangerDimensions hangerDimensions, MonoHangerSettings settings, GlobalHangerSettings globalSettings)
        {
            // Only rod slot 0 is used, and the rod quantity is written as 1.
            const int rodsCount = 1;
            var roundingSettings = RoundingSettings.GetSettings(directShape.Document);
            var rodTopHardwareNameParameter =
                directShape.GetHangerParameter(HangerSettingsParameters.Hangers_Rod_Upper_Attachement[0]);
            var rodTopHardwareSKUParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hangers_Anchor_Name[0]);
            var rodTopHardwareSKUCatalogNumberParameter =
                directShape.GetHangerParameter(HangerSettingsParameters.Hangers_Anchor_Name_Catalog[0]);

            var hangerRodLengthExtensionParameter =
                directShape.GetHangerParameter(HangerSettingsParameters.Hangers_Rod_Length_Extension[0]);
            var lengthParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hangers_Rod_Length[0]);
            var lengthFormulasProperty = directShape.GetHangerParameter(HangerSettingsParameters.Hangers_Rod_Cut_Lengths[0]);
            var rodSizeProperty = directShape.GetHangerParameter(HangerSettingsParameters.Hangers_Rod_Size);
            var rodQuantityParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Rod_Quantity);

            //set rods data
            var pointNameParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hangers_Point_Name[0]);
            var pointDescriptionParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hangers_Point_Description[0]);

            var rodModel = settings.Rod;
            var point = directShape.GetRodsPointData().FirstOrDefault();
            var rodLength = roundingSettings.GetRodRoundedLength(rodModel.Length);

            rodQuantityParameter?.Set(rodsCount);
            rodSizeProperty?.SetLength(settings.Rod.Diameter);
            rodTopHardwareNameParameter?.Set(settings.Rod.GetRodTopHardwareName());
            rodTopHardwareSKUParameter?.Set(settings.Rod.GetRodTopHardwareDescription());
            // The anchor is looked up by description first, passing 1 as the second argument, and
            // then by catalog number. If both lookups fail, primaryAnchor is null and the catalog
            // parameter is set to null.
            var primaryAnchor = PrimaryAnchorManager.GetInstance().GetAnchorByDescription(settings.Rod.Anchor, 1) ?? PrimaryAnchorManager.GetInstance().GetAnchorByCatalogNumber(settings.Rod.Anchor);
            rodTopHardwareSKUCatalogNumberParameter?.Set(primaryAnchor?.NameCatalog);

            lengthParameter?.SetLength(rodLength);

            var anchorRodLengthExtensionOffset = GetAnchorRodLengthExtensionOffset(rodModel);
            if (hangerDimensions != null)
            {
                // A zero offset leaves the dimension's extension unchanged; otherwise the offset
                // is added in decimal feet. For example, an extension of 0.25 ft with an offset of
                // 0.1 ft is written as 0.35 ft.
                var anchorRodCalcLengthExtension = anchorRodLengthExtensionOffset == 0 ? hangerDimensions.HangerRodLengthExtension : new BradeLia.Maths.Units.Length(hangerDimensions.HangerRodLengthExtension.Value + anchorRodLengthExtensionOffset, BradeLia.Maths.Units.LengthUnits.DecimalFeet);

                hangerRodLengthExtensionParameter?.SetLength(anchorRodCalcLengthExtension);
            }

            pointNameParameter?.Set(point?.Name);
            pointDescriptionParameter?.Set(point?.Description);
            var rodCoupler = globalSettings.RodCouplerSettings.GetConditionByRodSizeAndLength(rodModel.Diameter, rodModel.Length);

            if (rodCoupler != null)
            {
                lengthFormulasProperty?.Set(rodCoupler.GetDisplayCutLengthsValue(rodLength));
            }
            else
            {
                lengthFormulasProperty?.SetLength(rodLength);
            }

            // Hardware is written after all rod values, so it runs inside the caller's rod RunSafe
            // block.
            SetHardwareMonoHangerParameters(directShape, settings);
        }

        private static void SetHardwareMonoHangerParameters(DirectShape directShape, MonoHangerSettings settings)
        {
            var hardwareQuantityParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Hardware_Quantity);
            var hardwareParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Hardware);

            hardwareQuantityParameter?.Set(settings.HardwareQuantity);

            var hardwareValue = GetHardwareValue(settings);
            hardwareParameter?.Set(hardwareValue);
        }

        private static string GetHardwareValue(MonoHangerSettings settings)
        {
            // Washer-styled settings produce "<rod diameter> <nut> & <washer>"; any other settings
            // produce Constants.None.
            if (settings is IWasherStyled washerWithNutSettings)
            {
                return $"{settings.Rod.Diameter.GetLength()} {washerWithNutSettings.HangerNut} & {washerWithNutSettings.HangerWasher}";
            }

            return Constants.None;
        }

        /// <summary>
        /// Returns 0 when the rod's top hardware is not in the anchor manager's RodTopHardwares or
        /// when no builder exists for the hardware, diameter and anchor; otherwise it returns the
        /// builder's offset.
        /// </summary>
        internal static double GetAnchorRodLengthExtensionOffset(RodModel rod)
        {
            var primaryAnchorManager = PrimaryAnchorManager.GetInstance();
            if (!primaryAnchorManager.RodTopHardwares.Contains(rod.RodTopHardware))
            {
                return 0.0;
            }

            var primaryAnchorBuilder = PrimaryAnchorBuilderManager.GetInstance().GetBuilder(rod.RodTopHardware, rod.Diameter, rod.Anchor);
            return primaryAnchorBuilder?.GetRodLengthExtensionOffset() ?? 0.0;
        }
    }
}
