/*
 * Converts a RevitUnitType or a RevitDisplayUnitType into the ForgeTypeId that the Revit unit API
 * expects, and formats values through UnitFormatUtils. Two static dictionaries hold the mappings,
 * and a private ContainsKey check guards each lookup. For an unmapped key, Format returns null.
 * GetUnitType and GetDisplayUnitType instead return a fixed fallback id, so their callers cannot
 * tell a missing mapping from a real one.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace ObroLix.HELPERS.Extensions
{
    internal static class RevitUnitExtensions
    {
        /// <param name="forEditing">Useful when extracting the value, not really used when applying a value.</param>
        internal static string Format(
            this Units units, RevitUnitType unitType, double value, bool maxAccuracy, bool forEditing,
            FormatValueOptions formatValueOptions = null)
        {
            /* IMPORTANT: The utility always works under feet and radians, fixed metric to display */
            /* But we can get the string to put in forEditin mode, so that it scales the value even if its previously defined*/

            if (conversionMap_ContainsUnitType(unitType))
            {
                // With options, the caller's FormatValueOptions decide how the value is shown.
                // Without them, the settings stored in the given Units object for that spec are
                // used.
                if (formatValueOptions != null
                   )
                {
                    return UnitFormatUtils.Format(units, conversionMap_UnitType[unitType], value, forEditing, formatValueOptions);
                }

                return UnitFormatUtils.Format(units, conversionMap_UnitType[unitType], value, forEditing);
            }

            // A unit type absent from the spec map gives null rather than a formatted string.
            return null;

        }

        /// <summary>
        /// Maps each supported RevitUnitType to a Revit spec id. Format and GetUnitType read only
        /// this map, so a type missing here cannot be formatted. Piping_Flow maps to the general
        /// Flow spec rather than a piping-specific one.
        /// </summary>
        static Dictionary<RevitUnitType, ForgeTypeId> conversionMap_UnitType = new Dictionary<RevitUnitType, ForgeTypeId>()
        {
            { RevitUnitType.Angle,              SpecTypeId.Angle },
            { RevitUnitType.Area,               SpecTypeId.Area },
            { RevitUnitType.HVAC_Density,          SpecTypeId.HvacDensity },
            { RevitUnitType.Length,             SpecTypeId.Length },
            { RevitUnitType.Mass,               SpecTypeId.Mass },
            { RevitUnitType.MassPerUnitArea,    SpecTypeId.MassPerUnitArea },
            { RevitUnitType.MassPerUnitLength,  SpecTypeId.MassPerUnitLength },
            { RevitUnitType.Number,             SpecTypeId.Number },
            { RevitUnitType.PipeSize,            SpecTypeId.PipeSize },
            { RevitUnitType.Piping_Density,           SpecTypeId.PipingDensity },
            { RevitUnitType.Piping_Flow,              SpecTypeId.Flow },
            { RevitUnitType.Piping_Pressure,          SpecTypeId.PipingPressure},
            { RevitUnitType.Piping_Velocity,          SpecTypeId.PipingVelocity },
            { RevitUnitType.Piping_Volume,            SpecTypeId.PipingVolume },
            { RevitUnitType.Weight,             SpecTypeId.Weight }
        };

        internal static ForgeTypeId GetUnitType(this RevitUnitType revitUnitType)
        {
            // An unmapped type returns the LuminousFlux spec, not null and not an exception.
            if (!conversionMap_ContainsUnitType(revitUnitType)) return SpecTypeId.LuminousFlux;
            return conversionMap_UnitType[revitUnitType];
        }

        /// <summary>
        /// Shared guard, so that indexing the spec map in Format and GetUnitType never throws
        /// KeyNotFoundException.
        /// </summary>
        static bool conversionMap_ContainsUnitType(RevitUnitType unitType)
        {
            if (conversionMap_UnitType.ContainsKey(unitType)) return true;

            return false;
        }

        /// <summary>
        /// Maps each RevitDisplayUnitType to a concrete unit id, unlike the spec ids in the map
        /// above. Gallons and GallonsPerMinute resolve to the US gallon units.
        /// </summary>
        static Dictionary<RevitDisplayUnitType, ForgeTypeId> conversionMap_DisplayUnitType = new Dictionary<RevitDisplayUnitType, ForgeTypeId>()
        {
            { RevitDisplayUnitType.DecimalFeet,                    UnitTypeId.Feet },
            { RevitDisplayUnitType.DecimalInches,                  UnitTypeId.Inches},
            { RevitDisplayUnitType.FeetPerSecond,                  UnitTypeId.FeetPerSecond},
            { RevitDisplayUnitType.FractionalFootInches,           UnitTypeId.FeetFractionalInches},
            { RevitDisplayUnitType.FractionalInches,               UnitTypeId.FractionalInches},
            { RevitDisplayUnitType.Gallons,                        UnitTypeId.UsGallons},
            { RevitDisplayUnitType.GallonsPerMinute,               UnitTypeId.UsGallonsPerMinute},
            { RevitDisplayUnitType.KilogramsMass,                  UnitTypeId.Kilograms},
            { RevitDisplayUnitType.KilogramsMassPerSquareMeter,    UnitTypeId.KilogramsPerSquareMeter},
            { RevitDisplayUnitType.Millimeters,                    UnitTypeId.Millimeters},
            { RevitDisplayUnitType.PoundsForce,                    UnitTypeId.PoundsForce},
            { RevitDisplayUnitType.PoundsForcePerSquareInch,       UnitTypeId.PoundsForcePerSquareInch},
            { RevitDisplayUnitType.PoundsMass,                     UnitTypeId.PoundsMass},
            { RevitDisplayUnitType.PoundsMassPerCubicFoot,         UnitTypeId.PoundsMassPerCubicFoot},
            { RevitDisplayUnitType.PoundsMassPerSquareFoot,        UnitTypeId.PoundsMassPerSquareFoot},
            { RevitDisplayUnitType.SquareFeet,                     UnitTypeId.SquareFeet}
        };

        internal static ForgeTypeId GetDisplayUnitType(this RevitDisplayUnitType revitDisplayUnitType)
        {
            // An unmapped display unit falls back to the hour-square-foot-degree-Fahrenheit per
            // BTU unit id rather than null.
            if (!conversionMap_ContainsDisplayUnitType(revitDisplayUnitType)) return UnitTypeId.HourSquareFootDegreesFahrenheitPerBritishThermalUnit;
            return conversionMap_DisplayUnitType[revitDisplayUnitType];
        }

        /// <summary>
        /// Plain ContainsKey check that guards the dictionary indexer in GetDisplayUnitType.
        /// </summary>
        static bool conversionMap_ContainsDisplayUnitType(RevitDisplayUnitType displayUnitType)
        {
            if (conversionMap_DisplayUnitType.ContainsKey(displayUnitType)) return true;
            return false;
        }



    }




}
