using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

using Newtonsoft.Json;


namespace BradeLia.Maths.Units
{
	/// <summary>
	/// A length, kept in decimal feet (the host's internal length unit) and shown in any <see cref="LengthUnits"/>,
	/// for example <c>1' 7 5/8"</c> in feet and fractional inches.
	/// </summary>
	[Serializable]
	public class Length : Measurement<LengthUnits>, ICloneable, IComparable<Length>
	{
		#region --- Constructors ---

		public Length() { }

		public Length(LengthUnits defaultUnits) : base(defaultUnits) { }

		/// <summary>
		/// <paramref name="value"/> is in decimal feet.
		/// </summary>
		public Length(double value) : base(value) { }

		/// <summary>
		/// <paramref name="value"/> is in decimal feet; a whole number such as <c>new Length(0)</c> lands here
		/// rather than being read as units.
		/// </summary>
		public Length(int value) : base(value) { }

		/// <summary>
		/// <paramref name="value"/> is in decimal feet; <paramref name="displaySymbol"/> says whether the unit
		/// symbol is shown after the number.
		/// </summary>
		public Length(double value, bool displaySymbol) : base(value, displaySymbol) { }

		/// <summary>
		/// <paramref name="value"/> is expressed in <paramref name="units"/>, which are also the units shown.
		/// </summary>
		public Length(double value, LengthUnits units) : base(value, units) { }

		public Length(double value, LengthUnits units, bool displaySymbol) : base(value, units, displaySymbol) { }

		/// <summary>
		/// <paramref name="precision"/> is the number of decimals shown in decimal units.
		/// </summary>
		public Length(double value, LengthUnits units, bool displaySymbol = true, int precision = 6) : base(value, units, displaySymbol)
		{
			Precision = precision;
		}

		/// <summary>
		/// Reads the text, for example <c>1' 2 1/2"</c>, <c>3/4"</c>, <c>1.5'</c> or <c>25 mm</c>, and shows the
		/// value in the units the text was written in.
		/// </summary>
		public Length(string displayValue)
		{
			parse(displayValue, true);
		}

		/// <summary>
		/// Reads the text and shows the value in <paramref name="units"/>; a bare number is taken in those units.
		/// </summary>
		public Length(string displayValue, LengthUnits units) : base(units)
		{
			parse(displayValue, false);
		}

		#endregion

		#region --- Static ---

		/// <summary>
		/// A new zero length, shown in feet and fractional inches.
		/// </summary>
		public static Length Zero => new Length(0, LengthUnits.FractionalFootInches);

		/// <summary>
		/// A new 1/32" length, the usual tolerance between lengths.
		/// </summary>
		public static Length OneThirtySecondInch => new Length(1d / 32, LengthUnits.FractionalInches);

		/// <summary>
		/// Short names of the units, for column headers such as "X (ft)".
		/// </summary>
		public static Dictionary<LengthUnits, string> Abbreviations { get; } = new Dictionary<LengthUnits, string>()
		{
			{ LengthUnits.None, "" },
			{ LengthUnits.FractionalFootInches, "ft-in" },
			{ LengthUnits.FractionalInches, "in" },
			{ LengthUnits.DecimalInches, "in" },
			{ LengthUnits.DecimalFeet, "ft" },
			{ LengthUnits.Meters, "m" },
			{ LengthUnits.Millimeters, "mm" },
			{ LengthUnits.Centimeters, "cm" },
			{ LengthUnits.SurveyFeet, "USft" }
		};

		/// <summary>
		/// True when the text reads as a length written with its units.
		/// </summary>
		public static bool IsLength(string displayValue)
		{
			var length = new Length(displayValue);
			return length.StringParseSuccess && length.IsValid;
		}

		#endregion

		#region --- Members ---

		public override LengthUnits InternalUnits => LengthUnits.DecimalFeet;

		/// <summary>
		/// Decimals shown in decimal units; when not set, up to six are shown and trailing zeros dropped.
		/// </summary>
		public int? Precision { get; set; }

		/// <summary>
		/// Fractional inches are shown rounded to this many parts of an inch: 16 shows sixteenths; a finer
		/// value (64, 256) keeps small sizes readable.
		/// </summary>
		public int FractionalInchDenominator { get; set; } = 16;

		[XmlIgnore]
		[JsonIgnore]
		public override Dictionary<Enum, double> Conversions { get; } = new Dictionary<Enum, double>()
		{
			{ LengthUnits.FractionalFootInches, 1 },
			{ LengthUnits.DecimalFeet, 1 },
			{ LengthUnits.FractionalInches, 12 },
			{ LengthUnits.DecimalInches, 12 },
			{ LengthUnits.Meters, 0.3048 },
			{ LengthUnits.Centimeters, 30.48 },
			{ LengthUnits.Millimeters, 304.8 },
			{ LengthUnits.SurveyFeet, 0.3048 * 3937 / 1200 }
		};

		[XmlIgnore]
		[JsonIgnore]
		public override Dictionary<Enum, string> Symbols { get; } = new Dictionary<Enum, string>()
		{
			{ LengthUnits.FractionalFootInches, "\"" },
			{ LengthUnits.FractionalInches, "\"" },
			{ LengthUnits.DecimalInches, "\"" },
			{ LengthUnits.DecimalFeet, "'" },
			{ LengthUnits.Meters, " m" },
			{ LengthUnits.Centimeters, " cm" },
			{ LengthUnits.Millimeters, " mm" },
			{ LengthUnits.SurveyFeet, " USft" }
		};

		#endregion

		#region --- Display ---

		protected override string getDisplayValue()
		{
			if (double.IsNaN(_value))
			{
				return DefaultDisplayValue;
			}

			switch (Units)
			{
				case LengthUnits.FractionalFootInches:
					return formatFeetAndInches();

				case LengthUnits.FractionalInches:
					return formatFractionalInches();

				case LengthUnits.None:
					return DefaultDisplayValue;

				default:
					return formatDecimal(this[Units]) + (DisplaySymbol ? getSymbol(Units) : string.Empty);
			}
		}

		private string formatDecimal(double value)
		{
			return Precision.HasValue
				? value.ToString("F" + Math.Max(0, Precision.Value), CultureInfo.InvariantCulture)
				: Math.Round(value, 6).ToString("0.######", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Whole feet, whole inches and the fraction of an inch: <c>1' 0 1/2"</c>, <c>0' 3"</c>.
		/// </summary>
		private string formatFeetAndInches()
		{
			long parts = (long)Math.Round(Math.Abs(this[LengthUnits.FractionalInches]) * FractionalInchDenominator);
			var sign = parts != 0 && _value < 0 ? "-" : string.Empty;
			long partsPerFoot = 12L * FractionalInchDenominator;
			long feet = parts / partsPerFoot;
			long inchParts = parts % partsPerFoot;

			return $"{sign}{feet}' {formatInchParts(inchParts)}{(DisplaySymbol ? getSymbol(Units) : string.Empty)}";
		}

		/// <summary>
		/// Whole inches and the fraction of an inch: <c>1 1/2"</c>, <c>3/4"</c>, <c>2"</c>.
		/// </summary>
		private string formatFractionalInches()
		{
			long parts = (long)Math.Round(Math.Abs(this[LengthUnits.FractionalInches]) * FractionalInchDenominator);
			var sign = parts != 0 && _value < 0 ? "-" : string.Empty;

			return $"{sign}{formatInchParts(parts, false)}{(DisplaySymbol ? getSymbol(Units) : string.Empty)}";
		}

		private string formatInchParts(long parts, bool alwaysShowWholeInches = true)
		{
			long whole = parts / FractionalInchDenominator;
			long numerator = parts % FractionalInchDenominator;
			if (numerator == 0)
			{
				return whole.ToString(CultureInfo.InvariantCulture);
			}

			long denominator = FractionalInchDenominator;
			while (numerator % 2 == 0)
			{
				numerator /= 2;
				denominator /= 2;
			}

			var fraction = $"{numerator}/{denominator}";
			return whole == 0 && !alwaysShowWholeInches ? fraction : $"{whole} {fraction}";
		}

		#endregion

		#region --- Parsing ---

		private const string NumberPattern = @"\d+(?:\.\d*)?|\.\d+";
		private static readonly Regex _metricRegex = new Regex($@"^(?<value>{NumberPattern})\s*(?<units>mm|cm|m)$", RegexOptions.IgnoreCase);
		private static readonly Regex _surveyFeetRegex = new Regex($@"^(?<value>{NumberPattern})\s*(?:usft|us ft|survey ft)$", RegexOptions.IgnoreCase);
		private static readonly Regex _imperialRegex = new Regex(
			$@"^(?:(?<feet>{NumberPattern})\s*(?:'(?!')|ft\b|feet\b))?\s*-?\s*" +
			$@"(?:(?<inches>{NumberPattern})(?=\s|$|""|''|in\b)\s*)?" +
			$@"(?:(?<numerator>\d+)\s*/\s*(?<denominator>\d+)\s*)?" +
			$@"(?<inchMark>""|''|in\b|inch(?:es)?\b)?$", RegexOptions.IgnoreCase);

		/// <summary>
		/// Reads the text and keeps the units shown. Text that cannot be read leaves no value.
		/// </summary>
		public override void setByDisplayValue(string displayValue)
		{
			parse(displayValue, false);
		}

		private void parse(string displayValue, bool adoptUnits)
		{
			StringParseSuccess = false;
			_value = DefaultValue;
			if (string.IsNullOrWhiteSpace(displayValue))
			{
				return;
			}

			var text = displayValue.Trim();
			var negative = text.StartsWith("-");
			if (negative)
			{
				text = text.Substring(1).TrimStart();
			}

			if (!tryRead(text, out double value, out LengthUnits readUnits))
			{
				return;
			}

			StringParseSuccess = true;
			if (readUnits == LengthUnits.None)
			{
				// A bare number is in the units shown.
				this[Units] = negative ? -value : value;
			}
			else
			{
				if (adoptUnits)
				{
					Units = readUnits;
				}
				setInternalValue(negative ? -value : value);
			}
		}

		/// <summary>
		/// Reads unsigned text. For a bare number, <paramref name="value"/> is the number itself and
		/// <paramref name="units"/> is None; otherwise <paramref name="value"/> is in feet.
		/// </summary>
		private static bool tryRead(string text, out double value, out LengthUnits units)
		{
			units = LengthUnits.None;

			if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
			{
				return true;
			}

			value = double.NaN;
			var metric = _metricRegex.Match(text);
			if (metric.Success)
			{
				var number = double.Parse(metric.Groups["value"].Value, CultureInfo.InvariantCulture);
				switch (metric.Groups["units"].Value.ToLowerInvariant())
				{
					case "mm":
						units = LengthUnits.Millimeters;
						value = number / 304.8;
						break;
					case "cm":
						units = LengthUnits.Centimeters;
						value = number / 30.48;
						break;
					default:
						units = LengthUnits.Meters;
						value = number / 0.3048;
						break;
				}
				return true;
			}

			var survey = _surveyFeetRegex.Match(text);
			if (survey.Success)
			{
				units = LengthUnits.SurveyFeet;
				value = double.Parse(survey.Groups["value"].Value, CultureInfo.InvariantCulture) / (0.3048 * 3937 / 1200);
				return true;
			}

			var imperial = _imperialRegex.Match(text);
			if (!imperial.Success)
			{
				return false;
			}

			var hasFeet = imperial.Groups["feet"].Success;
			var hasInches = imperial.Groups["inches"].Success;
			var hasFraction = imperial.Groups["numerator"].Success;
			var hasInchMark = imperial.Groups["inchMark"].Success;

			// Without a foot or inch mark the text is a plain number, which was read above.
			if ((!hasFeet && !hasInches && !hasFraction) || (!hasFeet && !hasInchMark && !hasFraction))
			{
				return false;
			}

			double inches = hasInches ? double.Parse(imperial.Groups["inches"].Value, CultureInfo.InvariantCulture) : 0;
			if (hasFraction)
			{
				var denominator = double.Parse(imperial.Groups["denominator"].Value, CultureInfo.InvariantCulture);
				if (denominator == 0)
				{
					return false;
				}
				inches += double.Parse(imperial.Groups["numerator"].Value, CultureInfo.InvariantCulture) / denominator;
			}

			double feet = hasFeet ? double.Parse(imperial.Groups["feet"].Value, CultureInfo.InvariantCulture) : 0;
			value = feet + inches / 12;

			if (hasFeet)
			{
				units = (hasInches || hasFraction || hasInchMark || Math.Truncate(feet) == feet) ? LengthUnits.FractionalFootInches : LengthUnits.DecimalFeet;
			}
			else
			{
				units = !hasFraction && imperial.Groups["inches"].Value.Contains(".") ? LengthUnits.DecimalInches : LengthUnits.FractionalInches;
			}

			return true;
		}

		#endregion

		#region --- Cloning ---

		public Length Clone() => this.Clone<Length>();

		object ICloneable.Clone() => this.Clone<Length>();

		#endregion

		#region --- Implicit Conversions ---

		public static implicit operator Length(string displayValue) => new Length(displayValue);

		public static implicit operator Length((double value, LengthUnits units) length) => new Length(length.value, length.units);

		#endregion

		#region --- Arithmetic ---

		public static Length operator +(Length value, Length other) => value.Add<Length, LengthUnits>(other);

		public static Length operator -(Length value, Length other) => value.Subtract<Length, LengthUnits>(other);

		public static Length operator -(Length value) => value.Negate<Length, LengthUnits>();

		public static Length operator *(double other, Length value) => value.Multiply<Length, LengthUnits>(other);

		public static Length operator *(Length value, double other) => value.Multiply<Length, LengthUnits>(other);

		public static double operator /(Length value, Length other) => value.Divide<Length, LengthUnits>(other);

		public static Length operator /(Length value, double other) => value.Divide<Length, LengthUnits>(other);

		#endregion

		#region --- Comparative ---

		public static bool operator <(Length value, Length other) => value.IsLessThan<Length, LengthUnits>(other);

		public static bool operator >(Length value, Length other) => value.IsGreaterThan<Length, LengthUnits>(other);

		public static bool operator <=(Length value, Length other) => value.IsLessThanEqualTo<Length, LengthUnits>(other);

		public static bool operator >=(Length value, Length other) => value.IsGreaterThanEqualTo<Length, LengthUnits>(other);

		public static bool operator ==(Length value, Length other) => value.IsEqualTo<Length, LengthUnits>(other);

		public static bool operator !=(Length value, Length other) => value.IsNotEqualTo<Length, LengthUnits>(other);

		public bool IsBetweenInclusive(Length min, Length max, Length tolerance) => this.IsBetweenInclusive<Length, LengthUnits>(min, max, tolerance);

		/// <summary>
		/// <paramref name="tolerance"/> is in the units of <paramref name="min"/> (when min and max share units),
		/// otherwise in decimal feet.
		/// </summary>
		public bool IsBetweenInclusive(Length min, Length max, double tolerance) =>
			this.IsBetweenInclusive<Length, LengthUnits>(min, max, new Length(tolerance, min.Units == max.Units ? min.Units : InternalUnits));

		public bool IsLessThanEqualTo(Length other) => this.IsLessThanEqualTo<Length, LengthUnits>(other);

		/// <summary>
		/// Orders by the value in decimal feet, whatever the units shown, so Max and OrderBy work on lengths.
		/// </summary>
		public int CompareTo(Length other) => other is null ? 1 : _value.CompareTo(other._value);

		public override bool Equals(object obj) => obj is Length other && this == other;

		public override int GetHashCode() => base.GetHashCode();

		#endregion
	}
}
