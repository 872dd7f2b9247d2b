/*
 * Fills the parameters of a split ring hanger DirectShape. It is exported through MEF as an
 * IParametersAssigner for SplitRingHangerSettings, so the base assignment gets the dimensions for
 * the hanger's MepSize and the single-elevation step runs after it.
 */
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Dimensions;
using DirectShapeControl.Model.Hangers.Settings;
using System;
using System.ComponentModel.Composition;

namespace DirectShapeParameters.ParametersAssigners
{
    [Export(typeof(IParametersAssigner))]
    public class SplitRingHangerParametersAssigner : ParametersAssigner
    {
        public override Type SettingsType { get; set; } = typeof(SplitRingHangerSettings);

        public static void Assign(Autodesk.Revit.DB.DirectShape directShape, SplitRingHangerSettings settings)
        {
            // The size lookup goes through SplitRingHangerDimensions rather than the catalog
            // register that the strap variant uses.
            var dimensions = SplitRingHangerDimensions.GetDimensionsBySize(settings.MepSize);

            BaseParametersAssignment(directShape, settings, dimensions);
            AssignSingleElevationParameters(directShape, settings);
        }

        /// <summary>
        /// Settings of any other type leave the element untouched.
        /// </summary>
        public override void Assign(Autodesk.Revit.DB.DirectShape directShape, HangerSettings settings)
        {
            if (settings is SplitRingHangerSettings splitRingHangerSettings)
            {
                Assign(directShape, splitRingHangerSettings);
            }
        }
    }
}
