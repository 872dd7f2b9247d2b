/*
 * Writes the parameters of a cable square-lock hanger onto its DirectShape in the same order as
 * the clevis assigner: base assignment, type and insulation values, hanger size, wire values, then
 * the name. Unlike that assigner, it derives directly from ParametersAssigner and its typed
 * overload is static. Wire values go through ParametersAssignerUtils together with the document's
 * rounding settings.
 */
using System;
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Hangers;
using DirectShapeManagement.Models;
using DirectShapeModel.Hangers.Settings;
using DirectShapeModel.Runners;
using DirectShapeParameters.TagsAssigners;
using DirectShapeRevitManagement.Settings;
using BradeLia.Revit.PropertyData;
using BradeLia.ConstraintSolver.Constraints.Interfaces;
using System.ComponentModel.Composition;
using DirectShapeParameters.ParametersAssigners.Base;

namespace DirectShapeParameters.ParametersAssigners
{
    [Export(typeof(IParametersAssigner))]
    internal class CableSquareLockHangerParametersAssigner : ParametersAssigner
    {
        public static void Assign(DirectShape directShape, CableSquareLockHangerSettings settings)
        {
            BaseParametersAssignment(directShape, settings);

            var document = directShape.Document;
            // The rounding settings are read from the shape's own document and are used only for
            // the wire values below.
            var roundingSettings = RoundingSettings.GetSettings(document);

            var typeParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Type);
            var hangerNameParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Name);

            var insulationSpecificationParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Insulation_Specification);
            var insulationThickness = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Insulation_Thickness);

            typeParameter.Set(settings.HangerVisualName);
            insulationSpecificationParameter.Set(settings.InsulationSpecification.Name);
            insulationThickness.Set(settings.InsulationSpecification.Thickness);
            
            AssignHangerSize(directShape, settings.MepSize);
            ParametersAssignerUtils.AssignWireParameters(directShape,settings, roundingSettings);

            // The name is computed after every other parameter in this pass has been written.
            var hangerName = HangerNamesCreator.GetName(directShape, settings);
            hangerNameParameter.Set(hangerName);
        }

        public override void Assign(DirectShape directShape, HangerSettings settings)
        {
            // Only CableSquareLockHangerSettings reach the typed overload; any other settings
            // leave the shape untouched.
            if(settings is CableSquareLockHangerSettings cable)
                Assign(directShape, cable);
        }

        public override Type SettingsType { get; set; } = typeof(CableSquareLockHangerSettings);
    }
}
