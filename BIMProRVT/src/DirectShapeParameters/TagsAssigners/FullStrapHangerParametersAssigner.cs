/*
 * Writes a full strap hanger DirectShape's parameters. Seven parameters are fetched by name, and
 * the ones found are set from the settings or from fixed thickness and gauge values. The hanger
 * size, the emptied hardware fields and the shared base assignment are then applied. The hanger
 * name is built last and written inside RunSafe, with a message that carries the element id. MEF
 * exports the class as an IParametersAssigner, and the override passes only
 * FullStrapHangerSettings on to the static method.
 */
using System;
using System.ComponentModel.Composition;
using Autodesk.Revit.DB;
using DirectShapeControl.DirectShapeUtils;
using DirectShapeControl.Extensions;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Dimensions;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeModel.Hangers.Settings;
using DirectShapeParameters.ParametersAssigners;
using BradeLia.Revit.Extensions;
using LengthUnits = BradeLia.Maths.Units.LengthUnits;

namespace DirectShapeParameters.TagsAssigners
{
    [Export(typeof(IParametersAssigner))]
    // ReSharper disable once InconsistentNaming
    public class FullStrapHangerParametersAssigner: ParametersAssigner
    {
        public override Type SettingsType { get; set; } = typeof( FullStrapHangerSettings );

        public static void Assign(DirectShape directShape, FullStrapHangerSettings settings)
        {
            var rvtDoc = directShape.Document;

            // Each lookup result is used with ?. below, so a null result skips only that one
            // parameter and the other sets still run.
            Parameter hangerTypeParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Type);
            Parameter hangerNameParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Name);
            Parameter insulationSpecification = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Insulation_Specification);
            Parameter insulationThicknessParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Insulation_Thickness);
            Parameter hangerThicknessParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Part_Thickness);
            Parameter hangerPartGauge = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Part_Gauge);
            Parameter hangerTotalStrapLength = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Total_Strap_Length);

            hangerTypeParameter?.Set(settings.HangerVisualName);
            insulationSpecification?.Set(settings.InsulationSpecification.Name);
            insulationThicknessParameter?.Set(settings.InsulationSpecification.Thickness);
            // Thickness and gauge are constants here rather than values from the settings, so
            // every full strap hanger gets the same two values.
            hangerThicknessParameter?.SetLength(0.0239);
            hangerPartGauge?.Set("24 GAUGE METAL");
            hangerTotalStrapLength?.Set(settings.TotalStrapLength);

            // Unlike the clevis, J and teardrop paths, no dimensions object is looked up here. The
            // size comes from the settings, and the hardware parameters are cleared.
            AssignHangerSize(directShape, settings.GetHangerSize());
            ParametersAssignerUtils.SetHardwareParametersEmpty(directShape, settings);
            
            BaseParametersAssignment(directShape, settings);

            // Naming runs after every other assignment and is the only step wrapped in RunSafe.
            // This text identifies the Hanger_Name parameter and the element id.
            string exceptionText =
                $"Parameter Assigner: failed to set {HangerSettingsParameters.Hanger_Name} parameter for full strap hanger {directShape?.Id.GetValue_Integer()}.";
            ExceptionsExtensions.RunSafe(() =>
            {
                var name = HangerNamesCreator.GetName(directShape, settings);
                hangerNameParameter?.Set(name);
            }, exceptionText );
        }
        
        public override void Assign(DirectShape directShape, DirectShapeControl.Model.Hangers.HangerSettings settings)
        {
            if (settings is FullStrapHangerSettings fullStrapHangerSettings)
            {
                Assign(directShape, fullStrapHangerSettings);
            }
        }
    }
}
