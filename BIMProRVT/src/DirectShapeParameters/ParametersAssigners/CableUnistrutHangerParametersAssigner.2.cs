/*
 * Writes the data of a cable unistrut hanger onto the parameters of its DirectShape. The override
 * Assign ignores other settings types and reads the document's rounding configuration once. It
 * then runs four steps in order: wire parameters, trapeze parameters, the static Assign (common
 * values, description, type, insulation and name), and finally clearing the hardware parameters.
 * AssignTrapezeParameters pairs each trapeze with the tier parameter slot at the same index. Slots
 * that have no trapeze get their values removed.
 */
using System;
using System.ComponentModel.Composition;

using DirectShapeControl;
using DirectShapeControl.DirectShapeUtils;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Clamps;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Handlers.DirectShape;

using DirectShapeManagement.Models;

using DirectShapeModel.Hangers.Settings;

using DirectShapeParameters.ParametersAssigners.Interfaces;
using DirectShapeParameters.TagsAssigners;

using Autodesk.Revit.DB;

using BradeLia.Revit.Extensions.Geometry;

using System.Linq;

using DirectShapeRevitManagement.Settings;

using RevitApplication.Extensions;

namespace DirectShapeParameters.ParametersAssigners
{
    /// <summary>
    /// The MEF export makes this class discoverable as an IParametersAssigner, and SettingsType
    /// below names the settings class it handles.
    /// </summary>
    [Export(typeof(IParametersAssigner))]
    internal class CableUnistrutHangerParametersAssigner : ParametersAssigner
    {
        /// <summary>
        /// Main method for assigning parameters. Iterates though the settings properties and assign data to the corresponding parameters.
        /// </summary>
        /// <param name="directShape">DirectShape - The object containing parameters for the Cable Unistrut Hanger.</param>
        /// <param name="settings">CableUnistrutHangerSettings - The settings associated for this Hanger.</param>
        public static void Assign(DirectShape directShape, CableUnistrutHangerSettings settings)
        {
            // No dimensions are passed here, so the single-rod branch of the base assignment does
            // not run for this hanger.
            BaseParametersAssignment(directShape, settings);

            var leftWire = settings.LeftWire;

            // A lookup can return null when the DirectShape lacks that parameter, and the
            // null-conditional Set calls below then skip it.
            Parameter description = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Description);
            Parameter hangerType = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Type);
            Parameter nameParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Name);
            Parameter insulationMaterial = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Insulation_Specification);
            Parameter insulationThickness = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Insulation_Thickness);

            description?.Set(settings.Description);
            hangerType?.Set(settings.HangerVisualName);
            insulationMaterial?.Set(settings.InsulationSpecification.Name);
            // The raw Thickness value is written here, whereas the single-rod mono assignment
            // writes Thickness_DisplayValue.
            insulationThickness?.Set(settings.InsulationSpecification.Thickness);

            // The name is built only after the other values have been written to the DirectShape,
            // and null is passed as the third argument.
            var name = HangerNamesCreator.GetName(directShape, settings, null);
            nameParameter?.Set(name);

        }

        /// <summary>
        /// Set the parameters for the Cable Unistrut Hanger following the global settings.
        /// </summary>
        /// <param name="directShape">DirectShape - The object containing parameters for the Cable Unistrut Hanger.</param>
        /// <param name="settings">CableUnistrutHangerSettings - The settings associated for this Hanger.</param>
        public override void Assign(DirectShape directShape, HangerSettings settings)
        {
            // Settings of any other type return at once, so nothing is written and the hardware
            // parameters are not cleared.
            if (!(settings is CableUnistrutHangerSettings cableUnistrutHangerSettings)) return;

            // The same rounding configuration serves both the wire step and the trapeze step.
            RoundingConfiguration roundingConfig = RoundingSettings.GetSettings(directShape.Document);

            ParametersAssignerUtils.AssignWireParameters(directShape, cableUnistrutHangerSettings, roundingConfig);
            AssignTrapezeParameters(directShape, cableUnistrutHangerSettings, roundingConfig);
            // Because the argument is typed as CableUnistrutHangerSettings, this call resolves to
            // the static overload above, not to this override.
            Assign(directShape, cableUnistrutHangerSettings);
            
            // The hardware parameters are emptied last and receive the original, uncast settings.
            ParametersAssignerUtils.SetHardwareParametersEmpty(directShape, settings);
        }

        public static void AssignTrapezeParameters(DirectShape directShape, CableUnistrutHangerSettings settings, RoundingConfiguration roundingConfig)
        {
            // The trapezes are turned into an array so that ElementAtOrDefault can index them on
            // every loop pass without re-running the sequence.
            var trapezes = settings.Trapezes.ToArray();

            // A single rounded length computed from WireOverallSpan serves as the overall span and
            // as the base of every tier's support length.
            double trapezeRoundedLength = RoundingUtils.GetStrutRoundedLength(roundingConfig, settings.WireOverallSpan);

            Parameter trapezeLengthParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Rod_Overall_Span);
            // Each extension entry is a group per tier. Its first and last parameters take the
            // left and right extensions.
            var trapezeExtensionParameters = HangerSettingsParameters.GetHangerParameters(directShape, HangerSettingsParameters.Hanger_Support_Extension);
            var trapezeSupportLengthParameters = HangerSettingsParameters.GetHangerParameters(directShape, HangerSettingsParameters.Hanger_Support_Length);
            var trapezeOffseFromCentertParameters = HangerSettingsParameters.GetHangerParameters(directShape, HangerSettingsParameters.Hanger_Support_Offset);
            var trapezeClampDescriptionParameters = HangerSettingsParameters.GetHangerParameters(directShape, HangerSettingsParameters.HangerSupportClamps);

            trapezeLengthParameter?.Set(trapezeRoundedLength);

            // The loop runs over the support-length slots, not the trapezes. Trapezes beyond the
            // slot count are never written, and slots beyond the trapeze count fall to the removal
            // branch.
            for (var i = 0; i < trapezeSupportLengthParameters.Length; i++)
            {
                TrapezeModel trapeze = trapezes.ElementAtOrDefault(i);
                if (trapeze is object)
                {
                    double trapezeLeftDistance = trapeze.LeftOffset;
                    double trapezeRightDistance = trapeze.RightOffset;
                    // The first trapeze is the reference and always gets an offset of 0. Later
                    // trapezes use their own Offset.
                    double trapezeOffsetFromCenter = i > 0 ? trapeze.Offset : 0;
                    // For example, a rounded span of 3 ft with a left offset of 0.25 ft and a
                    // right offset of 0.5 ft gives a support length of 3.75 ft.
                    double trapezeRoundedSupportLength = trapezeRoundedLength + trapezeLeftDistance + trapezeRightDistance;

                    // Clamps are matched to the tier by name. When none match, an empty sequence
                    // is passed to the description builder.
                    var trapezeClamps = settings.Clamps.Where(x => x.OwnerTier == trapeze.TierName);

                    trapezeExtensionParameters.ElementAtOrDefault(i)?.FirstOrDefault()?.SetLength(trapezeLeftDistance);
                    // If a tier's group holds only one parameter, First and Last are the same one,
                    // so the right distance overwrites the left.
                    trapezeExtensionParameters.ElementAtOrDefault(i)?.LastOrDefault()?.SetLength(trapezeRightDistance);
                    trapezeSupportLengthParameters.ElementAtOrDefault(i)?.SetLength(trapezeRoundedSupportLength);
                    trapezeOffseFromCentertParameters.ElementAtOrDefault(i)?.SetLength(trapezeOffsetFromCenter);
                    trapezeClampDescriptionParameters.ElementAtOrDefault(i)?.Set(ClampUtils.GetClampsDescription(trapezeClamps));
                }
                else
                {
                    // Unused tier slots have their extension, length, offset and clamp values
                    // removed, so no stale data is left from an earlier tier layout.
                    trapezeExtensionParameters.ElementAtOrDefault(i)?.FirstOrDefault()?.RemoveIfExist();
                    trapezeExtensionParameters.ElementAtOrDefault(i)?.LastOrDefault()?.RemoveIfExist();
                    trapezeSupportLengthParameters.ElementAtOrDefault(i)?.RemoveIfExist();
                    trapezeOffseFromCentertParameters.ElementAtOrDefault(i)?.RemoveIfExist();
                    trapezeClampDescriptionParameters.ElementAtOrDefault(i)?.RemoveIfExist();
                }
            }
        }

        /// <summary>
        /// This defaults to CableUnistrutHangerSettings, the same type the override checks for.
        /// </summary>
        public override Type SettingsType { get; set; } = typeof(CableUnistrutHangerSettings);
    }
}
