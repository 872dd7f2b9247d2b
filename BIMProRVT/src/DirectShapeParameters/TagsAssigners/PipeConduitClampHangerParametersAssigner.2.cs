/*
 * Assigns pipe and conduit clamp hanger parameters: dimensions for the MEP size come from
 * AS270ConduitClampHangerDimensions, then the shared base and single-elevation steps run.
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
    public class PipeConduitClampHangerParametersAssigner : ParametersAssigner
    {
        public static void Assign(DirectShape directShape, PipeConduitClampHangerSettings settings)
        {
            var hangerDimension = AS270ConduitClampHangerDimensions.GetDimensionsBySize(settings.MepSize);

            // Base parameters are written before the single-elevation ones, and both steps receive
            // the same settings object.
            BaseParametersAssignment(directShape, settings, hangerDimension);
            AssignSingleElevationParameters(directShape, settings);
        }

        public override void Assign(DirectShape directShape, HangerSettings settings)
        {
            // Settings of another type are skipped without error.
            if (settings is PipeConduitClampHangerSettings pipeConduitClampHangerSettings)
                Assign(directShape, pipeConduitClampHangerSettings);
        }

        public override Type SettingsType { get; set; } = typeof(PipeConduitClampHangerSettings);
    }
}
