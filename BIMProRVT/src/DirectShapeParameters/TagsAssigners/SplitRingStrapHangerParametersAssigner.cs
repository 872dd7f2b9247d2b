/*
 * Exported through MEF as an IParametersAssigner for SplitRingStrapHangerSettings; the override
 * ignores settings of any other type. The static Assign runs in a fixed order: it gets dimensions
 * from the catalog by MEP size and writes the base parameters with them. Next it writes two-rod
 * single-pipe parameters through ParametersAssignerUtils, then the strap length and hanger size,
 * and finally the elevation parameters.
 */
using System.ComponentModel.Composition;
using Autodesk.Revit.DB;
using DirectShapeControl.Extensions;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Dimensions;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeModel.Catalogs;
using DirectShapeModel.Hangers.Dimensions;
using DirectShapeParameters.ParametersAssigners;
using DirectShapeParameters.TagsAssigners;
using BradeLia.Revit.Extensions;

namespace DirectShapeParameters.TagsAssigners
{
    [Export(typeof(IParametersAssigner))]
    public class SplitRingStrapHangerParametersAssigner : ParametersAssigner
    {
        public static void Assign(DirectShape directShape, SplitRingStrapHangerSettings settings)
        {
            var dimensions = CatalogRegister.Instance.GetSplitRingStrapDimensions(settings.MepSize);

            BaseParametersAssignment(directShape, settings, dimensions);
            ParametersAssignerUtils.AssignTwoRodSinglePipeHangerParameters(directShape, settings);
            SetSplitRingStrapHangerParameters(directShape, settings, dimensions);
            AssignSingleElevationParameters(directShape, settings);
        }

        public override void Assign(DirectShape directShape, HangerSettings settings)
        {
            if (settings is SplitRingStrapHangerSettings splitRingStrapHangerSettings)
            {
                Assign(directShape, splitRingStrapHangerSettings);
            }
        }

        private static void SetSplitRingStrapHangerParameters(DirectShape directShape, SplitRingStrapHangerSettings settings, SplitRingStrapHangerDimensions dimensions)
        {
            var hangerTotalStrapLength = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Total_Strap_Length);

            ExceptionsExtensions.RunSafe(() =>
                {
                    // The strap length is written as the raw number FullSize.Value through Set,
                    // not through SetLength. The hanger size comes from settings.GetHangerSize(),
                    // in the same RunSafe block as the strap length.
                    hangerTotalStrapLength?.Set(dimensions.FullSize.Value);
                    AssignHangerSize(directShape, settings.GetHangerSize());
                },
                $"Parameter Assigner: failed to set SplitRingStrap hanger parameters {directShape?.Id.GetValue_Integer().ToString() ?? "null"}.");
        }

        public override global::System.Type SettingsType { get; set; } = typeof(SplitRingStrapHangerSettings);
    }
}
