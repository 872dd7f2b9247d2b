/*
 * Fills the Revit parameters of a cable-and-unistrut hanger DirectShape from its settings. The
 * MEF-exported assigner accepts only CableUnistrutHangerSettings. It runs four steps in order: the
 * shared wire parameters, the per-trapeze strut parameters, the base assignment with description,
 * type, insulation and name, and then the blanking of the hardware parameters. Trapeze slots on
 * the shape that have no matching trapeze in the settings have their parameters removed, so the
 * shape keeps only as many filled support entries as the settings hold.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using Autodesk.Revit.DB;
using DirectShapeControl.DirectShapeUtils;
using BradeLia.Net.Extensions.Primitives;
using DirectShapeModel;
using DirectShapeModel.Hangers.Settings;
using DirectShapeManagement.Models;
using DirectShapeRevitManagement.Settings;
using DirectShapeParameters.TagsAssigners;

namespace DirectShapeParameters.ParametersAssigners
{
    [Export(typeof(IParametersAssigner))]
    internal class CableUnistrutHangerParametersAssigner : ParametersAssigner
    {
        /// <summary>
        /// Matches the type test in Assign, which returns without changes for any other settings
        /// type.
        /// </summary>
        public override Type SettingsType { get; set; } = typeof(CableUnistrutHangerSettings);

        public override void Assign(DirectShape directShape, DirectShapeControl.Model.Hangers.HangerSettings settings)
        {
            // Settings of any other type leave the shape untouched, and no parameter is read or
            // written.
            if (!(settings is CableUnistrutHangerSettings cableUnistrutSettings)) return;

            // Rounding rules are read once from the shape's document and shared by the wire step
            // and the trapeze step.
            var roundingConfig = RoundingSettings.GetSettings(directShape.Document);

            ParametersAssignerUtils.AssignWireParameters(directShape, cableUnistrutSettings, roundingConfig);

            AssignTrapezeParameters(directShape, cableUnistrutSettings, roundingConfig);

            Assign(directShape, cableUnistrutSettings);

            ParametersAssignerUtils.SetHardwareParametersEmpty(directShape, settings);
        }

        public static void Assign(DirectShape directShape, CableUnistrutHangerSettings settings)
        {
            // The shared base parameters are written before the hanger-specific text parameters
            // below.
            BaseParametersAssignment(directShape, settings);

            var leftWire = settings.LeftWire;

            var descriptionParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Description);
            var typeParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Type);
            var nameParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Name);
            var insulationSpecificationParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Insulation_Specification);
            var insulationThickness = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Insulation_Thickness);

            // Each parameter may be absent from the shape, and the null-conditional call skips the
            // write when it is.
            descriptionParameter?.Set(settings.Description);
            typeParameter?.Set(settings.HangerVisualName);
            insulationSpecificationParameter?.Set(settings.InsulationSpecification.Name);
            insulationThickness?.Set(settings.InsulationSpecification.Thickness);

            // The name is built only after the other parameters have been set on the shape.
            var hangerName = HangerNamesCreator.GetName(directShape, settings);
            nameParameter?.Set(hangerName);
        }

        public static void AssignTrapezeParameters(DirectShape directShape, CableUnistrutHangerSettings settings, RoundingConfiguration roundingConfig)
        {
            // The trapezes are materialised once so that they can be indexed by position in the
            // loop.
            var trapezeFormat = settings.Trapezes.ToArray();

            // The overall wire span is rounded with the strut rule, and this rounded value is also
            // the base of every trapeze length.
            var overlall = RoundingUtils.GetStrutRoundedLength(roundingConfig, settings.WireOverallSpan);

            var overallParameter            = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Rod_Overall_Span);
            // Extension parameters come grouped per trapeze slot. The first of a group takes the
            // left offset and the last takes the right, so a group of one ends up holding the
            // right offset.
            var supportExtensionsParameters = directShape.GetHangerParameters(HangerSettingsParameters.Hanger_Support_Extension);
            var supportLengthsParameters    = directShape.GetHangerParameters(HangerSettingsParameters.Hanger_Support_Length);
            var supportEndOffsetParameters  = directShape.GetHangerParameters(HangerSettingsParameters.Hanger_Support_Offset);
            var supportClampsParameters     = directShape.GetHangerParameters(HangerSettingsParameters.HangerSupportClamps);

            overallParameter?.Set(overlall);

            // The loop is sized by the length parameters on the shape, not by the trapeze count.
            // With three slots and two trapezes, slot 2 has all of its parameters removed.
            for (var i = 0; i < supportLengthsParameters.Length; i++)
            {
                var trapeze = trapezeFormat.ElementAtOrDefault(i);
                if (trapeze is null)
                {
                    supportExtensionsParameters.ElementAtOrDefault(i)?.FirstOrDefault()?.RemoveIfExist();
                    supportExtensionsParameters.ElementAtOrDefault(i)?.LastOrDefault()?.RemoveIfExist();
                    supportLengthsParameters.ElementAtOrDefault(i)?.RemoveIfExist();
                    supportEndOffsetParameters.ElementAtOrDefault(i)?.RemoveIfExist();
                    supportClampsParameters.ElementAtOrDefault(i)?.RemoveIfExist();
                    continue;
                }

                var leftOffset = trapeze.LeftOffset;
                var rightOffset = trapeze.RightOffset;
                // The first trapeze always gets an end offset of 0, and later ones use their own
                // Offset.
                var offset = i <= 0 ? 0.0 : trapeze.Offset;
                // For example, a rounded span of 3.0 ft with offsets of 0.25 and 0.5 gives a strut
                // length of 3.75 ft.
                var length = overlall + leftOffset + rightOffset;
                // Only clamps whose OwnerTier equals this trapeze's TierName, in an ordinal
                // case-sensitive match, feed its clamp description.
                var clamps = settings.Clamps.Where(x => string.Equals(x.OwnerTier, trapeze.TierName));

                var extensionParameters = supportExtensionsParameters.ElementAtOrDefault(i);
                var leftExtensionParameter = extensionParameters?.FirstOrDefault();
                leftExtensionParameter?.SetLength(leftOffset);

                extensionParameters = supportExtensionsParameters.ElementAtOrDefault(i);
                var rightExtensionParameter = extensionParameters?.LastOrDefault();
                rightExtensionParameter?.SetLength(rightOffset);

                var lengthParameter = supportLengthsParameters.ElementAtOrDefault(i);
                lengthParameter?.SetLength(length);

                var endOffsetParameter = supportEndOffsetParameters.ElementAtOrDefault(i);
                endOffsetParameter?.SetLength(offset);

                var clampsParameter = supportClampsParameters.ElementAtOrDefault(i);
                clampsParameter?.Set(ClampUtils.GetClampsDescription(clamps));
            }
        }
    }
}
