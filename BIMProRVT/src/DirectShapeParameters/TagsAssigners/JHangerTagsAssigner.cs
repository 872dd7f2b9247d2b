/*
 * Writes a J hanger DirectShape's parameters. J hanger dimensions are looked up from the settings'
 * MEP size and passed to the shared base assignment, and the single-elevation parameters are set
 * after that. MEF exports the class as an IParametersAssigner.
 */
using System;
using System.ComponentModel.Composition;
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Hangers.Dimensions;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeParameters.ParametersAssigners;

namespace DirectShapeParameters.TagsAssigners
{
    [Export(typeof(IParametersAssigner))]
    // ReSharper disable once InconsistentNaming
    public class JHangerTagsAssigner: ParametersAssigner
    {
        public override Type SettingsType { get; set; } = typeof( JHangerSettings );

        public static void Assign(DirectShape directShape, JHangerSettings settings)
        {
            JHangerDimensions JHangerDimensions = JHangerDimensions.GetDimensionsBySize(settings.MepSize);

            BaseParametersAssignment(directShape, settings, JHangerDimensions);
            AssignSingleElevationParameters(directShape, settings);
        }

        public override void Assign(DirectShape directShape, DirectShapeControl.Model.Hangers.HangerSettings settings)
        {
            // A settings object of another type, or null, does not match, and the call then does
            // nothing.
            if (settings is JHangerSettings JHangerSettings)
            {
                Assign(directShape, JHangerSettings);
            }
        }
    }
}
