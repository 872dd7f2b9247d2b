/*
 * Assigns cable strap hanger parameters in this order: base values without a dimension record,
 * hanger type and insulation values, hanger size, the inherited toughwire values, and finally the
 * generated hanger name. The name is written after every other parameter set here.
 */
using System;
using System.ComponentModel.Composition;
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeParameters.ParametersAssigners;
using DirectShapeParameters.ParametersAssigners.Base;

namespace DirectShapeParameters.TagsAssigners
{
    [Export(typeof(IParametersAssigner))]
    public class CableStrapHangerParametersAssigner : ToughwireParametersAssigner
    {
        /// <summary>
        /// An instance method, unlike the static typed overloads of the other assigners, because it
        /// calls the inherited virtual AssignWireParameters.
        /// </summary>
        public void Assign(DirectShape directShape, CableStrapHangerSettings settings)
        {
            // No dimension record is passed for cable strap hangers.
            BaseParametersAssignment(directShape, settings, null);

            var hangerTypeParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Type);
            var hangerNameParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Name);
            var insulationSpecificationParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Insulation_Specification);
            var hangerThicknessParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Insulation_Thickness);

            hangerTypeParameter.Set(settings.HangerVisualName);
            insulationSpecificationParameter.Set(settings.InsulationSpecification.Name);
            hangerThicknessParameter.Set(settings.InsulationSpecification.Thickness);

            AssignHangerSize(directShape, settings.MepSize);
            // The wire step also clears the hardware parameters when it finishes.
            AssignWireParameters(directShape, settings);
            
            // GetName receives null and false as its last two arguments, the same call the strap
            // assigners make.
            var newHangerName = HangerNamesCreator.GetName(directShape, settings, null, false);
            hangerNameParameter.Set(newHangerName);
        }

        public override void Assign(DirectShape directShape, HangerSettings settings)
        {
            if (settings is CableStrapHangerSettings hangerSettings)
                Assign(directShape, hangerSettings);
        }

        public override Type SettingsType { get; set; } = typeof(CableStrapHangerSettings);
    }
}
