/*
 * Assigns parameters for an adjustable swivel ring hanger. It looks up the dimensions that match
 * the MEP size, runs the shared base assignment with them, then adds the single-elevation
 * parameters. The class is exported through MEF as an IParametersAssigner. Its override accepts
 * only settings of its own type.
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
    /// The MEF export lets a composition container discover this assigner among all
    /// IParametersAssigner parts.
    /// </summary>
    [Export(typeof(IParametersAssigner))]
    public class AdjustableSwivelRingHangerParametersAssigner : ParametersAssigner
    {
        #region Constructors

        public AdjustableSwivelRingHangerParametersAssigner()
        {
        }

        #endregion

        public static void Assign( DirectShape directShape, AdjustableSwivelRingHangerSettings settings)
        {
            AdjustableSwivelRingHangerDimensions dimensions = null;
            // The null initializer is replaced at once by the dimension row for settings.MepSize.
            dimensions = AdjustableSwivelRingHangerDimensions.GetDimensionsBySize(settings.MepSize);
            BaseParametersAssignment(directShape, settings, dimensions);
            // Elevation parameters are assigned after the base assignment.
            AssignSingleElevationParameters(directShape, settings);
        }

        #region Overrides

        /// <summary>
        /// Declares which settings type this assigner handles.
        /// </summary>
        public override Type SettingsType { get; set; } = typeof(AdjustableSwivelRingHangerSettings);

        public override void Assign(DirectShape directShape, HangerSettings settings)
        {
            // Settings of any other type are ignored without error.
            if (settings is not AdjustableSwivelRingHangerSettings hangerSettings) return;
            Assign(directShape, hangerSettings);
        }

        #endregion
        
    }
}
