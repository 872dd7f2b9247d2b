/*
 * Unit enumerations for angles, lengths and weights, each starting with None and labelled through
 * DescriptionAttribute. Three small interfaces turn numbers into display text: a plain display
 * value, a value paired with a settable display string, and a formatter from double to string.
 */
using System;
using System.ComponentModel;

namespace BradeLia.Maths.Units
{
    public enum AngleUnits
    {
        [Description("<None>")]
        None,

        [Description("Degrees")]
        Degrees,

        [Description("Radians")]
        Radians,

        [Description("Pi Radians")]
        PiRadians
    }

    /// <summary>
    /// Returns the full formatted value of whatever value type is parsed into its constructor.
    /// It is expected that instances of this type are used in a list.
    /// </summary>
    public interface IDisplayValue
    {
        string DisplayValue { get; }
    }

    public interface IDisplayValueParsible
    {
        double Value { get; }
        /// <summary>
        /// DisplayValue is settable while Value is read-only; the interface offers no setter for
        /// Value itself.
        /// </summary>
        string DisplayValue { get; set; }
    }

    public interface IValueFormatter
    {
        string Format(double value);
    }

    public enum LengthUnits
    {
        [Description("<None>")]
        None,

        [Description("Feet and Fractional Inches")]
        FractionalFootInches,

        [Description("Fractional Inches")]
        FractionalInches,

        [Description("Decimal Inches")]
        DecimalInches,

        [Description("Decimal Feet")]
        DecimalFeet,

        [Description("Meters")]
        Meters,

        [Description("Millimeters")]
        Millimeters,

        [Description("Centimeters")]
        Centimeters,

        /// <summary>
        /// Survey Feet is listed apart from Decimal Feet: the US survey foot is 1200/3937 m,
        /// slightly longer than the international foot of 0.3048 m.
        /// </summary>
        [Description("Survey Feet")]
        SurveyFeet
    }

    /// <summary>
    /// The pound member is named PoundsMass but labelled Pounds.
    /// </summary>
    public enum BRADELIA_WeightUnits
    {
        [Description("<None>")]
        None,

        [Description("Kilograms")]
        Kilograms,

        [Description("Pounds")]
        PoundsMass
    }
}
