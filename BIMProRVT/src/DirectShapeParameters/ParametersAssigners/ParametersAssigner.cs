/*
 * Serves as the base for hanger assigners, which declare a settings type and implement Assign, and
 * holds the parameter-writing steps they share. BaseParametersAssignment is the entry point. It
 * sets the bottom-of values from the first connected MEP element, the level and the system
 * abbreviation. When the settings support inserts, it sets the insulation insert parameters, and
 * for mono hangers with rod dimensions it sets the single-rod parameters. Most helpers look each
 * parameter up on the DirectShape and skip the write when the shape lacks it. For multi hangers,
 * insert descriptions are built by grouping round MEP sizes by diameter.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using DirectShapeControl.DirectShapeUtils;
using DirectShapeControl.Extensions;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Dimensions.Base;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeControl.Static;
using DirectShapeControl.Utils;
using DirectShapeManagement.Utils;
using DirectShapeModel.Hangers.Dimensions.Base;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Revit.Extensions;
using Galrinix;
using Galrinix.Revit;
using DirectShapeParameters.TagsAssigners;
using DirectShapeManagement.Models;
using DirectShapeModel;

namespace DirectShapeParameters.ParametersAssigners
{
    public abstract class ParametersAssigner : IParametersAssigner
    {
        public abstract Type SettingsType { get; set; }

        public abstract void Assign(DirectShape directShape, HangerSettings settings);

        /// <summary>
        /// The dimensions argument is optional, and without it the single-rod step is skipped even
        /// for mono hangers.
        /// </summary>
        public static void BaseParametersAssignment(DirectShape directShape, HangerSettings settings, HangerDimensions dimensions = null)
        {
            SetBottomOfParameters(directShape, settings);

            var levelParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Level);
            levelParameter?.Set(settings.Level);

            // A null or empty abbreviation leaves the parameter as it was instead of clearing it.
            if (!string.IsNullOrEmpty(settings.SystemAbbreviation))
            {
                var systemAbbreviationParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_System_Abbreviation);
                systemAbbreviationParameter?.Set(settings.SystemAbbreviation);
            }

            if (settings is IInsulationInsertable insulationInsertableSetttings)
            {
                ExceptionsExtensions.RunSafe(
                    () =>
                    {
                        var insulationInsertTypeParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Insulation_Insert_Type);
                        var insulationInsertSizeParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Insulation_Insert_Size);
                        // Insert values are written only when both parameters exist,
                        // IncludeInsulation is exactly true and an overall insulation size is
                        // given. Otherwise both parameters keep their current values.
                        if (insulationInsertTypeParameter != null && insulationInsertSizeParameter != null
                                                                  && settings.IncludeInsulation == true && settings.InsulationSpecification.OveralSize != null)
                        {
                            var insulationInsertType = insulationInsertableSetttings.InsulationInsert.GetDescription();
                            // Fills the insert description and quantity parameters before the type
                            // and size are written.
                            SetInsulationInsertParameter(directShape, settings);

                            insulationInsertTypeParameter.Set(insulationInsertType);
                            // With no insert, the type parameter still receives the no-insert
                            // description while the size is cleared.
                            if (insulationInsertableSetttings.InsulationInsert == InsulationInsertsTypes.Insert_None)
                            {
                                insulationInsertSizeParameter.ClearValue();
                                return;
                            }

                            // The overall size is held as text and is converted to decimal feet,
                            // Revit's internal length unit, before it is stored.
                            insulationInsertSizeParameter.Set(AssignerUtils.ConvertStringMeasurementToDoubleFeet(settings.InsulationSpecification.OveralSize));
                        }
                    },
                    $"Parameter Assigner: failed to set insulation insert parameters for hanger {directShape?.Id.GetValue_Integer().ToString() ?? "null"}.");
            }

            // Only MonoRodHangerDimensions are handled here, and any other dimension type falls
            // through with no further work.
            if (settings is MonoHangerSettings monoHangerSettings && dimensions != null)
            {
                switch (dimensions)
                {
                    case MonoRodHangerDimensions monoRodHangerDimensions:
                        {
                            ExceptionsExtensions.RunSafe(() => { AssignSingleRodMonoHangerParams(directShape, monoHangerSettings, monoRodHangerDimensions); },
                                $"Parameter Assigner: failed to set parameters for single rod hanger {directShape?.Id.GetValue_Integer().ToString() ?? "null"}.");
                            return;
                        }
                }
            }


        }

        /// <summary>
        /// Writes the structure elevation and then the floor elevation, each rounded by its own
        /// constant.
        /// </summary>
        protected static void AssignSingleElevationParameters(DirectShape directShape, MonoHangerSettings settings)
        {
            AssignElevationStructure(directShape, settings);
            SetSingleElevationFloor(directShape, settings);
        }

        protected static void AssignElevationStructure(DirectShape directShape, MonoHangerSettings settings)
        {
            var structureParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Single_Elevation_Structure);

            // The rounded value is computed before the null check, so a missing parameter only
            // skips the write.
            var roundedValue = RoundingUtils.GetRoundedLength(settings.ElevationFromStructure, DirectShapeControl.Static.Constants.HangerRounding.SINGLE_ELEVATION_STRUCTURE_ROUNDING);
            if (structureParameter == null) return;

            structureParameter.SetLength(roundedValue);
        }

        public static void AssignSingleRodMonoHangerParams(DirectShape directShape, MonoHangerSettings settings, MonoRodHangerDimensions dimensions)
        {
            // Non-draft global hanger settings are loaded on each call and passed on to the rod
            // step.
            GlobalHangerSettingStoringUtils storingUtils = new GlobalHangerSettingStoringUtils(isDraft:false);
            var globalSettings = storingUtils.GetSettings();

            var typeParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Type);
            var nameParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Name);
            var insulationSpecificationParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Insulation_Specification);
            var insulationThickness = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Insulation_Thickness);


            typeParameter?.Set(settings.HangerVisualName);
            if (insulationSpecificationParameter != null)
                insulationSpecificationParameter.Set(settings.InsulationSpecification.Name);
            // The thickness is written from its display value, unlike the cable unistrut assigner,
            // which uses Thickness.
            insulationThickness?.Set(settings.InsulationSpecification.Thickness_DisplayValue);

            AssignHangerSize(directShape, settings.GetHangerSize(dimensions));

            // Rod parameters and the name are each wrapped in their own RunSafe call. Each call's
            // message carries the element id, or "null" when the shape is null.
            ExceptionsExtensions.RunSafe(() => { ParametersAssignerUtils.SetRodParameters(directShape, dimensions, settings, globalSettings); },
                    $"Parameter Assigner: failed to set rod parameters for single rod hanger {directShape?.Id.GetValue_Integer().ToString() ?? "null"}.");

            ExceptionsExtensions.RunSafe(() =>
            {
                var hangerName = HangerNamesCreator.GetName(directShape, settings);
                nameParameter?.Set(hangerName);
            },
                $"Parameter Assigner: failed to set {HangerSettingsParameters.Hanger_Name} parameter for single rod hanger {directShape?.Id.GetValue_Integer().ToString() ?? "null"}.");
        }

        protected static void AssignHangerSize(DirectShape directShape, double hangerSize)
        {
            var sizeParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Size);

            // The size is turned into a fractional-inch display value before it is written.
            var hangerSizeDisplayValue = LengthUtils.ConvertTo(hangerSize, LengthUnits.FractionalInches);

            sizeParameter.Set(hangerSizeDisplayValue);
        }

        private static double GetOffsetFromLevel(Element element)
        {
            // Fabrication parts report their bottom elevation directly. Other elements use the
            // centerline offset minus half the outer height.
            if (element is FabricationPart fabricationPart)
            {
                return fabricationPart.BottomOfPartElevation;
            }
            var size = MepUtils.GetOuterMepSize(element);

            var radius = size.Height / 2.0;

            // The offset falls back from RBS_OFFSET_PARAM to INSTANCE_FREE_HOST_OFFSET_PARAM, then
            // to 0. For example, an offset of 10.0 with a height of 0.5 gives 9.75.
            var offset = element.get_Parameter(BuiltInParameter.RBS_OFFSET_PARAM)?.AsDouble()
                         ?? element.get_Parameter(BuiltInParameter.INSTANCE_FREE_HOST_OFFSET_PARAM)?.AsDouble()
                         ?? 0;

            // bottom of pipe
            return offset - radius;
        }

        /// <summary>
        /// Only mono hangers get these values, and they come from the first MEP id. A missing id,
        /// element or MEP system leaves both parameters untouched.
        /// </summary>
        private static void SetBottomOfParameters(DirectShape directShape, HangerSettings settings)
        {
            var insulationParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Bottom_Of_Insulation);
            var pipeParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Bottom_Of_Pipe);

            if (!(settings is MonoHangerSettings))
            {
                return;
            }

            var mepId = settings.MepIds.FirstOrDefault();

            if (mepId == null)
            {
                return;
            }

            var doc = directShape.Document;

            var mepElement = doc.GetElement(mepId);
            if (mepElement == null)
            {
                return;
            }
            var mepSystem = mepElement.GetMepSystem();
            if (mepSystem == null)
            {
                return;
            }
            var insulationThck = mepSystem.GetInsulationThickness();
            var bottomPipeOffset = GetOffsetFromLevel(mepElement);
            // The insulation thickness of the MEP system is added to the bottom elevation. For
            // example, 9.75 ft plus 0.125 ft gives 9.875 ft.
            var bottomInsulationOffset = bottomPipeOffset + insulationThck;

            insulationParameter?.Set(bottomPipeOffset);

            pipeParameter?.Set(bottomInsulationOffset);
        }

        /// <summary>
        /// Settings without insert support are left alone. With no insert, the description is
        /// cleared and the quantity stays as it was.
        /// </summary>
        private static void SetInsulationInsertParameter(DirectShape directShape, HangerSettings settings)
        {
            if (!(settings is IInsulationInsertable insulationInsertableSetttings))
            {
                return;
            }
            var doc = directShape.Document;
            var insulationInsertTypeParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Insulation_Insert);
            var insulationInsertCount = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Insulation_Insert_Quantity);

            if (insulationInsertableSetttings.InsulationInsert == InsulationInsertsTypes.Insert_None)
            {
                insulationInsertTypeParameter?.ClearValue();
                return;
            }

            var insulationInserts = insulationInsertableSetttings.InsulationInsert.GetDescription();
            // Single hangers keep a quantity of 1 and the plain insert description.
            var count = 1;
            if (settings is IMultiHangerSettings)
            {
                // MEP ids whose element is missing, or whose primary size is null, are dropped
                // from the sizes.
                var mepSizes = settings.MepIds?
                    .Select(mepId =>
                    {
                        var mepElement = doc.GetElement(mepId);
                        if (mepElement is null)
                            return null;
                        return mepElement.GetMainPrimaryMepSize(false, true);
                    })
                    .Where(size => size != null);

                if (mepSizes is null)
                    return;

                // The quantity counts every remaining size, including non-round ones that the
                // description leaves out. Because the query is deferred, this count and the
                // grouping each repeat the element lookups.
                count = mepSizes.Count();

                // Only round sizes, where width equals height, are grouped by diameter for the
                // description.
                var diametersGrouped = mepSizes
                    .Where(size => size.Width == size.Height)
                    .GroupBy(diameter => diameter.Width);

                // Each diameter group yields "(count) diameter insert", and the groups are joined
                // with " & ". For example, two pipes of one diameter and one of another give two
                // parts.
                var mepDiameters = diametersGrouped.Select(d => $"{GetCountDiameterStringPart(d)} {GetInsulationInsertDescription(insulationInsertableSetttings, d.Key)}");
                insulationInserts = string.Join(" & ", mepDiameters);
            }

            insulationInsertCount?.Set(count);
            insulationInsertTypeParameter?.Set(insulationInserts);
        }

        private static string GetCountDiameterStringPart(IGrouping<double, MepSize> mepDiameters)
        {
            // The group key is read as fractional feet-inches and shown in fractional inches, and
            // a null group formats as 0.
            var diameter = ConvertLengthUnits(mepDiameters?.Key ?? 0, LengthUnits.FractionalFootInches, LengthUnits.FractionalInches).DisplayValue;
            return $"({mepDiameters?.Count()}) {diameter}";
        }

        private static string GetInsulationInsertDescription(IInsulationInsertable insulationInsertable, double mepSize)
        {
            // The insert type is chosen per diameter, so groups of different sizes can name
            // different inserts.
            return insulationInsertable.GetInsulationInsert(mepSize).GetDescription();
        }

        private static Length ConvertLengthUnits(double value, LengthUnits originalUnits, LengthUnits targetUnits)
        {
            // Builds a Length in the source unit, reads it in the target unit through the indexer,
            // and wraps the result in a new Length in the target unit.
            var valueInOriginalUnit = new Length(value, originalUnits);
            var convertedValue = valueInOriginalUnit[targetUnits];
            return new Length(convertedValue, targetUnits);
        }

        private static void SetSingleElevationFloor(DirectShape directShape, MonoHangerSettings settings)
        {
            var floorParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Single_Elevation_Floor);

            // As with the structure elevation, rounding happens first, and a missing floor
            // parameter only skips the write.
            var roundedValue = RoundingUtils.GetRoundedLength(settings.ElevationFloor, DirectShapeControl.Static.Constants.HangerRounding.SINGLE_ELEVATION_FLOOR_ROUNDING);
            if (floorParameter == null) return;

            floorParameter.SetLength(roundedValue);
        }
    }
}
