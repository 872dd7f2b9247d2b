/*
 * Assigns half strap hanger parameters. Every parameter is looked up first and written with a
 * null-conditional call, so a parameter the element lacks is skipped. Next come the hanger size
 * and the cleared hardware values, then the base assignment with no dimension record. The hanger
 * name is generated last, inside a guarded call that reports failure with the element id.
 */
using System;
using System.ComponentModel.Composition;
using Autodesk.Revit.DB;
using DirectShapeControl.DirectShapeUtils;
using DirectShapeControl.Extensions;
using DirectShapeControl.Model.Hangers;
using DirectShapeModel.Hangers.Settings;
using DirectShapeParameters.ParametersAssigners;
using BradeLia.Revit.Extensions;

namespace DirectShapeParameters.TagsAssigners
{
    [Export(typeof(IParametersAssigner))]
    public class HalfStrapHangerParametersAssigner : ParametersAssigner
    {
        /// <summary>
        /// Static, so it can be called directly with typed settings as well as through the override
        /// below.
        /// </summary>
        public static void Assign(DirectShape directShape, HalfStrapHangerSettings settings)
        {
            var document = directShape.Document;
            var hangerTypeParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Type);
            var hangerNameParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Name);
            var insulationSpecificationParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Insulation_Specification);
            var hangerThicknessParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Insulation_Thickness);
            var hangerPartThicknessParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Part_Thickness);
            var hangerPartGaugeParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Part_Gauge);
            var hangerStrapLengthParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Total_Strap_Length);

            hangerTypeParameter?.Set(settings.HangerVisualName);
            insulationSpecificationParameter?.Set(settings.InsulationSpecification.Name);
            hangerThicknessParameter?.Set(settings.InsulationSpecification.Thickness);
            // Part thickness is a fixed length and the gauge is a fixed text; neither comes from
            // settings.
            hangerPartThicknessParameter?.SetLength(0.0239);
            hangerPartGaugeParameter?.Set("24 GAUGE METAL");
            hangerStrapLengthParameter?.Set(settings.TotalStrapLength);

            // The size number is computed from the settings together with the document, not read
            // from settings.MepSize.
            var hangerSize = AssignerUtils.GetHangerSizeNumber(settings, document);
            AssignHangerSize(directShape, hangerSize);
            ParametersAssignerUtils.SetHardwareParametersEmpty(directShape, settings);

            // Base assignment runs after the strap-specific values here, whereas the cable strap
            // assigner runs it first.
            BaseParametersAssignment(directShape, settings, null);

            // Any failure while building or setting the name goes to RunSafe with a message naming
            // the parameter and the element id, or "null" when the direct shape is null.
            ExceptionsExtensions.RunSafe(() =>
            {
                var newHangerName = HangerNamesCreator.GetName(directShape, settings, null, false);
                hangerNameParameter?.Set(newHangerName);
            }, $"Parameter Assigner: failed to set {HangerSettingsParameters.Hanger_Name} parameter for half strap hanger {directShape?.Id.GetValue_Integer().ToString() ?? "null"}.");
        }

        public override void Assign(DirectShape directShape, HangerSettings settings)
        {
            if (settings is HalfStrapHangerSettings hangerSettings)
                Assign(directShape, hangerSettings);
        }

        public override Type SettingsType { get; set; } = typeof(HalfStrapHangerSettings);
    }
}
