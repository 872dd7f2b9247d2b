/*
 * Exported through MEF as an IParametersAssigner for SplitRingHangerSettings. The override ignores
 * settings of any other type and forwards matching ones to the static Assign. That method looks up
 * dimensions by MEP size, then writes the base parameters and the single elevation parameters. No
 * rod parameters are written.
 */
using System;
using System.ComponentModel.Composition;
using Autodesk.Revit.DB;
using DirectShapeControl.Extensions;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Dimensions;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeParameters.ParametersAssigners;

namespace DirectShapeParameters.TagsAssigners
{
    [Export(typeof(IParametersAssigner))]
    public class SplitRingHangerParametersAssigner : ParametersAssigner
    {
        public static void Assign(DirectShape directShape, SplitRingHangerSettings settings)
        {
            //no need to set rods settings because they are still hidden

            var dimensions = SplitRingHangerDimensions.GetDimensionsBySize(settings.MepSize);
            BaseParametersAssignment(directShape, settings, dimensions);
            AssignSingleElevationParameters(directShape, settings);
        }

        public override void Assign(DirectShape directShape, HangerSettings settings)
        {
            if (settings is SplitRingHangerSettings ringHangerSettings)
            {
                Assign(directShape, ringHangerSettings);
            }
        }

        public override Type SettingsType { get; set; } = typeof(SplitRingHangerSettings);
    }
}
