/*
 * Assigns parameters for a band hanger. It fetches the band dimensions for the MEP size, passes
 * them to the shared base assignment, then sets the single-elevation parameters. The MEF export
 * exposes the class as an IParametersAssigner, and its override filters the incoming settings by
 * type.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Dimensions;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeParameters.ParametersAssigners;
using System;
using System.ComponentModel.Composition;


namespace DirectShapeParameters.TagsAssigners
{
    /// <summary>
    /// Exported so MEF composition can find it with the other IParametersAssigner parts.
    /// </summary>
    [Export(typeof(IParametersAssigner))]
    public class BandHangerParametersAssigner : ParametersAssigner
    {
        #region Constructors

        public BandHangerParametersAssigner()
        {
        }

        #endregion

        public static void Assign( DirectShape directShape, BandHangerSettings settings)
        {
            BandHangerDimensions dimensions = null;
            // The dimension row is chosen by settings.MepSize, replacing the null initializer.
            dimensions = BandHangerDimensions.GetDimensionsBySize(settings.MepSize);
            BaseParametersAssignment(directShape, settings, dimensions);
            // Single-elevation parameters follow the base assignment.
            AssignSingleElevationParameters(directShape, settings);

        }

        #region Overrides

        /// <summary>
        /// Reports BandHangerSettings as the settings type this assigner serves.
        /// </summary>
        public override Type SettingsType { get; set; } = typeof(BandHangerSettings);

        public override void Assign(DirectShape directShape, HangerSettings settings)
        {
            // Settings that are not BandHangerSettings end the call without writing anything.
            if (settings is not BandHangerSettings hangerSettings) return;
            Assign(directShape, hangerSettings);
        }
        #endregion
        
    }
}
