/*
 * Assigns parameters for a half strap hanger. It sets the visual name, the insulation values, a
 * fixed part thickness and gauge label, the total strap length and the hanger size. It then
 * empties the hardware parameters and runs the shared base assignment with no dimensions. Finally
 * it writes the hanger name inside RunSafe, so a failure there is reported with a message instead
 * of stopping the call. Every parameter write is null-conditional, so a parameter missing from the
 * element is simply skipped.
 */
using System;
using System.ComponentModel.Composition;
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeControl.Utils;
using DirectShapeModel.Hangers.Settings;
using DirectShapeParameters.ParametersAssigners;
using BradeLia.Revit.Extensions;
using DirectShapeControl.DirectShapeUtils;
using DirectShapeControl.Extensions;


namespace DirectShapeParameters.TagsAssigners
{
    [Export(typeof(IParametersAssigner))]
    public class HalfStrapHangerParametersAssigner : ParametersAssigner
    {
        #region Constructors

        public HalfStrapHangerParametersAssigner()
        {
        }

        #endregion

        public static void Assign( DirectShape directShape, HalfStrapHangerSettings settings)
        {

            Document document = directShape.Document;
            
            // All seven parameters are looked up before any value is written.
            Parameter hangerVisualName = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Type);
            Parameter hangerNameParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Name);
            Parameter insulationSpecificationParam = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Insulation_Specification);
            Parameter insulationThicknessParam = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Insulation_Thickness);
            Parameter partThickness = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Part_Thickness);
            Parameter partGage = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Part_Gauge);
            Parameter strapLength = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Total_Strap_Length);

            // The ?. operator skips any parameter the lookup did not return.
            hangerVisualName?.Set(settings.HangerVisualName);
            insulationSpecificationParam?.Set(settings.InsulationSpecification.Name);
            insulationThicknessParam?.Set(settings.InsulationSpecification.Thickness);
            // The part thickness and gauge text are fixed constants, not read from the settings,
            // so every half strap gets the same values.
            partThickness?.SetLength(0.0239);
            partGage?.Set("24 GAUGE METAL");
            // The strap length comes directly from TotalStrapLength.
            strapLength?.Set(settings.TotalStrapLength);

            AssignHangerSize(directShape, settings.GetHangerSize());

            // Hardware parameters are emptied after the strap values are set and before the base
            // assignment.
            ParametersAssignerUtils.SetHardwareParametersEmpty(directShape, settings);

            // The base assignment gets null dimensions and runs after the hanger-specific values
            // above.
            BaseParametersAssignment(directShape, settings, null);

            // The name step runs through RunSafe; if it fails, the message below is used.
            ExceptionsExtensions.RunSafe(() =>
            {
                // The name is generated from the element and settings, with no dimensions and
                // false passed.
                string name = HangerNamesCreator.GetName(directShape, settings, null, false);
                hangerNameParameter?.Set(name);
            },
            $"Parameter Assigner: failed to set {HangerSettingsParameters.Hanger_Name} parameter for half strap hanger " +
            $"{directShape?.Id.GetValue_Integer().ToString() ?? "null"}.", null);
        }

        #region Overrides

        public override Type SettingsType { get; set; } = typeof(HalfStrapHangerSettings);

        /// <summary>
        /// Non-matching settings return early; only HalfStrapHangerSettings reaches the static
        /// Assign.
        /// </summary>
        public override void Assign(DirectShape directShape, HangerSettings settings)
        {
            if (settings is not HalfStrapHangerSettings hangerSettings) return;
                Assign(directShape, hangerSettings);
        }

        #endregion
    }
}
