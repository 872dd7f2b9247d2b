/*
 * Serves as the abstract base for hanger parameter assigners and holds shared static helpers that
 * write common values onto a DirectShape. BaseParametersAssignment first sets the bottom-of
 * parameters, which only mono hangers get, and then the level and the system abbreviation. It sets
 * insulation-insert values for IInsulationInsertable settings. When MonoHangerSettings arrive with
 * MonoRodHangerDimensions, it also sets the type, insulation, size, rod and name. The insert, rod
 * and name steps run inside RunSafe with a message naming the element id. For multi hangers, the
 * insert description groups round MEP sizes by diameter into text joined with " & ".
 */
using System;
using System.Linq;

using DirectShapeControl;
using DirectShapeControl.DirectShapeUtils;
using DirectShapeControl.Extensions;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Dimensions.Base;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeControl.Utils;
using DirectShapeControl.Static;

using DirectShapeManagement.Models;
using DirectShapeManagement.Utils;

using DirectShapeModel.Hangers.Settings;

using DirectShapeParameters.TagsAssigners;

using DirectShapeRevitManagement.Settings;

using Autodesk.Revit.DB;
using BradeLia.Maths.Geometry;
using BradeLia.Maths.Units;

using BradeLia.Net.Extensions.Primitives;
using BradeLia.Revit.Extensions;

using Galrinix;
using Galrinix.Revit;



namespace DirectShapeParameters.ParametersAssigners
{
    /// <summary>
    /// Derived classes supply Assign and SettingsType, and they call the static helpers here from
    /// their own Assign.
    /// </summary>
    public abstract class ParametersAssigner : IParametersAssigner
    {
        public abstract void Assign(DirectShape directShape, HangerSettings settings);
        
        public abstract Type SettingsType { get; set; }

        /// <summary>
        /// Assign the common parameters to the DirectShape.
        /// </summary>
        public static void BaseParametersAssignment(DirectShape directShape, HangerSettings settings, HangerDimensions dimensions = null)
        {
            // The bottom-of parameters are written first. That method returns without writing for
            // settings that are not MonoHangerSettings.
            SetBottomOfParameters(directShape, settings);

            HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Level)?.Set(settings.Level);

            // An empty or null abbreviation leaves any existing parameter value untouched.
            if (!string.IsNullOrEmpty(settings.SystemAbbreviation))
                HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_System_Abbreviation)?.Set(settings.SystemAbbreviation);

            // A failure inside this block is caught by RunSafe with a message naming the element
            // id, or "null", so the later steps still run.
            if (settings is IInsulationInsertable insulationInsertableSetttings)
                ExceptionsExtensions.RunSafe(() =>
                {
                    Parameter insertTypeParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Insulation_Insert_Type);
                    Parameter insertSizeParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Insulation_Insert_Size);

                    // Both the insert type and insert size parameters must exist. Otherwise
                    // nothing in this block runs, including the insert and quantity assignment.
                    if (insertTypeParameter is null || insertSizeParameter is null)
                        return;

                    // Nothing is written unless insulation is included and an overall size is
                    // present. Otherwise the earlier values stay.
                    if (settings.IncludeInsulation == true && settings.InsulationSpecification.OveralSize is object)
                    {
                        string insulationInsertDescription = insulationInsertableSetttings.InsulationInsert.GetDescription();

                        SetInsulationInsertParameter(directShape, settings);
                        insertTypeParameter.Set(insulationInsertDescription);

                        // A None insert clears the size. Any other insert stores the overall size
                        // string converted to a number in feet.
                        if (insulationInsertableSetttings.InsulationInsert == InsulationInsertsTypes.None)
                            insertSizeParameter.ClearValue();
                        else
                            insertSizeParameter.Set(AssignerUtils.ConvertStringMeasurementToDoubleFeet(settings.InsulationSpecification.OveralSize));
                    }
                }, $"Parameter Assigner: failed to set insulation insert parameters for hanger {directShape?.Id.GetValue_Integer().ToString() ?? "null"}.");

            // The single-rod parameters are written only when mono settings come together with
            // MonoRodHangerDimensions. Other dimension types are skipped.
            if (settings is MonoHangerSettings monoHangerSettings && dimensions is object)
            {
                if (dimensions is MonoRodHangerDimensions monoRodHangerDimensions)
                {
                    ExceptionsExtensions.RunSafe(() =>
                    {
                        AssignSingleRodMonoHangerParams(directShape, monoHangerSettings, monoRodHangerDimensions);
                    }, $"Parameter Assigner: failed to set parameters for single rod hanger {directShape?.Id.GetValue_Integer().ToString() ?? "null"}.");
                }
            }
        }

        /// <summary>
        /// Assign Single Elevtion parameters, kind of parameters is specific to Mono Hanger Settings.
        /// </summary>
        /// <param name="directShape">DirectShape - The object containing the parameters.</param>
        /// <param name="settings">MonoHangerSettings - Mono Hanger Settings</param>
        protected static void AssignSingleElevationParameters(DirectShape directShape, MonoHangerSettings settings)
        {
            AssignElevationStructure(directShape, settings);
            SetSingleElevationFloor(directShape, settings);
        }

        /// <summary>
        /// Assign Single Elevation structure parameter, kind of parameters is specific to Mono Hanger Settings.
        /// </summary>
        protected static void AssignElevationStructure(DirectShape directShape, MonoHangerSettings settings)
        {
            Parameter elevationStructure = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Single_Elevation_Structure);

            // The rounded value is computed with a fixed rounding constant before the null check,
            // so a missing parameter only skips the write.
            double roundedElevationStructure = RoundingUtils.GetRoundedLength(settings.ElevationFromStructure, Constants.HangerRounding.SINGLE_ELEVATION_STRUCTURE_ROUNDING);

            if (elevationStructure is null) return;
            elevationStructure.SetLength(roundedElevationStructure);
        }

        /// <summary>
        /// Assign MonoHanger parameters. Specific parameters for this hanger type such as Rod and Hanger size.
        /// </summary>
        /// <param name="directShape">DirectShape - The object containing the parameters.</param>
        /// <param name="settings">MonoHangerSettings - The Mono Hanger settings.</param>
        /// <param name="dimensions">MonoRodHangerDimensions - The Mono Hanger dimensions.</param>
        public static void AssignSingleRodMonoHangerParams(DirectShape directShape, MonoHangerSettings settings, MonoRodHangerDimensions dimensions)
        {
            GlobalHangerSettingStoringUtils globalHangerSettingsUtils = new GlobalHangerSettingStoringUtils(false);
            // The global hanger settings are loaded on each call and used only by the rod
            // parameter step.
            GlobalHangerSettings globalSettings = globalHangerSettingsUtils.GetSettings();

            Parameter typeParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Type);
            Parameter nameParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Name);
            Parameter insulationMaterial = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Insulation_Specification);
            Parameter insulationThickness = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Insulation_Thickness);

            typeParameter?.Set(settings.HangerVisualName);
            insulationMaterial?.Set(settings.InsulationSpecification.Name);
            // The display value of the thickness is written here, whereas the cable unistrut
            // assigner writes the raw Thickness.
            insulationThickness?.Set(settings.InsulationSpecification.Thickness_DisplayValue);

            // The size number comes from the settings and the document. AssignHangerSize stores it
            // as fractional-inch text.
            double size = AssignerUtils.GetHangerSizeNumber(settings, directShape.Document);
            AssignHangerSize(directShape, size);

            // The rod step and the name step run in separate RunSafe calls, so a failure in the
            // rod step does not stop the name from being written.
            ExceptionsExtensions.RunSafe(() => { ParametersAssignerUtils.SetRodParameters(directShape, dimensions, settings, globalSettings); }, $"Parameter Assigner: failed to set rod parameters for single rod hanger {directShape?.Id.GetValue_Integer().ToString() ?? "null"}.");
            
            ExceptionsExtensions.RunSafe(() =>
            {
                string name = HangerNamesCreator.GetName(directShape, settings, null);
                nameParameter?.Set(name);
            }, $"Parameter Assigner: failed to set {HangerSettingsParameters.Hanger_Name} parameter for single rod hanger {directShape?.Id.GetValue_Integer().ToString() ?? "null"}.");
            
            
        }

        /// <summary>
        /// Assign the size number to the directshape.
        /// </summary>
        /// <param name="directShape">DirectShape - The object containing the parameters.</param>
        /// <param name="hangerSize">double - The hanger size number.</param>
        protected static void AssignHangerSize(DirectShape directShape, double hangerSize)
        {
            Parameter sizeParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Size);
            // The numeric size is converted to a fractional-inch string, and the size parameter
            // receives text, not a length.
            string newValue = LengthUtils.ConvertTo(hangerSize, LengthUnits.FractionalInches);
            sizeParameter.Set(newValue);
        }

        /// <summary>
        /// Get the offset for the bottom of the element from level.
        /// </summary>
        /// <param name="element">Element - The Element.</param>
        private static double GetOffsetFromLevel(Element element)
        {
            // Fabrication parts report their bottom elevation directly, so no half-height
            // correction is applied to them.
            if (element is FabricationPart fabricationPart)
                return fabricationPart.BottomOfPartElevation;

            // Other elements use the outer size: half its height is taken off the center offset,
            // e.g. offset 10 ft and height 1 ft give a bottom at 9.5 ft.
            double rectDiameter = element.GetOuterMepSize(true).Height * 0.5;

            // The offset comes from RBS_OFFSET_PARAM first, then from INSTANCE_ELEVATION_PARAM. If
            // the element has neither, 0 is used.
            Parameter offsetParam = element.get_Parameter(BuiltInParameter.RBS_OFFSET_PARAM);

            double offsetFromLevel;

            if (offsetParam is object)
                offsetFromLevel = offsetParam.AsDouble();
            else
            {
                Parameter basicOffsetParam = element.get_Parameter(BuiltInParameter.INSTANCE_ELEVATION_PARAM);

                if (basicOffsetParam is object)
                    offsetFromLevel = basicOffsetParam.AsDouble();
                else
                    offsetFromLevel = 0;
            }

            return offsetFromLevel - rectDiameter;
        }

        /// <summary>
        /// Set bottom of parameter
        /// </summary>
        /// <param name="directShape">DirectShape - The object containing the parameters.</param>
        /// <param name="settings">HangerSettings - The Hanger settings.</param>
        private static void SetBottomOfParameters(DirectShape directShape, HangerSettings settings)
        {
            Parameter bottomOfInsulation = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Bottom_Of_Insulation);
            Parameter bottomOfPipe = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Bottom_Of_Pipe);

            // The two parameters are looked up before the type check, but non-mono settings return
            // without writing anything.
            if (!(settings is MonoHangerSettings)) return;

            // Only the first MEP id is used. An empty list, a missing element or a missing MEP
            // system each return without writing.
            var mepId = settings.MepIds.FirstOrDefault();
            if (mepId is null)
                return;

            var mepElement = directShape.Document.GetElement(mepId);

            if (mepElement is null)
                return;

            var mepSystem = MepSystem.GetMepSystem(mepElement);

            if (mepSystem is null)
                return;

            double insulationThickness = mepSystem.GetInsulationThickness();

            double elementOffsetFromLevel = GetOffsetFromLevel(mepElement);

            // For example, a bottom offset of 9.5 ft with an insulation thickness of 0.125 ft
            // writes 9.5 to bottom of insulation and 9.625 to bottom of pipe.
            double bottomOfPipePosVale = elementOffsetFromLevel + insulationThickness;

            bottomOfInsulation?.Set(elementOffsetFromLevel);
            bottomOfPipe?.Set(bottomOfPipePosVale);
        }

        /// <summary>
        /// Set the value of Hanger_Insulation_Insert parameter according to its corresponding property from settings.
        /// </summary>
        /// <param name="directShape">DirectShape - The object containing parameters.</param>
        /// <param name="settings">HangerSettings - The settings associated for this hanger.</param>
        private static void SetInsulationInsertParameter(DirectShape directShape, HangerSettings settings)
        {
            // Non-insertable settings return early, so neither the type nor the quantity is
            // touched.
            if (settings == null || !(settings is IInsulationInsertable insulationInsertableSetttings))
                return;

            Document document = directShape.Document;

            Parameter insertTypeParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Insulation_Insert);
            Parameter insertQuantityParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Insulation_Insert_Quantity);

            // A None insert clears only the insert type and returns, so the quantity keeps its
            // previous value.
            if (insulationInsertableSetttings.InsulationInsert == InsulationInsertsTypes.None)
            {
                insertTypeParameter?.ClearValue();
                return;
            }

            string insulationInsertDescription = insulationInsertableSetttings.InsulationInsert.GetDescription();
            // Hangers that are not multi hangers always report one insert with the plain insert
            // description.
            int insertsCount = 1;

            if (settings is IMultiHangerSettings)
            {
                // MEP ids whose element or main size is missing drop out. mepDiameters is null
                // only when MepIds itself is null.
                var mepDiameters = settings.MepIds?
                    .Select(mepId => document.GetElement(mepId)?.GetMainPrimaryMepSize())
                    .Where(size => size is object);

                if (mepDiameters is null)
                    return;

                // The count includes every MEP with a size, but the description below lists only
                // round sizes where Width equals Height.
                insertsCount = mepDiameters.Count();

                // Round sizes are grouped by width, and each group becomes "(count) diameter
                // description". For example, two MEPs of one diameter and one of another give two
                // parts joined by " & ".
                var insulationInsertsWithCounts = mepDiameters
                    .Where(size => size.Width == size.Height)
                    .GroupBy(diameter => diameter.Width)
                    .Select(d => $"{GetCountDiameterStringPart(d)} {GetInsulationInsertDescription(insulationInsertableSetttings, d.Key)}");

                insulationInsertDescription = string.Join(" & ", insulationInsertsWithCounts);
            }

            insertQuantityParameter?.Set(insertsCount);
            insertTypeParameter?.Set(insulationInsertDescription);
        }

        private static string GetCountDiameterStringPart(IGrouping<double, MepSize> mepDiameters)
        {
            // The group key is read as fractional foot-inches and shown in fractional inches. A
            // null group falls back to a diameter of 0.
            string diameter = ConvertLengthUnits(mepDiameters?.Key ?? 0, LengthUnits.FractionalFootInches, LengthUnits.FractionalInches).DisplayValue;
            return $"({mepDiameters?.Count()}) {diameter}";
        }

        private static string GetInsulationInsertDescription(IInsulationInsertable insulationInsertable, double mepSize)
        {
            // The insert type is resolved for each diameter, so different diameters within one
            // multi hanger can get different insert descriptions.
            return insulationInsertable.GetInsulationInsert(mepSize).GetDescription();
        }

        private static Length ConvertLengthUnits(double value, LengthUnits originalUnits, LengthUnits targetUnits)
        {
            // The value is built as a Length in the original units, read back in the target units,
            // and wrapped again so that the result carries the target units.
            return new Length(new Length(value, originalUnits)[targetUnits], targetUnits);
        }

        /// <summary>
        /// Set Single elevation parameters.
        /// </summary>
        /// <param name="directShape">DirectShape - The object containing parameters.</param>
        /// <param name="settings">MonoHangerSettings - The Mono hanger settings.</param>
        private static void SetSingleElevationFloor(DirectShape directShape, MonoHangerSettings settings)
        {
            Parameter elevationFloor = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Single_Elevation_Floor);

            // The floor elevation is rounded with its own constant, in the same way as the
            // structure elevation, and the write is skipped if the parameter is missing.
            double roundedElevationFloor = RoundingUtils.GetRoundedLength(settings.ElevationFloor, Constants.HangerRounding.SINGLE_ELEVATION_FLOOR_ROUNDING);

            if (elevationFloor is null) return;
            elevationFloor.SetLength(roundedElevationFloor);
        }
    }
}
