/*
 * Assigns parameters for a round strap hanger, in the same steps as the half strap assigner. It
 * copies the visual name, insulation values and strap length from the settings, and writes a fixed
 * part thickness and gauge text. It then sets the hanger size, empties the hardware parameters and
 * runs the shared base assignment with no dimensions. Last, it generates and stores the hanger
 * name inside RunSafe, so a naming failure yields a message rather than ending the call.
 * Parameters that the lookup does not return are skipped through null-conditional writes.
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
using DirectShapeModel.Hangers;
using DirectShapeControl.Extensions;


namespace DirectShapeParameters.TagsAssigners
{
    [Export(typeof(IParametersAssigner))]
    public class RoundStrapHangerParametersAssigner : ParametersAssigner
    {
        #region Constructors

        public RoundStrapHangerParametersAssigner()
        {
        }

        #endregion

        public static void Assign( DirectShape directShape, RoundStrapHangerSettings settings)
        {

            Document document = directShape.Document;
            
            // Each target parameter is fetched once, up front.
            Parameter hangerVisualName = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Type);
            Parameter hangerNameParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Name);
            Parameter insulationSpecificationParam = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Insulation_Specification);
            Parameter insulationThicknessParam = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Insulation_Thickness);
            Parameter partThickness = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Part_Thickness);
            Parameter partGage = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Part_Gauge);
            Parameter strapLength = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Total_Strap_Length);

            // A parameter absent from the element is skipped by ?. instead of throwing.
            hangerVisualName?.Set(settings.HangerVisualName);
            insulationSpecificationParam?.Set(settings.InsulationSpecification.Name);
            insulationThicknessParam?.Set(settings.InsulationSpecification.Thickness);
            // The thickness and gauge label are constants shared by every round strap, independent
            // of the settings.
            partThickness?.SetLength(0.0239);
            partGage?.Set("24 GAUGE METAL");
            // The strap length is taken as-is from TotalStrapLength.
            strapLength?.Set(settings.TotalStrapLength);

            // The hanger size string is produced by the settings' GetHangerSize extension.
            AssignHangerSize(directShape, settings.GetHangerSize());


            // Hardware parameters are emptied before the base assignment runs.
            ParametersAssignerUtils.SetHardwareParametersEmpty(directShape, settings);

            // The base assignment receives no dimension row.
            BaseParametersAssignment(directShape, settings, null);

            // The naming step is wrapped so that an exception from HangerNamesCreator or Set is
            // reported rather than rethrown.
            ExceptionsExtensions.RunSafe(() =>
            {
                string name = HangerNamesCreator.GetName(directShape, settings, null, false);
                hangerNameParameter?.Set(name);
            },
            $"Parameter Assigner: failed to set {HangerSettingsParameters.Hanger_Name} parameter for round strap hanger " +
            $"{directShape?.Id.GetValue_Integer().ToString() ?? "null"}.", null);
        }
        
        #region Overrides

        public override Type SettingsType { get; set; } = typeof(RoundStrapHangerSettings);

        public override void Assign(DirectShape directShape, HangerSettings settings)
        {
            // Only RoundStrapHangerSettings proceeds to the static Assign; others return.
            if (settings is not RoundStrapHangerSettings hangerSettings) return;
                Assign(directShape, hangerSettings);
        }

        #endregion
    }
}
