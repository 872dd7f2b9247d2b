/*
 * Assigns parameters for a pipe roller hanger. It finds the roller dimensions for the MEP size,
 * runs the shared base assignment with them, then writes the single-elevation parameters. MEF
 * exports the class as an IParametersAssigner, and its override filters the settings by type.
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
    /// Exported so MEF composition includes it with the other parameter assigners.
    /// </summary>
    [Export(typeof(IParametersAssigner))]
    public class PipeRollerHangerParametersAssigner : ParametersAssigner
    {
        #region Constructors

        public PipeRollerHangerParametersAssigner()
        {
        }

        #endregion


        public static void Assign(DirectShape directShape, PipeRollerHangerSettings settings)
        {
            PipeRollerHangerDimensions dimensions = null;
            // The dimension row is chosen by settings.MepSize.
            dimensions = PipeRollerHangerDimensions.GetDimensionsBySize(settings.MepSize);
            BaseParametersAssignment(directShape, settings, dimensions);
            // Single-elevation parameters are written after the base assignment.
            AssignSingleElevationParameters(directShape, settings);
        }

        #region Overrides

        /// <summary>
        /// Tells callers this assigner handles PipeRollerHangerSettings.
        /// </summary>
        public override Type SettingsType { get; set; } = typeof(PipeRollerHangerSettings);

        public override void Assign(DirectShape directShape, HangerSettings settings)
        {
            // Settings of other types are ignored without error.
            if (settings is not PipeRollerHangerSettings hangerSettings) return;
            Assign(directShape, hangerSettings);
        }

        #endregion
    }
}
