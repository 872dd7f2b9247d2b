/*
 * Writes the tag parameters of a full strap hanger DirectShape, and sets more of them itself than
 * the clevis, J and teardrop assigners do, because it passes no dimensions to the base assignment.
 * It looks up each named hanger parameter and writes the type, insulation, thickness, gauge and
 * strap length. It then derives the hanger size from the settings and document and clears the
 * hardware parameters. The base assignment runs next, and the hanger name is composed last.
 */
using System;
using Autodesk.Revit.DB;
using DirectShapeControl;
using DirectShapeControl.Extensions;
using DirectShapeControl.Model.Hangers;
using DirectShapeModel.Hangers.Settings;
using DirectShapeParameters.ParametersAssigners;
using DirectShapeModel.Catalogs;
using BradeLia.Maths;
using BradeLia.Maths.Units;
using BradeLia.Revit.Extensions;
using DirectShapeParameters;
using ParameterUtils = DirectShapeControl.DirectShapeUtils.ParameterUtils;
using System.ComponentModel.Composition;

namespace DirectShapeParameters.TagsAssigners;

[Export(typeof(IParametersAssigner))]
public class FullStrapHangerParametersAssigner : ParametersAssigner
{
    public override Type SettingsType { get; set; } = typeof(FullStrapHangerSettings);

    public static void Assign(DirectShape directShape, FullStrapHangerSettings settings)
    {
        Document document = directShape.Document;
        // The writes below use null-conditional calls, so any parameter the lookup does not return
        // is skipped instead of written.
        Parameter hangerTypeParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Type);
        Parameter hangerNameParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Name);
        Parameter hangerInsulationParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Insulation_Specification);
        Parameter hangerInsulationThicknessParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Insulation_Thickness);
        Parameter hangerPartThicknessParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Part_Thickness);
        Parameter hangerPartGaugeParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Part_Gauge);
        Parameter hangerTotalStrapLength = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Total_Strap_Length);

        hangerTypeParameter?.Set(settings.HangerVisualName);
        hangerInsulationParameter?.Set(settings.InsulationSpecification.Name);
        hangerInsulationThicknessParameter?.Set(settings.InsulationSpecification.Thickness);
        // Thickness and gauge are fixed values and are not read from the settings. The thickness
        // goes through SetLength rather than a plain Set.
        if (hangerPartThicknessParameter != null) ParameterUtils.SetLength(hangerPartThicknessParameter, 0.0239);
        hangerPartGaugeParameter?.Set($"24 GAUGE METAL");
        hangerTotalStrapLength?.Set(settings.TotalStrapLength);

        double hangerSize = AssignerUtils.GetHangerSizeNumber(settings, document);
        AssignHangerSize(directShape, hangerSize);

        // The hardware parameters are emptied before the base assignment runs.
        ParametersAssignerUtils.SetHardwareParametersEmpty(directShape, settings);

        // Base Assignment
        BaseParametersAssignment(directShape, settings, null);

        // The name is built only after every other write. The message given to RunSafe names the
        // hanger name parameter and the element id, so a naming failure carries that context.
        Action action = () =>
        {
            string hangerName = HangerNamesCreator.GetName(directShape, settings, null, false);
            hangerNameParameter?.Set(hangerName);
        };
        action.RunSafe($"Parameter Assigner: failed to set {HangerSettingsParameters.Hanger_Name} parameter for full strap hanger {directShape?.Id.GetValue_Integer().ToString() ?? "null"}.");
    }


    public override void Assign(DirectShape directShape, HangerSettings settings)
    {
        if (settings is not FullStrapHangerSettings fullStrapHangerSettings) return;
        Assign(directShape, fullStrapHangerSettings);
    }
}
