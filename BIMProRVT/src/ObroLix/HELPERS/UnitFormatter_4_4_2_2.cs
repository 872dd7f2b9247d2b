/*
 * Converts numbers between fixed working units (feet, inches, gallons per minute, pounds per
 * square inch and the like) and text formatted by a Revit document's unit settings, and parses
 * such text back into numbers. The constructor takes the document's Units, switches its length
 * format to fractional inches and keeps it in the public Units field, which Display and ReadVal
 * then format and parse with. Display converts a value from the fixed unit chosen by the UnitType
 * into Revit internal units before formatting. ReadVal parses text and converts the internal
 * result back into the same unit, so for most unit types the two methods mirror each other.
 */
using ObroLix.HELPERS;
using ObroLix.HELPERS.Extensions;
using RevitDoc = Autodesk.Revit.DB;
using System;
using System.Linq;

namespace ObroLix.HELPERS
{
    /// <summary>
    /// Implements IUnitFormatter for one document; the constructor refuses a null document, so
    /// IsMetric can always read _doc.
    /// </summary>
    class UnitFormatter_4_4_2_2 : IUnitFormatter
    {
        /// <summary>
        /// Unit settings read from the document at construction, with length switched to fractional
        /// inches; Display and ReadVal both use this object, so any change made through this public
        /// field affects all later calls.
        /// </summary>
        public RevitDoc.Units Units;

        private RevitDoc.Document _doc;
        public UnitFormatter_4_4_2_2(RevitDoc.Document doc)
        {
            if (doc != null)
            {
                _doc = doc;

                // The length change below is applied to this Units object only; nothing here hands
                // it back to the document, so the fractional-inch format holds for this
                // formatter's own output and parsing.
                Units = _doc.GetUnits();

                // Length
                var lengthFormatOptions = Units.GetFormatOptions(RevitUnitExtensions.GetUnitType(RevitUnitType.Length));
                lengthFormatOptions.SetUnitTypeId(RevitDoc.UnitTypeId.FractionalInches);
                Units.SetFormatOptions(RevitUnitExtensions.GetUnitType(RevitUnitType.Length), lengthFormatOptions);
            }
            else
            {
                // A null document is rejected at once, so the other members can use _doc and Units
                // without null checks.
                throw new ArgumentNullException();
            }
        }

        /// <summary>
        /// Returns whether or not the current Revit document is in metric mode (determined by the document's display unit system).
        /// </summary>
        /// <returns></returns>
        public bool IsMetric()
        {
            // Only the K-factor cases in Display and ReadVal depend on this; the other unit types
            // rely on the Units formatting instead.
            return _doc.DisplayUnitSystem == RevitDoc.DisplayUnit.METRIC;
        }

        /// <summary>
        /// Quick method for converting values in REvit's internal units from a database into UI units.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="unitType"></param>
        /// <returns></returns>
        public string Display(double value, UnitType unitType)
        {
            string displayText = "";
            double doubleValue = 0;

            // NaN is caught before any conversion and shown as fixed text rather than being
            // formatted.
            if (double.IsNaN(value))
            {
                displayText = "Invalid!";
            }
            else
            {
                switch (unitType)
                {
                    // Diameter and PipeSize take identical paths: the value is read as decimal
                    // inches, converted to internal units and formatted as a pipe size, so an
                    // input of 2 means two inches.
                    case UnitType.Diameter:
                        doubleValue = RevitDoc.UnitUtils.ConvertToInternalUnits(value, RevitUnitExtensions.GetDisplayUnitType(RevitDisplayUnitType.DecimalInches));
                        displayText = Units.Format(RevitUnitType.PipeSize, doubleValue, false, false);
                        break;
                    // Lengths come in as decimal feet, which match Revit's internal length unit,
                    // so the conversion leaves the number unchanged; the text then follows the
                    // fractional-inch length format set in the constructor.
                    case UnitType.PipeLength:
                    case UnitType.Length:
                        doubleValue = RevitDoc.UnitUtils.ConvertToInternalUnits(value, RevitUnitExtensions.GetDisplayUnitType(RevitDisplayUnitType.DecimalFeet));
                        displayText = Units.Format(RevitUnitType.Length, doubleValue, false, false);
                        break;
                    // The input is still decimal feet, so 0.5 shows as six inches, but this case
                    // builds its own fractional-inch options. The rounding below therefore applies
                    // only here, and the shared Units object is left as it is.
                    case UnitType.LengthInches:
                        doubleValue = RevitDoc.UnitUtils.ConvertToInternalUnits(value, RevitUnitExtensions.GetDisplayUnitType(RevitDisplayUnitType.DecimalFeet));
                        var format = new RevitDoc.FormatOptions(RevitUnitExtensions.GetDisplayUnitType(RevitDisplayUnitType.FractionalInches));
                        format.UseDefault = false;
                        format.Accuracy = 0.0625; // Round to nearest 1/16"
                        var formatOption = new RevitDoc.FormatValueOptions();
                        formatOption.SetFormatOptions(format);
                        displayText = Units.Format(RevitUnitType.Length, doubleValue, false, false, formatOption);
                        break;
                    case UnitType.Velocity:
                        doubleValue = RevitDoc.UnitUtils.ConvertToInternalUnits(value, RevitUnitExtensions.GetDisplayUnitType(RevitDisplayUnitType.FeetPerSecond));
                        displayText = Units.Format(RevitUnitType.Piping_Velocity, doubleValue, false, false);
                        break;
                    case UnitType.Flow:
                        doubleValue = RevitDoc.UnitUtils.ConvertToInternalUnits(value, RevitUnitExtensions.GetDisplayUnitType(RevitDisplayUnitType.GallonsPerMinute));
                        displayText = Units.Format(RevitUnitType.Piping_Flow, doubleValue, false, false);
                        break;
                    case UnitType.Volume:
                        doubleValue = RevitDoc.UnitUtils.ConvertToInternalUnits(value, RevitUnitExtensions.GetDisplayUnitType(RevitDisplayUnitType.Gallons));
                        displayText = Units.Format(RevitUnitType.Piping_Volume, doubleValue, false, false);
                        break;
                    case UnitType.Weight:
                        doubleValue = RevitDoc.UnitUtils.ConvertToInternalUnits(value, RevitUnitExtensions.GetDisplayUnitType(RevitDisplayUnitType.PoundsForce));
                        displayText = Units.Format(RevitUnitType.Weight, doubleValue, false, false);
                        break;
                    case UnitType.Pressure:
                        doubleValue = RevitDoc.UnitUtils.ConvertToInternalUnits(value, RevitUnitExtensions.GetDisplayUnitType(RevitDisplayUnitType.PoundsForcePerSquareInch));
                        displayText = Units.Format(RevitUnitType.Piping_Pressure, doubleValue, false, false);
                        break;
                    case UnitType.Density:
                        doubleValue = RevitDoc.UnitUtils.ConvertToInternalUnits(value, RevitUnitExtensions.GetDisplayUnitType(RevitDisplayUnitType.PoundsMassPerCubicFoot));
                        displayText = Units.Format(RevitUnitType.Piping_Density, doubleValue, false, false);
                        break;
                    case UnitType.Area:
                        doubleValue = RevitDoc.UnitUtils.ConvertToInternalUnits(value, RevitUnitExtensions.GetDisplayUnitType(RevitDisplayUnitType.SquareFeet));
                        displayText = Units.Format(RevitUnitType.Area, doubleValue, false, false);
                        break;
                    case UnitType.PipeSize:
                        doubleValue = RevitDoc.UnitUtils.ConvertToInternalUnits(value, RevitUnitExtensions.GetDisplayUnitType(RevitDisplayUnitType.DecimalInches));
                        displayText = Units.Format(RevitUnitType.PipeSize, doubleValue, false, false);
                        break;
                    // K-factor skips Revit formatting entirely. In metric documents the value is
                    // multiplied by a fixed factor that ReadVal divides by again. The "0.#"
                    // pattern keeps at most one decimal, so 5 prints as 5 and 5.2 as 5.2.
                    case UnitType.Kfactor:
                        if (IsMetric())
                        {
                            displayText = string.Format("{0:0.#}", value * 14.416294563865552);
                        }
                        else
                        {
                            displayText = string.Format("{0:0.#}", value);
                        }
                        break;
                    // The input passes through the same decimal-feet conversion as Length before
                    // being formatted with the document's angle format.
                    case UnitType.Angle:
                        doubleValue = RevitDoc.UnitUtils.ConvertToInternalUnits(value, RevitUnitExtensions.GetDisplayUnitType(RevitDisplayUnitType.DecimalFeet));
                        displayText = Units.Format(RevitUnitType.Angle, doubleValue, false, false);
                        break;
                    // Unit types without a case are printed with the default double formatting and
                    // no unit text.
                    default:
                        displayText = value.ToString();
                        break;
                }
            }

            return displayText;
        }



        /// <summary>
        /// Takes a string value, parses it with the document's units and returns the double.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public double ReadVal(string value, UnitType type)
        {
            // -1 is returned whenever parsing fails, because each case overwrites this value only
            // when TryParse succeeds.
            double internalUnitVal = -1;
            double doubleResult = -1;

            switch (type)
            {
                // Length results stay in Revit internal units, which Display's Length case also
                // accepts because decimal feet match them, so a parsed length can be passed
                // straight back to Display.
                case UnitType.PipeLength:
                case UnitType.Length:
                    if (RevitDoc.UnitFormatUtils.TryParse(Units, RevitUnitExtensions.GetUnitType(RevitUnitType.Length), value, out doubleResult))
                    {
                        internalUnitVal = doubleResult;
                    }
                    break;
                case UnitType.Velocity:
                    if (RevitDoc.UnitFormatUtils.TryParse(Units, RevitUnitExtensions.GetUnitType(RevitUnitType.Piping_Velocity), value, out doubleResult))
                    {
                        // Parsed values arrive in internal units and are converted back to the
                        // same fixed unit that Display converts from, here feet per second; the
                        // following cases do the same with their own units.
                        internalUnitVal = RevitDoc.UnitUtils.ConvertFromInternalUnits(doubleResult, RevitUnitExtensions.GetDisplayUnitType(RevitDisplayUnitType.FeetPerSecond));
                    }
                    break;
                case UnitType.Diameter:
                    if (RevitDoc.UnitFormatUtils.TryParse(Units, RevitUnitExtensions.GetUnitType(RevitUnitType.PipeSize), value, out doubleResult))
                    {
                        internalUnitVal = RevitDoc.UnitUtils.ConvertFromInternalUnits(doubleResult, RevitUnitExtensions.GetDisplayUnitType(RevitDisplayUnitType.DecimalInches));
                    }
                    break;
                case UnitType.Flow:
                    if (RevitDoc.UnitFormatUtils.TryParse(Units, RevitUnitExtensions.GetUnitType(RevitUnitType.Piping_Flow), value, out doubleResult))
                    {
                        internalUnitVal = RevitDoc.UnitUtils.ConvertFromInternalUnits(doubleResult, RevitUnitExtensions.GetDisplayUnitType(RevitDisplayUnitType.GallonsPerMinute));
                    }
                    break;
                case UnitType.Volume:
                    if (RevitDoc.UnitFormatUtils.TryParse(Units, RevitUnitExtensions.GetUnitType(RevitUnitType.Piping_Volume), value, out doubleResult))
                    {
                        internalUnitVal = RevitDoc.UnitUtils.ConvertFromInternalUnits(doubleResult, RevitUnitExtensions.GetDisplayUnitType(RevitDisplayUnitType.Gallons));
                    }
                    break;
                case UnitType.Weight:
                    if (RevitDoc.UnitFormatUtils.TryParse(Units, RevitUnitExtensions.GetUnitType(RevitUnitType.Weight), value, out doubleResult))
                    {
                        internalUnitVal = RevitDoc.UnitUtils.ConvertFromInternalUnits(doubleResult, RevitUnitExtensions.GetDisplayUnitType(RevitDisplayUnitType.PoundsForce));
                    }
                    break;
                case UnitType.Pressure:
                    if (RevitDoc.UnitFormatUtils.TryParse(Units, RevitUnitExtensions.GetUnitType(RevitUnitType.Piping_Pressure), value, out doubleResult))
                    {
                        internalUnitVal = RevitDoc.UnitUtils.ConvertFromInternalUnits(doubleResult, RevitUnitExtensions.GetDisplayUnitType(RevitDisplayUnitType.PoundsForcePerSquareInch));
                    }
                    break;
                case UnitType.Density:
                    if (RevitDoc.UnitFormatUtils.TryParse(Units, RevitUnitExtensions.GetUnitType(RevitUnitType.Piping_Density), value, out doubleResult))
                    {
                        internalUnitVal = RevitDoc.UnitUtils.ConvertFromInternalUnits(doubleResult, RevitUnitExtensions.GetDisplayUnitType(RevitDisplayUnitType.PoundsMassPerCubicFoot));
                    }
                    break;
                case UnitType.Area:
                    if (RevitDoc.UnitFormatUtils.TryParse(Units, RevitUnitExtensions.GetUnitType(RevitUnitType.Area), value, out doubleResult))
                    {
                        internalUnitVal = RevitDoc.UnitUtils.ConvertFromInternalUnits(doubleResult, RevitUnitExtensions.GetDisplayUnitType(RevitDisplayUnitType.SquareFeet));
                    }
                    break;
                case UnitType.PipeSize:
                    if (RevitDoc.UnitFormatUtils.TryParse(Units, RevitUnitExtensions.GetUnitType(RevitUnitType.PipeSize), value, out doubleResult))
                    {
                        internalUnitVal = RevitDoc.UnitUtils.ConvertFromInternalUnits(doubleResult, RevitUnitExtensions.GetDisplayUnitType(RevitDisplayUnitType.DecimalInches));
                    }
                    break;
                // K-factor text is parsed as a plain number. In metric documents, dividing by the
                // factor that Display multiplies by restores the stored value: Display of 2 shows
                // 28.8, and parsing that text gives back about 2, the small loss coming from
                // Display's one-decimal rounding.
                case UnitType.Kfactor:
                    if (RevitDoc.UnitFormatUtils.TryParse(Units, RevitUnitExtensions.GetUnitType(RevitUnitType.Number), value, out doubleResult))
                    {
                        if (IsMetric())
                        {
                            internalUnitVal = doubleResult / 14.416294563865552;
                        }
                        else
                        {
                            internalUnitVal = doubleResult;
                        }
                    }
                    break;
                // Angles are returned as parsed, in Revit internal units, with no further
                // conversion.
                case UnitType.Angle:
                    if (RevitDoc.UnitFormatUtils.TryParse(Units, RevitUnitExtensions.GetUnitType(RevitUnitType.Angle), value, out doubleResult))
                    {
                        internalUnitVal = doubleResult;
                    }
                    break;
                // Any other unit type, including LengthInches, which has no case here, is parsed
                // as a unitless number.
                default:
                    if (RevitDoc.UnitFormatUtils.TryParse(Units, RevitUnitExtensions.GetUnitType(RevitUnitType.Number), value, out doubleResult))
                    {
                        internalUnitVal = doubleResult;
                    }
                    break;
            }

            return internalUnitVal;
        }
    }
}
