/*
 * Assigns parameters for a pipe or conduit clamp hanger. It reads the
 * AS270ConduitClampHangerDimensions row for the MEP size, hands it to the shared base assignment,
 * then sets the single-elevation parameters. The class is exported through MEF as an
 * IParametersAssigner, and its override accepts only PipeConduitClampHangerSettings.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.DirectShapeUtils;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Dimensions;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeControl.Utils;
using DirectShapeParameters.ParametersAssigners;
using System;
using System.ComponentModel.Composition;

namespace DirectShapeParameters.TagsAssigners
{
    /// <summary>
    /// The MEF export makes this assigner discoverable among the IParametersAssigner parts.
    /// </summary>
    [Export(typeof(IParametersAssigner))]
    public class PipeConduitClampHangerParametersAssigner : ParametersAssigner
    {
        #region Constructors

        public PipeConduitClampHangerParametersAssigner()
        {
        }

        #endregion

        public static void Assign(DirectShape directShape, PipeConduitClampHangerSettings settings)
        {

            AS270ConduitClampHangerDimensions dimensions = null;
            // The clamp dimensions are looked up by settings.MepSize; the null initializer never
            // reaches the base call.
            dimensions = AS270ConduitClampHangerDimensions.GetDimensionsBySize(settings.MepSize);
            BaseParametersAssignment(directShape, settings, dimensions);
            // Elevation parameters are set after the base assignment.
            AssignSingleElevationParameters( directShape, settings);
        }

        #region Overrides

        /// <summary>
        /// Identifies PipeConduitClampHangerSettings as the settings this assigner serves.
        /// </summary>
        public override Type SettingsType { get; set; } = typeof(PipeConduitClampHangerSettings);

        public override void Assign(DirectShape directShape, HangerSettings settings)
        {
            // Any other settings type returns without writing parameters.
            if (settings is not PipeConduitClampHangerSettings hangerSettings) return;
            Assign(directShape, hangerSettings);
        }

        #endregion
        
    }
}
