/*
 * Angle is a measurement stored internally in radians that converts to pi-radians and degrees
 * through a factor table, parses text such as "45 deg" or "1 1/2 π", and formats itself as a
 * number followed by a unit symbol. Parsing goes from the regex to the unit lookup, then to a
 * numeric value, and finally into the indexer for the parsed unit. The arithmetic, comparison and
 * rounding operators all pass Angle and AngleUnits as type arguments to generic helpers, so every
 * result comes back as an Angle or a plain number.
 */
using BradeLia.Common.Enumerations;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Media.Animation;
using System.Xml.Serialization;

namespace BradeLia.Maths.Units
{
    [Serializable]
    public class Angle : Measurement<AngleUnits>, ICloneable
    {
        #region MEMBERS
        public override AngleUnits InternalUnits { get; } = AngleUnits.Radians;

        /// <summary>
        /// Each factor is the amount of that unit in one radian, for example 57.2957... degrees or
        /// 1/π pi-radians. These fixed tables are left out of XML and JSON output.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public override Dictionary<Enum, double> Conversions { get; } = new()
        {
            { AngleUnits.Radians, 1 },
            { AngleUnits.PiRadians, 1 / Math.PI },
            { AngleUnits.Degrees, 57.29577951308232 }
        };

        /// <summary>
        /// Radian symbols begin with a space and the degree symbol does not, so text comes out as
        /// "1.5 rad" but "90°".
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public override Dictionary<Enum, string> Symbols { get; } = new()
        {
            { AngleUnits.Radians, " rad" },
            { AngleUnits.PiRadians, " π rad" },
            { AngleUnits.Degrees, "°" }
        };

        #endregion

        #region REGEX PARSING

        /// <summary>
        /// Each entry reads the value through the indexer in its own unit and yields only the
        /// number. getDisplayValue appends the symbol afterwards.
        /// </summary>
        private static readonly Dictionary<AngleUnits, Func<Angle, string>> _displayFunctions = new()
        {
            {AngleUnits.Radians, x => $"{x[AngleUnits.Radians]}"},
            {AngleUnits.PiRadians, x => $"{x[AngleUnits.PiRadians]}"},
            {AngleUnits.Degrees, x => $"{x[AngleUnits.Degrees]}" }
        };

        /// <summary>
        /// Keys are matched exactly and case-sensitively, so "Deg" is not found. Text with unknown
        /// or absent units falls back to the angle's current Units.
        /// </summary>
        private static readonly Dictionary<string, AngleUnits> _unitsByString = new()
        {
            { "degrees", AngleUnits.Degrees },
            { "d", AngleUnits.Degrees },
            { "deg", AngleUnits.Degrees },
            { "°", AngleUnits.Degrees },
            { "rad", AngleUnits.Radians },
            { "r", AngleUnits.Radians },
            { "pi-rad", AngleUnits.PiRadians },
            { "pi rad", AngleUnits.PiRadians },
            { "π rad", AngleUnits.PiRadians },
            { "π-rad", AngleUnits.PiRadians },
            { "pi r", AngleUnits.PiRadians },
            { "pi", AngleUnits.PiRadians },
            { "π r", AngleUnits.PiRadians },
            { "π", AngleUnits.PiRadians }
        };

        private static string _patternValue = "value";
        private static string _patternUnits = "units";
        private static string _patternFraction = "fraction";
        /// <summary>
        /// The first alternative matches a plain number followed by optional unit words. The second
        /// matches an optional whole part, then a fraction a/b, then units. Because '/' belongs to
        /// no class in the first alternative, a string like "1 1/2 deg" can only match the second.
        /// </summary>
        private static string _pattern = $@"^\s*(?<{_patternValue}>[\-\.0-9]*?)\s*(?<{_patternUnits}>[a-zA-Z°π\-]*?\s*?[a-zA-Z°π\-]*?)\s*$|" +
            $@"^\s*(?<{_patternValue}>[\-\.0-9]*?)\s*?(?<{_patternFraction}>[\-0-9]*/[\-0-9]*)\s*(?<{_patternUnits}>[a-zA-Z°π\-]*?\s*?[a-zA-Z°π\-]*?)\s*$";
        private static Regex _regex = new(_pattern);
        #endregion

        #region CONSTRUCTORS

        /// <summary>
        /// The angle of <paramref name="degrees"/> degrees, in radians.
        /// </summary>
        public static double ConvertFromDegreesToRadians(double degrees) => new Angle(degrees, AngleUnits.Degrees)[AngleUnits.Radians];

        public Angle() : base() { }
        public Angle(string displayValue)
            : this()
        { setByDisplayValue(displayValue); }
        /// <summary>
        /// The units given here apply whenever the string names no recognised unit.
        /// </summary>
        public Angle(string displayValue, AngleUnits units) : base(units)
        { setByDisplayValue(displayValue); }
        public Angle(double value, AngleUnits units) : base(units)
        { Value = value; }

        #endregion

        #region EQULAITY OVERRIDES

        /// <summary>
        /// Angles are equal whenever == holds, which allows a tolerance of 1e-9. Any object that is
        /// not an Angle is unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is Angle c)
            {
                return c == this;
            }
            return false;
        }

        #endregion

        #region OVERRIDES

        public override void setByDisplayValue(string displayValue)
        {
            // Blank input leaves the current value unchanged.
            if (string.IsNullOrWhiteSpace(displayValue))
            {
                return;
            }

            var match = _regex.Match(displayValue);
            if (!match.Success || (!match.Groups[_patternValue].Success && !match.Groups[_patternFraction].Success))
            {
                return;
            }

            // With "45" the units text is empty and not in the table, so the existing Units is
            // used.
            var units = _unitsByString.ContainsKey(match.Groups[_patternUnits].Value) 
                ? _unitsByString[match.Groups[_patternUnits].Value] 
                : Units;

            var value = double.NaN;
            if (match.Groups[_patternFraction].Success) 
            {
                var numerator = double.NaN;
                var denominator = double.NaN;
                var splitstring = match.Groups[_patternFraction].Value.Split('/');

                if (splitstring.Length == 2 
                    && double.TryParse(splitstring[0], out numerator) 
                    && double.TryParse(splitstring[1], out denominator))
                { 
                    // A whole-number part in front, as in "1 1/2", is added with the same sign.
                    value = numerator / denominator;
                    // For "-1 1/2", whole is -1 and the fraction is 0.5, so the value is -1.5. For
                    // "2 3/4 deg" it is 2.75 degrees.
                    if (double.TryParse(match.Groups[_patternValue].Value, out var whole))
                    {
                        value = whole < 0 ? whole - value : whole + value;
                    }
                }
            }
            else if (!(double.TryParse(match.Groups[_patternValue].Value, out value)))
            {
                return;
            }

            // This is reached only once a number has been obtained. A unit word that is not
            // recognised marks the parse as unsuccessful, yet the value is still stored in the
            // fallback unit.
            StringParseSuccess = !match.Groups[_patternUnits].Success 
                                || _unitsByString.ContainsKey(match.Groups[_patternUnits].Value);

            // The value is written in the unit that was parsed, and the indexer handles conversion
            // to the internal radians.
            this[units] = value;
        }

        protected override string getDisplayValue()
        {
            // An angle shown in Degrees with value 90 renders as "90°".
            return $"{_displayFunctions[Units](this)}{getSymbol(Units)}";
        }

        #endregion

        #region new ICLONE EFFECTORS
        /// <summary>
        /// This hides the base Clone so that callers get an Angle directly. The explicit ICloneable
        /// version returns the same copy as object.
        /// </summary>
        public new Angle Clone()
        { return this.Clone<Angle>(); }
        object ICloneable.Clone()
        { return this.Clone<Angle>(); }
        #endregion

        #region OPERATOR OVERRIDES

        /// <summary>
        /// This allows assignments such as Angle a = "30 deg". It uses the parameterless
        /// constructor, so text without units takes the base's default Units.
        /// </summary>
        public static implicit operator Angle(string displayValue)
        { return new Angle(displayValue); }

        public static Angle operator +(Angle Angle, Angle other)
        { return Angle.Add<Angle, AngleUnits>(other); }
        public static Angle operator -(Angle Angle, Angle other)
        { return Angle.Subtract<Angle, AngleUnits>(other); }
        public static Angle operator -(Angle Angle)
        { return Angle.Negate<Angle, AngleUnits>(); }
        public static Angle operator *(double other, Angle Angle)
        { return Angle.Multiply<Angle, AngleUnits>(other); }
        public static Angle operator *(Angle Angle, double other)
        { return Angle.Multiply<Angle, AngleUnits>(other); }
        /// <summary>
        /// Dividing one angle by another yields a unitless ratio rather than an Angle.
        /// </summary>
        public static double operator /(Angle Angle, Angle other)
        { return Angle.Divide<Angle, AngleUnits>(other); }
        public static Angle operator /(Angle Angle, double other)
        { return Angle.Divide<Angle, AngleUnits>(other); }
        public Angle RoundTo_Ceiling(Angle other) 
        {
            return this.RoundTo_Ceiling<Angle, AngleUnits>(other); 
        }

        #endregion

        #region COMPARISON OPERATORS

        public static bool operator <(Angle Angle, Angle other)
        { return Angle.IsLessThan<Angle, AngleUnits>(other); }
        public static bool operator >(Angle Angle, Angle other)
        { return Angle.IsGreaterThan<Angle, AngleUnits>(other); }
        public static bool operator <=(Angle Angle, Angle other)
        { return Angle.IsLessThanEqualTo<Angle, AngleUnits>(other); }
        public static bool operator >=(Angle Angle, Angle other)
        { return Angle.IsGreaterThanEqualTo<Angle, AngleUnits>(other); }

        /// <summary>
        /// Equality passes an explicit tolerance of 1e-9 to the shared comparison helper.
        /// </summary>
        public static bool operator ==(Angle Angle, Angle other)
        { return Angle.IsEqualTo<Angle, AngleUnits>(other, 0.000000001); }
        public static bool operator !=(Angle Angle, Angle other)
        { return Angle.IsNotEqualTo<Angle, AngleUnits>(other); }

        #endregion

        public bool IsBetweenInclusive(Angle min, Angle max, Angle tolerance)
        {
            return this.IsBetweenInclusive<Angle, AngleUnits>(min, max, tolerance);
        }

        public bool  IsBetweenInclusive(Angle min,  Angle max, double tolerance)
        {
            // A plain tolerance is read in the unit that min and max share, and in radians
            // otherwise. With both bounds in degrees, 0.5 means 0.5°.
            return this.IsBetweenInclusive<Angle, AngleUnits>(min, max, new Angle(tolerance,min.Units == max.Units ? min.Units : min.InternalUnits));
        }
    }
}
