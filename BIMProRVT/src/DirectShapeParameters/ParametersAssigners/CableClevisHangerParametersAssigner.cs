/*
 * Writes a cable clevis hanger DirectShape's parameters from its settings in a fixed order: shared
 * base assignment, type and insulation values, hanger size, toughwire values, and last the
 * generated hanger name. The HangerSettings override is the entry the assigner manager calls, and
 * it forwards only matching settings to the typed method.
 */
using System;
using System.ComponentModel.Composition;
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Hangers;
using DirectShapeModel.Hangers.Settings.Cable;
using DirectShapeParameters.ParametersAssigners.Base;

namespace DirectShapeParameters.ParametersAssigners
{
    [Export(typeof(IParametersAssigner))]
    class CableClevisHangerParametersAssigner : ToughwireParametersAssigner
    {
        /// <summary>
        /// The manager registers this assigner under this key, so only settings whose runtime type
        /// is exactly CableClevisHangerSettings are routed here.
        /// </summary>
        public override Type SettingsType { get; set; } = typeof(CableClevisHangerSettings);

        public void Assign(DirectShape directShape, CableClevisHangerSettings settings)
        {
            BaseParametersAssignment(directShape, settings);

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

            AssignWireParameters(directShape, settings);
            //Asigning Hanger Name
            var hangerName = HangerNamesCreator.GetName(directShape, settings);
            hangerNameParameter.Set(hangerName);
        }

        public override void Assign(DirectShape directShape, HangerSettings settings)
        {
            // Any other settings type is ignored without writing anything.
            if (settings is CableClevisHangerSettings state)
                Assign(directShape, state);
        }
    }
}
