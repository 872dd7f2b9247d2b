/*
 * Turns numbers given in fixed source units (decimal feet and inches, gallons, psi and so on) into
 * strings formatted by a Units object, and parses such strings back into the same source units.
 * The constructor takes the document's Units and sets its length format to fractional inches.
 * Display and ReadVal both format and parse through that one Units field. Display converts each
 * value to Revit internal units before formatting. ReadVal parses to internal units, converts
 * back, and returns -1 when parsing fails. K-factor skips Revit units and is scaled by a fixed
 * factor when the document is metric.
 */
using Autodesk.Revit.DB;
using ObroLix.HELPERS.Extensions;
using System;

namespace ObroLix.HELPERS
{
    internal class UnitFormatter : IUnitFormatter
    {
        /// <summary>
        /// This public field is shared by Display and ReadVal, so replacing or changing it alters
        /// both formatting and parsing.
        /// </summary>
        public Units Units;
        private readonly Document _doc;

        public UnitFormatter(Document doc)
        {
            // A null document throws ArgumentNullException, so _doc and Units are never null after
            // construction.
            if (doc != null)
            {
                _doc = doc;
                Units = _doc.GetUnits();

                // set to Fractional Inches
                var lengthFormatOptions = Units.GetFormatOptions(RevitUnitType.Length.GetUnitType());
                // Once this is set, Length and PipeLength values display, and are parsed, as
                // fractional inches.
                lengthFormatOptions.SetUnitTypeId(UnitTypeId.FractionalInches);
                Units.SetFormatOptions(RevitUnitType.Length.GetUnitType(), lengthFormatOptions);
            }
            else
                throw new ArgumentNullException();
        }

        /// <summary>
        /// Only the K-factor branches of Display and ReadVal use this.
        /// </summary>
        public bool IsMetric()
        {
            return _doc.DisplayUnitSystem == DisplayUnit.METRIC;
        }

        public string Display(double value, UnitType unitType)
        {
            string formattedString = String.Empty;
            double internVal = 0.0;

            // NaN returns "Invalid!" before any conversion is tried.
            if (double.IsNaN(value))
            {
                formattedString = "Invalid!";
                return formattedString;
            }

            switch (unitType)
            {
                case UnitType.Diameter:
                    // Diameter input is in decimal inches and is formatted with the pipe-size
                    // spec, the same as the PipeSize case.
                    internVal = UnitUtils.ConvertToInternalUnits(value, RevitDisplayUnitType.DecimalInches.GetDisplayUnitType());
                    formattedString = Units.Format(RevitUnitType.PipeSize, internVal, false, false);
                    break;
                // Input is in decimal feet, and the output uses the fractional-inch length format
                // set in the constructor. For example, 1.5 comes out as 18 inches.
                case UnitType.PipeLength:
                case UnitType.Length:
                    internVal = UnitUtils.ConvertToInternalUnits(value, RevitDisplayUnitType.DecimalFeet.GetDisplayUnitType());
                    formattedString = Units.Format(RevitUnitType.Length, internVal, false, false);
                    break;
                case UnitType.LengthInches:
                    internVal = UnitUtils.ConvertToInternalUnits(value, RevitDisplayUnitType.DecimalFeet.GetDisplayUnitType());
                    // These options apply to this call only and round to 1/16 inch. For example,
                    // 0.1 ft is 1.2 in, and 1.2 × 16 = 19.2 rounds to 19/16, shown as 1 3/16".
                    var fo = new FormatOptions(RevitDisplayUnitType.FractionalInches.GetDisplayUnitType())
                    {
                        UseDefault = false,
                        Accuracy = 0.0625
                    };
                    var fvo = new FormatValueOptions();
                    // FormatValueOptions carries the custom options into Format, leaving the Units
                    // length settings unchanged.
                    fvo.SetFormatOptions(fo);
                    formattedString = Units.Format(RevitUnitType.Length, internVal, false, false, fvo);
                    break;
                case UnitType.Velocity:
                    // Each remaining case follows the same pattern: convert from the listed source
                    // unit to internal units, then format with the matching spec.
                    internVal = UnitUtils.ConvertToInternalUnits(value, RevitDisplayUnitType.FeetPerSecond.GetDisplayUnitType());
                    formattedString = Units.Format(RevitUnitType.Piping_Velocity, internVal, false, false);
                    break;
                case UnitType.Flow:
                    internVal = UnitUtils.ConvertToInternalUnits(value, RevitDisplayUnitType.GallonsPerMinute.GetDisplayUnitType());
                    formattedString = Units.Format(RevitUnitType.Piping_Flow, internVal, false, false);
                    break;
                case UnitType.Volume:
                    internVal = UnitUtils.ConvertToInternalUnits(value, RevitDisplayUnitType.Gallons.GetDisplayUnitType());
                    formattedString = Units.Format(RevitUnitType.Piping_Volume, internVal, false, false);
                    break;
                case UnitType.Weight:
                    internVal = UnitUtils.ConvertToInternalUnits(value, RevitDisplayUnitType.PoundsForce.GetDisplayUnitType());
                    formattedString = Units.Format(RevitUnitType.Weight, internVal, false, false);
                    break;
                case UnitType.Pressure:
                    internVal = UnitUtils.ConvertToInternalUnits(value, RevitDisplayUnitType.PoundsForcePerSquareInch.GetDisplayUnitType());
                    formattedString = Units.Format(RevitUnitType.Piping_Pressure, internVal, false, false);
                    break;
                case UnitType.Density:
                    internVal = UnitUtils.ConvertToInternalUnits(value, RevitDisplayUnitType.PoundsMassPerCubicFoot.GetDisplayUnitType());
                    formattedString = Units.Format(RevitUnitType.Piping_Density, internVal, false, false);
                    break;
                case UnitType.Area:
                    internVal = UnitUtils.ConvertToInternalUnits(value, RevitDisplayUnitType.SquareFeet.GetDisplayUnitType());
                    formattedString = Units.Format(RevitUnitType.Area, internVal, false, false);
                    break;
                case UnitType.PipeSize:
                    internVal = UnitUtils.ConvertToInternalUnits(value, RevitDisplayUnitType.DecimalInches.GetDisplayUnitType());
                    formattedString = Units.Format(RevitUnitType.PipeSize, internVal, false, false);
                    break;
                case UnitType.Kfactor:
                    // K-factor is formatted with plain string formatting to at most one decimal.
                    // Metric example: 5.6 × 14.416294563865552 ≈ 80.73, shown as "80.7". Imperial:
                    // 5.6 is shown as "5.6".
                    formattedString = IsMetric() ? string.Format("{0:0.#}", value * 14.416294563865552) : string.Format("{0:0.#}", value);
                    break;
                case UnitType.Angle:
                    internVal = UnitUtils.ConvertToInternalUnits(value, RevitDisplayUnitType.DecimalFeet.GetDisplayUnitType());
                    formattedString = Units.Format(RevitUnitType.Angle, internVal, false, false);
                    break;
                default:
                    // Any other unit type is printed unformatted with the default ToString.
                    formattedString = value.ToString();
                    break;
            }

            return formattedString;
        }

        public double ReadVal(string value, UnitType type)
        {
            // -1 is the result whenever TryParse fails, including on empty or unparseable text.
            double ret = -1;
            double internalVal = -1;
            switch (type)
            {
                case UnitType.PipeLength:
                case UnitType.Length:
                    // The internal length unit is feet, so the parsed value already matches the
                    // decimal feet that Display takes.
                    if (UnitFormatUtils.TryParse(Units, RevitUnitType.Length.GetUnitType(), value, out internalVal))
                        ret = internalVal;
                    break;
                case UnitType.Velocity:
                    // Each converting case undoes the conversion Display applies for the same
                    // type, so a value that goes through Display and then ReadVal comes back in
                    // its source unit, within format rounding.
                    if (UnitFormatUtils.TryParse(Units, RevitUnitType.Piping_Velocity.GetUnitType(), value, out internalVal))
                        ret = UnitUtils.ConvertFromInternalUnits(internalVal, RevitDisplayUnitType.FeetPerSecond.GetDisplayUnitType());
                    break;
                case UnitType.Diameter:
                    // Diameter and PipeSize both parse with the pipe-size spec and return decimal
                    // inches.
                    if (UnitFormatUtils.TryParse(Units, RevitUnitType.PipeSize.GetUnitType(), value, out internalVal))
                        ret = UnitUtils.ConvertFromInternalUnits(internalVal, RevitDisplayUnitType.DecimalInches.GetDisplayUnitType());
                    break;
                case UnitType.Flow:
                    if (UnitFormatUtils.TryParse(Units, RevitUnitType.Piping_Flow.GetUnitType(), value, out internalVal))
                        ret = UnitUtils.ConvertFromInternalUnits(internalVal, RevitDisplayUnitType.GallonsPerMinute.GetDisplayUnitType());
                    break;
                case UnitType.Volume:
                    if (UnitFormatUtils.TryParse(Units, RevitUnitType.Piping_Volume.GetUnitType(), value, out internalVal))
                        ret = UnitUtils.ConvertFromInternalUnits(internalVal, RevitDisplayUnitType.Gallons.GetDisplayUnitType());
                    break;
                case UnitType.Weight:
                    if (UnitFormatUtils.TryParse(Units, RevitUnitType.Weight.GetUnitType(), value, out internalVal))
                        ret = UnitUtils.ConvertFromInternalUnits(internalVal, RevitDisplayUnitType.PoundsForce.GetDisplayUnitType());
                    break;
                case UnitType.Pressure:
                    if (UnitFormatUtils.TryParse(Units, RevitUnitType.Piping_Pressure.GetUnitType(), value, out internalVal))
                        ret = UnitUtils.ConvertFromInternalUnits(internalVal, RevitDisplayUnitType.PoundsForcePerSquareInch.GetDisplayUnitType());
                    break;
                case UnitType.Density:
                    if (UnitFormatUtils.TryParse(Units, RevitUnitType.Piping_Density.GetUnitType(), value, out internalVal))
                        ret = UnitUtils.ConvertFromInternalUnits(internalVal, RevitDisplayUnitType.PoundsMassPerCubicFoot.GetDisplayUnitType());
                    break;
                case UnitType.Area:
                    if (UnitFormatUtils.TryParse(Units, RevitUnitType.Area.GetUnitType(), value, out internalVal))
                        ret = UnitUtils.ConvertFromInternalUnits(internalVal, RevitDisplayUnitType.SquareFeet.GetDisplayUnitType());
                    break;
                case UnitType.PipeSize:
                    if (UnitFormatUtils.TryParse(Units, RevitUnitType.PipeSize.GetUnitType(), value, out internalVal))
                        ret = UnitUtils.ConvertFromInternalUnits(internalVal, RevitDisplayUnitType.DecimalInches.GetDisplayUnitType());
                    break;
                case UnitType.Kfactor:
                    if (UnitFormatUtils.TryParse(Units, RevitUnitType.Number.GetUnitType(), value, out internalVal))
                        ret = IsMetric() ? internalVal / 14.416294563865552 : internalVal;
                    break;
                case UnitType.Angle:
                    if (UnitFormatUtils.TryParse(Units, RevitUnitType.Angle.GetUnitType(), value, out internalVal))
                        ret = internalVal;
                    break;
                default:
                    // LengthInches has no case here, so it falls through to this default and is
                    // parsed as a plain number.
                    if (UnitFormatUtils.TryParse(Units, RevitUnitType.Number.GetUnitType(), value, out internalVal))
                        ret = internalVal;
                    break;
            }
            return ret;
        }
    }
}
