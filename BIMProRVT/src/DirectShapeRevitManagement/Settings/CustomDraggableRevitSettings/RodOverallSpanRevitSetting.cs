/*
 * Produces the overall span segment of a hanger name. For trapeze and cable-unistrut hangers, the
 * span comes from their settings, is rounded with the document's strut rounding rule, and is
 * formatted in fractional inches. Every other hanger type reads the overall span parameter
 * straight from the DirectShape.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeManagement.Models.SettingsConfiguration;
using DirectShapeRevitManagement.Settings.CustomDraggableRevitSettings;
using DirectShapeModel.Hangers.Settings;
using DirectShapeRevitManagement.Models.NamingConfigurations;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.PropertyData;
using static BradeLia.Revit.PropertyData.PropDefs.BIMPro;
using System;

namespace DirectShapeRevitManagement.Settings.CustomDraggableRevitSettings
{
    internal class RodOverallSpanRevitSetting : DraggableRevitSetting
    {
        public RodOverallSpanRevitSetting() :
            base(DraggableSettings.RodOverallSpan)
        {
        }

        public RodOverallSpanRevitSetting(RodOverallSpanRevitSetting example) :
            base(example)
        {
        }

        public override string GetValue(DirectShape shape, HangerSettings settings, HangerNamingRevitConfiguration namingSettings)
        {
            double span = 0;
            var roundingSettings = RoundingSettings.GetSettings(shape.Document);

            if (settings is TrapezeHangerSettings trapeze)
            {
                span = trapeze.RodOverallSpan;
            }
            else if (settings is CableUnistrutHangerSettings cableUnistrut)
            {
                span = cableUnistrut.WireOverallSpan;
            }
            else
            {
                // This branch returns the stored parameter text as is. It skips the rounding and
                // inch formatting that the two computed cases go through.
                return shape.get_Parameter(m_hanger_rod_overall_span.Guid).AsStringSafe();
            }
            return NamingSettingsUtils.FormatToFractionalInches(DirectShapeControl.DirectShapeUtils.RoundingUtils.GetStrutRoundedLength(roundingSettings, span));
        }
    }
}
