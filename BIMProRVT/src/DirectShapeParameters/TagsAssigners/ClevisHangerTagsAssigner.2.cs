/*
 * Writes the tag parameters of a clevis hanger DirectShape. The hanger's MEP size picks its
 * dimensions, the shared base assignment writes the common values, and the single-elevation
 * parameters are written last. The MEF export lets the class be found as an IParametersAssigner.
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
public class ClevisHangerTagsAssigner : ParametersAssigner
{
    public override Type SettingsType { get; set; } = typeof(ClevisHangerSettings);

    public static void Assign(DirectShape directShape, ClevisHangerSettings settings)
    {
        ClevisHangerDimensions dimensions = ClevisHangerDimensions.GetDimensionsBySize(settings.MepSize);

        //Base Assignment
        BaseParametersAssignment(directShape, settings, dimensions);

        AssignSingleElevationParameters(directShape, settings);
    }

    public override void Assign(DirectShape directShape, HangerSettings settings)
    {
        // Settings of another type, or null, make the call return without writing anything.
        if (settings is not ClevisHangerSettings clevisHangerSettings) return;
        Assign(directShape, clevisHangerSettings);
    }
}
