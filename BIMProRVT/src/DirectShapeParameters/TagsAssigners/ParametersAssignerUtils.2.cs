/*
 * Writes hanger data onto Revit DirectShape parameters for mono hangers, two-rod single-pipe
 * hangers and wire-based hangers. Parameters are fetched by the names in HangerSettingsParameters,
 * where per-rod and per-wire names are arrays indexed by position. Values come from the settings,
 * the catalog dimensions and the element's rod point data. Rod lengths are rounded through the
 * document's RoundingSettings, and cut-length text comes from the global rod coupler settings when
 * a condition matches. AssignSingleRodMonoHangerParams calls SetRodParameters, which ends by
 * writing the hardware fields. The two-rod method calls its per-rod helper for index 0 and then
 * for index 1.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.DirectShapeUtils;
using DirectShapeControl.Extensions;
using DirectShapeControl.Model;
using DirectShapeControl.Model.CableHangerSystems;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Dimensions.Base;
using DirectShapeControl.Static;
using DirectShapeControl.Utils;
using DirectShapeManagement.Models;
using DirectShapeModel.Catalogs;
using DirectShapeModel.Hangers.Dimensions;
using DirectShapeModel.PrimaryAnchors;
using DirectShapeRevitManagement.Settings;
using BradeLia.Maths.Units;
using BradeLia.Revit.Extensions;
using System;
using System.Linq;

namespace DirectShapeParameters.TagsAssigners
{
    public static class ParametersAssignerUtils
    {
        /// <summary>
        /// Size, type and insulation fields are written directly. The rod writes and the name write
        /// then run as two separate RunSafe actions, each with its own message naming the element
        /// id. The global hanger settings are read once here and passed to SetRodParameters for the
        /// coupler lookup.
        /// </summary>
        public static void AssignSingleRodMonoHangerParams(DirectShape directShape, MonoHangerSettings settings, MonoRodHangerDimensions dimensions)
        {
            GlobalHangerSettingStoringUtils storingUtils = new GlobalHangerSettingStoringUtils();
            GlobalHangerSettings globalSettings = storingUtils.GetSettings();
            var hangerSizeParam = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Size);
            var hangerTypeParam = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Type);
            var hangerNameParam = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Name);
            var hangerNameSpecParam = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Insulation_Specification);
            var hangerNameThicknessParam = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Insulation_Thickness);

            // Prefers the catalog size read in decimal feet. When dimensions is null, the settings
            // MepSize is used instead, and either value is formatted as fractional inches for the
            // text parameter.
            string sizeValue = new Length(dimensions?.MepSize[LengthUnits.DecimalFeet] ?? settings.MepSize).Format(LengthUnits.FractionalInches);
            hangerSizeParam?.Set(sizeValue);
            hangerTypeParam?.Set(settings.HangerVisualName);
            hangerNameSpecParam?.Set(settings.InsulationSpecification.Name);
            hangerNameThicknessParam?.Set(settings.InsulationSpecification.Thickness_DisplayValue);

            new Action(() => SetRodParameters(directShape, dimensions, settings, globalSettings))
                .RunSafe($"Parameter Assigner: failed to set rod parameters for single rod hanger {directShape?.Id.GetValue_Integer().ToString() ?? "null"}.");

            new Action(() =>
            {
                // The name is built only after the rod step above has run.
                var hangerName = HangerNamesCreator.GetName(directShape, settings);

                hangerNameParam?.Set(hangerName);
            }).RunSafe(
                $"Parameter Assigner: failed to set {HangerSettingsParameters.Hanger_Name} parameter for single rod hanger {directShape?.Id.GetValue_Integer().ToString() ?? "null"}.");
        }

        /// <summary>
        /// Keeps the quantity from settings but writes Constants.None as the hardware text. This is
        /// the same value GetHardwareValue returns for mono settings that are not IWasherStyled.
        /// </summary>
        public static void SetHardwareParametersEmpty(DirectShape directShape, HangerSettings settings)
        {
            var hardwareQuantityParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Hardware_Quantity);
            var hardwareParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Hardware);
            hardwareQuantityParameter?.Set(settings.HardwareQuantity);
            hardwareParameter?.Set(Constants.None);
        }

        /// <summary>
        /// Processes exactly two wire positions. The wire component comes from LeftWire alone, and
        /// both positions share the first rod point data entry.
        /// </summary>
        public static void AssignWireParameters(DirectShape directShape, IWireBased settings, RoundingConfiguration roundingConfig)
        {
            int rodsCount = 2;
            var roundingSettings = RoundingSettings.GetSettings(directShape.Document);

            var wireQuantityParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Wire_Quantity);
            var wiresModels = settings.TrapezeWireModels;
            var wireDiameter = CatalogRegister.Instance.GetWireDiameterBySizeName(settings.LeftWire?.WireSize);
            var rodsPointData = directShape.GetRodsPointData().FirstOrDefault();

            var wireModelType = settings.LeftWire?.WireComponent;
            directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Wire_Component).Set(wireModelType);
            wireQuantityParameter.Set(rodsCount);
            // Index i selects both the per-position parameter names and the i-th wire model.
            for (int i = 0; i < rodsCount; i++)
            {
                // This is written before the null check, so a position without a wire model still
                // gets the point description.
                directShape.GetHangerParameter(HangerSettingsParameters.Hangers_Point_Description[i]).Set(rodsPointData?.Description);

                // ElementAtOrDefault returns null when there are fewer than i + 1 models. For
                // example, a single model leaves position 1 with only its point description set.
                var wireModel = wiresModels.ElementAtOrDefault(i);
                if (wireModel == null)
                {
                    continue;
                }

                var anchorNameCatalogParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hangers_Anchor_Name[i]);
                var anchorNameParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hangers_Anchor_Name_Catalog[i]);
                var pointNameParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hangers_Point_Name[i]);
                var wireLockingDeviceNameParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Toughwire_Locking_Device[i]);
                var wireLockingDeviceCatalogParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Toughwire_Locking_Device_Catalog[i]);
                var wireSecondaryAnchorNameParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Toughwire_Attachment[i]);
                var wireSecondaryAnchorCatalogParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Toughwire_Attachment_Catalog[i]);
                var wireLengthParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Toughwire_Length[i]);
                var wireSizeParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Toughwire_Size[i]);
                // The wire's total length is rounded with the rod rounding rule before it is
                // written as a length.
                var rodLength = roundingSettings.GetRodRoundedLength(wireModel.TotalLength);

                anchorNameParameter.Set(wireModel.PrimaryAnchor.NameCatalog);
                anchorNameCatalogParameter.Set(wireModel.WirePrimaryAnchorSKU);

                pointNameParameter.Set(rodsPointData?.Name);
                wireLockingDeviceNameParameter.Set(wireModel.WireLockingDevice);
                wireLockingDeviceCatalogParameter.Set(wireModel.WireLockingDeviceSKU);

                // The null-conditional chain hands SetOrClear a null when the wire has no
                // secondary anchor dimensions.
                wireSecondaryAnchorNameParameter.SetOrClear(wireModel?.WireSecondaryAnchorDimensions?.Description);
                wireSecondaryAnchorCatalogParameter.SetOrClear(wireModel?.WireSecondaryAnchorDimensions?.Name);

                wireSizeParameter.Set(wireModel.WireSize);
                wireLengthParameter.SetLength(rodLength);
            }
        }

        /// <summary>
        /// Global settings, the hanger name and the hardware text are prepared before the action.
        /// Every write happens inside one RunSafe action: rod 0, then rod 1 through the per-rod
        /// helper, then the hanger-wide fields. The rod size and hardware text use settings.Rod
        /// only, not SecondRod.
        /// </summary>
        public static void AssignTwoRodSinglePipeHangerParameters(DirectShape directShape, TwoRodsSinglePipeHangerSettings settings)
        {
            GlobalHangerSettingStoringUtils storingUtils = new GlobalHangerSettingStoringUtils();
            GlobalHangerSettings globalSettings = storingUtils.GetSettings();
            int rodsCount = 2;
            var roundingSettings = RoundingSettings.GetSettings(directShape.Document);
            var rodQuantityParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Rod_Quantity);
            var rodSizeProperty = directShape.GetHangerParameter(HangerSettingsParameters.Hangers_Rod_Size);
            var hangerName = HangerNamesCreator.GetName(directShape, settings);
            var hangerNameParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Name);
            var hardwareParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Hardware);
            var hardwareQuantityParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Hardware_Quantity);
            var hangerTypeParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Type);
            var hangerSize = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Size);
            // The first rod's diameter, formatted by ParameterUtils.GetLength, is followed by the
            // fixed " Hex Nut & Flat Washer" suffix.
            var hangerHardwareValue = $"{ParameterUtils.GetLength(settings.Rod.Diameter)} Hex Nut & Flat Washer";         

            new Action(() =>
            {
                SetRodParametersForTwoRodSinglePipeHanger(directShape, settings.Rod, globalSettings, 0);
                SetRodParametersForTwoRodSinglePipeHanger(directShape, settings.SecondRod, globalSettings, 1);
                hangerNameParameter?.Set(hangerName);
                hardwareParameter?.Set(hangerHardwareValue);
                hangerTypeParameter?.Set(settings.HangerVisualName);
                hardwareQuantityParameter?.Set(settings.HardwareQuantity);
                // The size comes straight from settings.MepSize, with no catalog lookup, formatted
                // as fractional inches.
                hangerSize?.Set(new Length(settings.MepSize).Format(LengthUnits.FractionalInches));
                rodQuantityParameter?.Set(rodsCount);
                rodSizeProperty?.SetLength(settings.Rod.Diameter);
            }).RunSafe(
                $"Parameter Assigner: failed to set TwoRodsSinglePipe hanger parameters {directShape?.Id.GetValue_Integer().ToString() ?? "null"}.");
        }

        /// <summary>
        /// rodIndex picks both the rod's entry in GetRodsPointData and the per-rod parameter names.
        /// Indexes 0 and 1 must therefore match the order of that point data.
        /// </summary>
        private static void SetRodParametersForTwoRodSinglePipeHanger(DirectShape directShape, RodModel rod, GlobalHangerSettings globalSettings, int rodIndex)
        {
            var pointData = directShape.GetRodsPointData()[rodIndex];
            var roundingSettings = RoundingSettings.GetSettings(directShape.Document);
            // The rounded length is what gets written. The unrounded rod.Length is used only for
            // the coupler lookup below.
            var rodLength = roundingSettings.GetRodRoundedLength(rod.Length);

            var pointUpperAttachmentParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hangers_Rod_Upper_Attachement[rodIndex]);
            var anchorNameParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hangers_Anchor_Name[rodIndex]);
            var rodLengthParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hangers_Rod_Length[rodIndex]);
            var rodLengthCutsParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hangers_Rod_Cut_Lengths[rodIndex]);
            var pointNameParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hangers_Point_Name[rodIndex]);
            var pointDescriptionParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hangers_Point_Description[rodIndex]);

            pointUpperAttachmentParameter?.Set(rod.GetRodTopHardwareName());
            anchorNameParameter?.Set(rod.GetRodTopHardwareDescription());
            rodLengthParameter?.SetLength(rodLength);
            pointNameParameter?.Set(pointData?.Name);
            pointDescriptionParameter?.Set(pointData?.Description);

            // A coupler condition is matched on the raw diameter and length. When one matches, the
            // cut-length text is derived from the rounded length; otherwise the cut-lengths
            // parameter simply receives the rounded length.
            var condition = globalSettings.RodCouplerSettings.GetConditionByRodSizeAndLength(rod.Diameter, rod.Length);
            if (condition != null)
            {
                rodLengthCutsParameter?.Set(condition.GetDisplayCutLengthsValue(rodLength));
            }
            else
            {
                rodLengthCutsParameter?.SetLength(rodLength);
            }
        }

        /// <summary>
        /// Sets the one-rod data of a mono hanger and then its hardware. hangerDimensions may be
        /// null, as in the caller's size lookup; the length extension is then left as is.
        /// </summary>
        public static void SetRodParameters(
            DirectShape directShape,
            MonoRodHangerDimensions hangerDimensions,
            MonoHangerSettings settings,
            GlobalHangerSettings globalSettings)
        {
            // A mono hanger reports one rod, and every per-rod parameter here uses index 0.
            int rodQuantity = 1;
            var roundingSetting = RoundingSettings.GetSettings(directShape.Document);

            var pointUpperAttachmentParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hangers_Rod_Upper_Attachement[0]);
            var anchorNameParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hangers_Anchor_Name[0]);
            var newAnchorNameParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hangers_Anchor_Name_Catalog[0]);
            var rodLengthExt = directShape.GetHangerParameter(HangerSettingsParameters.Hangers_Rod_Length_Extension[0]);
            var rodLengthParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hangers_Rod_Length[0]);
            var rodLengthCutsParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hangers_Rod_Cut_Lengths[0]);
            var rodSizeProperty = directShape.GetHangerParameter(HangerSettingsParameters.Hangers_Rod_Size);
            var rodQuantityParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Rod_Quantity);
            var pointNameParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hangers_Point_Name[0]);
            var pointDescriptionParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hangers_Point_Description[0]);

            var rod = settings.Rod;
            // FirstOrDefault gives null when the element has no rod point data. The point name and
            // description then receive null.
            var pointData = directShape.GetRodsPointData().FirstOrDefault();
            var rodLength = roundingSetting.GetRodRoundedLength(rod.Length);

            rodQuantityParameter?.Set(rodQuantity);
            rodSizeProperty?.SetLength(settings.Rod.Diameter);
            pointUpperAttachmentParameter?.Set(settings.Rod.GetRodTopHardwareName());
            anchorNameParameter?.Set(settings.Rod.GetRodTopHardwareDescription());
            // The Anchor string is tried first as a description and then as a catalog number. When
            // neither matches, null is written to the catalog-name parameter.
            var anchor = PrimaryAnchorManager.GetInstance().GetAnchorByDescription(settings.Rod.Anchor) ?? PrimaryAnchorManager.GetInstance().GetAnchorByCatalogNumber(settings.Rod.Anchor);
            newAnchorNameParameter?.Set(anchor?.NameCatalog);
            rodLengthParameter?.SetLength(rodLength);
            // With null dimensions, the length extension parameter is not touched.
            if (hangerDimensions != null)
            {
                rodLengthExt?.SetLength(hangerDimensions.HangerRodLengthExtension);
            }
            pointNameParameter?.Set(pointData?.Name);
            pointDescriptionParameter?.Set(pointData?.Description);

            // This follows the same coupler rule as the two-rod helper: the raw size and length
            // select a condition, and the rounded length feeds the displayed cuts.
            var condition = globalSettings.RodCouplerSettings.GetConditionByRodSizeAndLength(rod.Diameter, rod.Length);
            if (condition != null)
            {
                rodLengthCutsParameter?.Set(condition.GetDisplayCutLengthsValue(rodLength));
            }
            else
            {
                rodLengthCutsParameter?.SetLength(rodLength);
            }

            // The hardware fields are written last, after all rod data.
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

        /// <summary>
        /// For washer-styled settings the result has the form "&lt;rod diameter&gt;
        /// &lt;HangerNut&gt; &amp; &lt;HangerWasher&gt;". Any other mono settings get
        /// Constants.None.
        /// </summary>
        private static string GetHardwareValue(MonoHangerSettings settings)
        {
            if (settings is IWasherStyled washerStyled)
            {
                return $"{ParameterUtils.GetLength(settings.Rod.Diameter)} {washerStyled.HangerNut} & {washerStyled.HangerWasher}";
            }

            return Constants.None;
        }
    }
}
