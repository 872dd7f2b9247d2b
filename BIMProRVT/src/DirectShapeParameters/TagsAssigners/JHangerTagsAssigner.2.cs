/*
 * Writes the tag parameters of a J hanger DirectShape. It looks up dimensions by the settings' MEP
 * size, passes them to the shared base assignment, and then writes the single-elevation
 * parameters. The MEF export makes the class available as an IParametersAssigner.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Dimensions;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeParameters.ParametersAssigners;
using System;
using System.ComponentModel.Composition;

namespace DirectShapeParameters.TagsAssigners;

[Export(typeof(IParametersAssigner))]
public class JHangerTagsAssigner : ParametersAssigner
{
    public override Type SettingsType { get; set; } = typeof(JHangerSettings);

    public static void Assign(DirectShape directShape, JHangerSettings settings)
    {
        JHangerDimensions dimensions = JHangerDimensions.GetDimensionsBySize(settings.MepSize);

        //Base Assignment
        BaseParametersAssignment(directShape, settings, dimensions);

        AssignSingleElevationParameters(directShape, settings);
    }

    public override void Assign(DirectShape directShape, HangerSettings settings)
    {
        // Null settings, or settings that are not for a J hanger, end the call with no parameter
        // changed.
        if (settings is not JHangerSettings jHangerSettings) return;
        Assign(directShape, jHangerSettings);
    }
}
