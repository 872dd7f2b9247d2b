/*
 * Assigns band hanger parameters: dimensions looked up from the MEP size go to the shared base
 * assignment, and then the single-elevation parameters are set.
 */
using System;
using System.ComponentModel.Composition;
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Dimensions;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeParameters.ParametersAssigners;

namespace DirectShapeParameters.TagsAssigners
{
    /// <summary>
    /// Exported through MEF as an IParametersAssigner, so it can be discovered along with the other
    /// assigners.
    /// </summary>
    [Export(typeof(IParametersAssigner))]
    public class BandHangerParametersAssigner : ParametersAssigner
    {
        public static void Assign(DirectShape directShape, BandHangerSettings settings)
        {
            var hangerDimension = BandHangerDimensions.GetDimensionsBySize(settings.MepSize);

            BaseParametersAssignment(directShape, settings, hangerDimension);
            AssignSingleElevationParameters(directShape, settings);
        }

        /// <summary>
        /// Only BandHangerSettings reach the typed overload; any other settings leave the element
        /// unchanged.
        /// </summary>
        public override void Assign(DirectShape directShape, HangerSettings settings)
        {
            if (settings is BandHangerSettings bandHangerSettings)
                Assign(directShape, bandHangerSettings);
        }

        public override Type SettingsType { get; set; } = typeof(BandHangerSettings);
    }
}
