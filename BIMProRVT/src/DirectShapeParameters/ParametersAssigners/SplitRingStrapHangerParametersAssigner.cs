/*
 * Fills the parameters of a split ring strap hanger DirectShape. It is exported through MEF as an
 * IParametersAssigner for SplitRingStrapHangerSettings. The catalog register supplies the
 * dimensions for MepSize, and these feed both the base assignment and the total strap length. The
 * shared two-rod step supplies the rod, name, hardware and quantity fields.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Extensions;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Dimensions;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeModel.Catalogs;
using DirectShapeModel.Hangers.Dimensions;
using DirectShapeParameters.TagsAssigners;
using BradeLia.Revit.Extensions;
using System;
using System.ComponentModel.Composition;

namespace DirectShapeParameters.ParametersAssigners
{
    [Export(typeof(IParametersAssigner))]
    public class SplitRingStrapHangerParametersAssigner : ParametersAssigner
    {
        public override Type SettingsType { get; set; } = typeof(SplitRingStrapHangerSettings);

        /// <summary>
        /// Order matters: the shared two-rod step writes MepSize to Hanger_Size, and
        /// SetSplitRingStrapHangerParameters then writes the size again through AssignHangerSize,
        /// so that later value is the one kept.
        /// </summary>
        public static void Assign(DirectShape directShape, SplitRingStrapHangerSettings settings)
        {
            var dimensions = CatalogRegister.Instance.GetSplitRingStrapDimensions(settings.MepSize);

            BaseParametersAssignment(directShape, settings, dimensions);
            ParametersAssignerUtils.AssignTwoRodSinglePipeHangerParameters(directShape, settings);
            SetSplitRingStrapHangerParameters(directShape, settings, dimensions);
            AssignSingleElevationParameters(directShape, settings);
        }

        /// <summary>
        /// Settings of any other type leave the element untouched.
        /// </summary>
        public override void Assign(DirectShape directShape, HangerSettings settings)
        {
            if (settings is SplitRingStrapHangerSettings splitRingStrapHangerSettings)
            {
                Assign(directShape, splitRingStrapHangerSettings);
            }
        }

        private static void SetSplitRingStrapHangerParameters(
            DirectShape directShape,
            SplitRingStrapHangerSettings settings,
            SplitRingStrapHangerDimensions dimensions)
        {
            // The parameter and the hanger size number are read outside the action. Only the two
            // writes run inside it, and the RunSafe message names the element id, or "null" when
            // directShape is null.
            var hangerTotalStrapLength = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Total_Strap_Length);
            var hangerSize = AssignerUtils.GetHangerSizeNumber(settings, directShape.Document);

            new Action(() =>
            {
                // The total strap length is the catalog FullSize value for this size.
                hangerTotalStrapLength?.Set(dimensions.FullSize.Value);
                AssignHangerSize(directShape, hangerSize);
            }).RunSafe(
                $"Parameter Assigner: failed to set SplitRingStrap hanger parameters {directShape?.Id.GetValue_Integer().ToString() ?? "null"}.");
        }
    }
}
