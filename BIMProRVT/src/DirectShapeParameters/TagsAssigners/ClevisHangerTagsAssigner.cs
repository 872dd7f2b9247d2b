/*
 * Writes a clevis hanger DirectShape's parameters. Dimensions are looked up from the settings' MEP
 * size and passed to the shared base assignment, and the single-elevation parameters are set after
 * that. MEF exports the class as an IParametersAssigner.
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
    public class ClevisHangerTagsAssigner: ParametersAssigner
    {
        public override Type SettingsType { get; set; } = typeof( ClevisHangerSettings );

        public static void Assign(DirectShape directShape, ClevisHangerSettings settings)
        {
            // The dimensions depend only on MepSize. The rest of the settings reach the element
            // through the base and elevation steps.
            ClevisHangerDimensions clevisHangerDimensions = ClevisHangerDimensions.GetDimensionsBySize(settings.MepSize);

            BaseParametersAssignment(directShape, settings, clevisHangerDimensions);
            AssignSingleElevationParameters(directShape, settings);
        }

        public override void Assign(DirectShape directShape, DirectShapeControl.Model.Hangers.HangerSettings settings)
        {
            // Settings of any other type, or null, fail this match, so the element is left
            // unchanged.
            if (settings is ClevisHangerSettings clevisHangerSettings)
            {
                Assign(directShape, clevisHangerSettings);
            }
        }
    }
}
