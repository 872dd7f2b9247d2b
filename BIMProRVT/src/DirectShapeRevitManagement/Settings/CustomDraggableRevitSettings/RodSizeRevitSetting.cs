/*
 * Builds the rod-diameter piece of a hanger name from the hanger settings alone. GetRodSize picks
 * the diameter from the mono rod or the first trapeze rod. GetValue then wraps that number as a
 * foot-based length, converts it to inches and returns the display text. The shape and naming
 * settings are not read.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeManagement.Models.SettingsConfiguration;
using DirectShapeRevitManagement.Settings.CustomDraggableRevitSettings;
using DirectShapeRevitManagement.Models.NamingConfigurations;
using BradeLia.Maths.Units;
using System;
using System.Linq;

namespace DirectShapeRevitManagement.Settings.CustomDraggableRevitSettings
{

    /// <summary>
    /// Name piece holding the rod diameter in fractional inches.
    /// </summary>
    internal class RodSizeRevitSetting : DraggableRevitSetting
    {
        public RodSizeRevitSetting() :
            base(DraggableSettings.RodSize)
        {
        }

        public RodSizeRevitSetting(RodSizeRevitSetting example) :
            base(example)
        {
        }

        public override string GetValue(DirectShape shape, HangerSettings settings, HangerNamingRevitConfiguration namingSettings)
        {
            // The diameter is taken as feet, so 0.03125 ft becomes 0.375 inches after the
            // conversion on the next line.
            var diameterValue = new Length(GetRodSize(settings), LengthUnits.FractionalFootInches);

            // Unlike the rod-length piece, no rounding is applied and spaces in the display text
            // are kept.
            return new Length(diameterValue.ConvertTo(LengthUnits.FractionalInches), LengthUnits.FractionalInches).DisplayValue;
        }

        /// <summary>
        /// Mono hangers use their rod and trapeze hangers their first rod. A trapeze with no rods
        /// throws; any other settings type gives 0.
        /// </summary>
        private double GetRodSize(HangerSettings settings)
        {
            double diameter = 0.0;

            if (settings is MonoHangerSettings monoHanger)
            {
                diameter = monoHanger.Rod.Diameter;
            }
            else if (settings is TrapezeHangerSettings trapezeHanger)
            {
                var rod = trapezeHanger.Rods.FirstOrDefault();
                diameter = rod == null ? throw new InvalidOperationException("Unknown hanger settings type.") : rod.Diameter;
            }

            return diameter;
        }
    }
}
