/*
 * Assigns parameters for adjustable swivel ring hangers: it picks dimensions by MEP size, then
 * runs the shared base assignment and the single-elevation assignment.
 */
using System;
using System.ComponentModel.Composition;
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Dimensions;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeParameters.ParametersAssigners;

namespace DirectShapeParameters.TagsAssigners
{
    [Export(typeof(IParametersAssigner))]
    public class AdjustableSwivelRingHangerParametersAssigner : ParametersAssigner
    {
        public static void Assign(DirectShape directShape, AdjustableSwivelRingHangerSettings settings)
        {
            var hangerDimension = AdjustableSwivelRingHangerDimensions.GetDimensionsBySize(settings.MepSize);

            BaseParametersAssignment(directShape, settings, hangerDimension);
            AssignSingleElevationParameters(directShape, settings);
        }

        /// <summary>
        /// Settings of any other type are ignored, so the call does nothing instead of failing.
        /// </summary>
        public override void Assign(DirectShape directShape, HangerSettings settings)
        {
            if (settings is AdjustableSwivelRingHangerSettings swivelRingHangerSettings)
                Assign(directShape, swivelRingHangerSettings);
        }

        /// <summary>
        /// Names the settings type this assigner handles; it matches the type check in Assign.
        /// </summary>
        public override Type SettingsType { get; set; } = typeof(AdjustableSwivelRingHangerSettings);
    }
}
