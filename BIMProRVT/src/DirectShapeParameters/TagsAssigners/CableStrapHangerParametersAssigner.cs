/*
 * Assigns parameters for a cable strap hanger by building on ToughwireParametersAssigner. The
 * order is fixed: the base assignment runs with no dimensions, then the visual name and insulation
 * values are set, then the hanger size. After that, the inherited wire step writes the wire
 * values. The hanger name is generated and stored last, once all other parameters are in place.
 * MEF exports the class, and its override accepts only CableStrapHangerSettings.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Extensions;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeControl.Utils;
using DirectShapeModel;
using DirectShapeParameters.ParametersAssigners;
using DirectShapeParameters.ParametersAssigners.Base;
using System;
using System.ComponentModel.Composition;


namespace DirectShapeParameters.TagsAssigners
{
    [Export(typeof(IParametersAssigner))]
    public class CableStrapHangerParametersAssigner : ToughwireParametersAssigner
    {

        /// <summary>
        /// An instance method rather than static like the sibling assigners, because it calls the
        /// inherited protected AssignWireParameters.
        /// </summary>
        public void Assign(DirectShape directShape, CableStrapHangerSettings settings)
        {
            // No dimension row is passed; this hanger type has no size table here.
            BaseParametersAssignment(directShape, settings, null);

            Parameter hangerVisualName = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Type);
            Parameter hangerName = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Name);
            Parameter insulationSpecificationParam = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Insulation_Specification);
            Parameter insulationThicknessParam = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Insulation_Thickness);

            // The visual name and the insulation name and thickness are copied straight from the
            // settings.
            hangerVisualName.Set(settings.HangerVisualName);
            insulationSpecificationParam.Set(settings.InsulationSpecification.Name);
            insulationThicknessParam.Set(settings.InsulationSpecification.Thickness);

            // The size string comes from the settings' GetHangerSize extension.
            AssignHangerSize(directShape, settings.GetHangerSize());

            // Fills the wire, anchor, locking device and accessory parameters from the left wire
            // model.
            AssignWireParameters(directShape, settings);

            // The name is computed last, with no dimensions and false passed to
            // HangerNamesCreator.
            string name = HangerNamesCreator.GetName(directShape, settings, null, false);
            hangerName.Set(name);
        }

        public override Type SettingsType { get; set; } = typeof(CableStrapHangerSettings);

        /// <summary>
        /// Any settings type other than CableStrapHangerSettings is ignored.
        /// </summary>
        public override void Assign(DirectShape directShape, HangerSettings settings)
        {
            if (settings is not CableStrapHangerSettings hangerSettings) return;
            Assign(directShape, hangerSettings);
        }
        #region Constructors

        public CableStrapHangerParametersAssigner()
        {
            
        }

        #endregion
    }
}
