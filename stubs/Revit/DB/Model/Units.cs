// Stand-in for the CAD host's API (not the host itself): written from the plug-in's callers.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Autodesk.Revit.DB
{
    /// <summary>The format options of a document, one a spec: GetFormatOptions gives a copy, SetFormatOptions stores one.</summary>
    public class Units
    {
        private readonly Dictionary<ForgeTypeId, FormatOptions> _formatOptions = new Dictionary<ForgeTypeId, FormatOptions>();

        public FormatOptions GetFormatOptions(ForgeTypeId specTypeId)
        {
            if (!_formatOptions.TryGetValue(specTypeId, out var options))
                _formatOptions[specTypeId] = options = new FormatOptions();
            return new FormatOptions(options);
        }

        public void SetFormatOptions(ForgeTypeId specTypeId, FormatOptions options) => _formatOptions[specTypeId] = new FormatOptions(options);
    }

    public class FormatOptions
    {
        private ForgeTypeId _unitTypeId = new ForgeTypeId();

        public FormatOptions()
        {
        }

        public FormatOptions(ForgeTypeId unitTypeId)
        {
            _unitTypeId = unitTypeId;
        }

        public FormatOptions(FormatOptions other)
        {
            _unitTypeId = other._unitTypeId;
            UseDefault = other.UseDefault;
            Accuracy = other.Accuracy;
        }

        public bool UseDefault { get; set; } = true;

        public double Accuracy { get; set; }

        internal ForgeTypeId UnitTypeId => _unitTypeId;

        public void SetUnitTypeId(ForgeTypeId unitTypeId) => _unitTypeId = unitTypeId;
    }

    public class FormatValueOptions
    {
        internal FormatOptions FormatOptions { get; private set; }

        public void SetFormatOptions(FormatOptions formatOptions) => FormatOptions = formatOptions;
    }

    /// <summary>Writes and reads values in the unit of their format options: the number alone, rounded to the accuracy.</summary>
    public static class UnitFormatUtils
    {
        public static string Format(Units units, ForgeTypeId specTypeId, double value, bool forEditing) =>
            Format(units, specTypeId, value, forEditing, null);

        public static string Format(Units units, ForgeTypeId specTypeId, double value, bool forEditing, FormatValueOptions formatValueOptions)
        {
            // forEditing is ignored in this stub, and no unit symbol is ever appended.
            var options = formatValueOptions?.FormatOptions is FormatOptions own && !own.UseDefault ? own : units.GetFormatOptions(specTypeId);
            var inUnit = value / UnitOf(options).ToInternal;
            if (options.Accuracy > 0)
                inUnit = Math.Round(inUnit / options.Accuracy) * options.Accuracy;
            return inUnit.ToString("0.#########", CultureInfo.InvariantCulture);
        }

        public static bool TryParse(Units units, ForgeTypeId specTypeId, string stringToParse, out double value)
        {
            // Accepts only a plain invariant-culture number: text with unit symbols or
            // feet-and-inches notation fails here, while Revit parses it.
            if (!double.TryParse(stringToParse, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                return false;
            value *= UnitOf(units.GetFormatOptions(specTypeId)).ToInternal;
            return true;
        }

        private static ForgeTypeId UnitOf(FormatOptions options) => options.UnitTypeId ?? new ForgeTypeId();
    }

    public static class UnitUtils
    {
        public static double ConvertToInternalUnits(double value, ForgeTypeId unitTypeId) => value * unitTypeId.ToInternal;

        public static double ConvertFromInternalUnits(double value, ForgeTypeId unitTypeId) => value / unitTypeId.ToInternal;
    }
}
