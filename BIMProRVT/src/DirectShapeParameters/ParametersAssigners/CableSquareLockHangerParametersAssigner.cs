/*
 * Writes a cable square-lock hanger DirectShape's parameters from its settings. It sets the base
 * values, the type and insulation values and the hanger size. It then sets wire values using the
 * document's rounding settings, and last the generated hanger name. The typed Assign is static and
 * can be called directly; the HangerSettings override is the path the manager uses.
 */
using System;
using System.ComponentModel.Composition;
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Hangers;
using DirectShapeManagement.Models;
using DirectShapeModel.Hangers.Settings;
using DirectShapeParameters.TagsAssigners;
using DirectShapeRevitManagement.Settings;

namespace DirectShapeParameters.ParametersAssigners
{
    [Export(typeof(IParametersAssigner))]
    class CableSquareLockHangerParametersAssigner : ParametersAssigner
    {
        public override Type SettingsType { get; set; } = typeof(CableSquareLockHangerSettings);

        public static void Assign(DirectShape directShape, CableSquareLockHangerSettings settings)
        {
            BaseParametersAssignment(directShape, settings);

            // Rounding settings are read once from the shape's document and passed to the wire
            // assignment below.
            var context = RoundingSettings.GetSettings(directShape.Document);

            //Assigning Visual Family Data
            Parameter typeParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Type);
            Parameter hangerNameParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Name);
            Parameter insulationSpecification = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Insulation_Specification);
            Parameter insulationThickness = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Insulation_Thickness);

            typeParameter.Set(settings.HangerVisualName);
            insulationSpecification.Set(settings.InsulationSpecification.Name);
            insulationThickness.Set(settings.InsulationSpecification.Thickness);

            //Assigning Hanger Size
            AssignHangerSize(directShape, settings.GetHangerSize());
            // Unlike the clevis assigner, wire values go through ParametersAssignerUtils together
            // with the rounding context.
            ParametersAssignerUtils.AssignWireParameters(directShape, settings, context);
            //Asigning Hanger Name
            var hangerName = HangerNamesCreator.GetName(directShape, settings);
            hangerNameParameter.Set(hangerName);
        }

        public override void Assign(DirectShape directShape, HangerSettings settings)
        {
            // Settings of any other type leave the shape unchanged.
            if (settings is CableSquareLockHangerSettings state)
                Assign(directShape, state);
        }
    }
}
