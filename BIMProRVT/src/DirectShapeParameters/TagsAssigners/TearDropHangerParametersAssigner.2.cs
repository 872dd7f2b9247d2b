/*
 * Writes the tag parameters of a teardrop hanger DirectShape. Dimensions come from the catalog
 * register singleton by MEP size. They feed both the base assignment and a teardrop-specific step
 * that sets the total strap length and the hardware text. The single-elevation parameters are
 * written last. The MEF export exposes the class as an IParametersAssigner.
 */
using System;
using DirectShapeControl;
using DirectShapeControl.Extensions;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Dimensions;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeModel.Catalogs;
using DirectShapeModel.Hangers.Dimensions;
using Autodesk.Revit.DB;
using DirectShapeParameters.ParametersAssigners;
using BradeLia.Maths.Units;
using BradeLia.Revit.Extensions;
using ParameterUtils = DirectShapeControl.DirectShapeUtils.ParameterUtils;
using System.ComponentModel.Composition;

namespace DirectShapeParameters.TagsAssigners;

[Export(typeof(IParametersAssigner))]
public class TearDropHangerParametersAssigner : ParametersAssigner
{
    public override Type SettingsType { get; set; } = typeof(TearDropHangerSettings);

    public static void Assign(DirectShape directShape, TearDropHangerSettings settings)
    {
        TearDropHangerDimensions dimensions = CatalogRegister.Instance.GetTearDropDimensions(settings.MepSize);
            
        // Base Assignment

        BaseParametersAssignment(directShape, settings, dimensions);

        //TearDropHanger Assignment
        SetTearDropHangerParameters(directShape, settings, dimensions);

        AssignSingleElevationParameters(directShape, settings);
    }

    public override void Assign(DirectShape directShape, HangerSettings settings)
    {
        // Null settings, or settings that are not for a teardrop hanger, return early.
        if (settings is not TearDropHangerSettings tearDropHangerSettings) return;
        Assign(directShape, tearDropHangerSettings);
    }

    /// <summary>
    /// Sets the total strap length from the dimensions' full size in decimal feet. Builds the
    /// hardware text from the rod diameter as the formatted length followed by " Hex Nut".
    /// </summary>
    private static void SetTearDropHangerParameters(DirectShape directShape,
        TearDropHangerSettings settings,
        TearDropHangerDimensions dimensions)
    {
        Parameter hangerTotalStrapLength = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Total_Strap_Length);
        Parameter hardwareParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Hardware);
        string hangerHardwareValue = $"{ParameterUtils.GetLength(settings.Rod.Diameter)} Hex Nut";
            
        // Both writes share one RunSafe call, whose message carries the element id, or "null" when
        // the shape is null.
        Action action = () =>
        {
            hangerTotalStrapLength?.Set(dimensions.FullSize[LengthUnits.DecimalFeet]);
            hardwareParameter?.Set(hangerHardwareValue);
        };
        action.RunSafe($"Parameter Assigner: failed to set TearDropHanger hanger parameters {directShape?.Id.GetValue_Integer().ToString() ?? "null"}.");
    }
}
