/*
 * Writes the parameters of a cable clevis hanger onto its DirectShape. The composition container
 * exports it as an IParametersAssigner, and the manager calls the general Assign override, which
 * passes only CableClevisHangerSettings on to the typed overload. That overload runs the base
 * assignment, then sets the type and insulation values, then the size and wire values through
 * inherited helpers, and writes the hanger name last.
 */
using System;
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Hangers;
using DirectShapeModel.Hangers.Settings.Cable;
using BradeLia.Revit.PropertyData;
using BradeLia.ConstraintSolver.Constraints.Interfaces;
using System.ComponentModel.Composition;
using DirectShapeModel.Visuals;
using DirectShapeModel.Visuals.Conduit;
using BradeLia.Revit.Constants;
using BradeLia.Revit.Services;
using DirectShapeParameters.ParametersAssigners.Base;

namespace DirectShapeParameters.ParametersAssigners
{
    [Export(typeof(IParametersAssigner))]
    internal class CableClevisHangerParametersAssigner : ToughwireParametersAssigner
    {
        public void Assign(DirectShape directShape, CableClevisHangerSettings settings)
        {
            BaseParametersAssignment(directShape, settings);

            var typeParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Type);
            var hangerNameParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Name);

            var insulationSpecificationParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Insulation_Specification);
            var insulationThickness = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Insulation_Thickness);

            typeParameter.Set(settings.HangerVisualName);
            insulationSpecificationParameter.Set(settings.InsulationSpecification.Name);
            insulationThickness.Set(settings.InsulationSpecification.Thickness);

            AssignHangerSize(directShape, settings.MepSize);
            AssignWireParameters(directShape, settings);
            
            var hangerName = HangerNamesCreator.GetName(directShape, settings);
            hangerNameParameter.Set(hangerName);
        }
        
        public override void Assign(DirectShape directShape, HangerSettings settings)
        {
            // Settings of any other type are ignored without error and leave the shape unchanged.
            if(settings is CableClevisHangerSettings mono)
                Assign(directShape, mono);
        }

        /// <summary>
        /// The manager indexes the assigner under this key, so it must name the exact settings type
        /// that the override accepts.
        /// </summary>
        public override Type SettingsType { get; set; } = typeof(CableClevisHangerSettings);
    }
}
