/*
 * Holds a mass kept internally in kilograms and shown in kilograms or pounds mass, converted by a
 * factor table where one kilogram is 2.20462 pounds. Text is split by one anchored pattern into a
 * number and an optional word. When the word is present it sets the units first, so the number
 * that follows is stored through Value in those units. Display rounds the shown-unit value to a
 * whole number and appends the unit's symbol.
 */
using System;
using System.Linq;
using System.Numerics;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using BradeLia.Maths.Vectors;


namespace BradeLia.Maths.Units
{
	public class Weight : Measurement<BRADELIA_WeightUnits>, ICloneable
	{
		#region --- Constructors ---

		public Weight() { }

		public Weight(BRADELIA_WeightUnits defaultType) : base(defaultType) { }

		public Weight(double value) : base(value) { }

		public Weight(double value, BRADELIA_WeightUnits defaultUnits) : base(value, defaultUnits) { }

		/// <summary>
		/// Initializes a new instance of this object with the specific string.
		/// </summary>
		/// <param name="displayValue"> The string to parse into a value, or if the string is invalid an empty Weight. </param>
		public Weight(string displayValue) 
		{
			setByDisplayValue(displayValue);
		}

		/// <summary>
		/// Units are set before parsing, so a bare number such as "5" is read as 5 of defaultUnits,
		/// while text carrying its own unit word replaces them.
		/// </summary>
		public Weight(string displayValue, BRADELIA_WeightUnits defaultUnits) : base(defaultUnits) 
		{
			setByDisplayValue(displayValue);
		}
		#endregion

		public override BRADELIA_WeightUnits InternalUnits
		{
			get => BRADELIA_WeightUnits.Kilograms;
		}

		#region --- Protected ---

		/// <summary>
		/// Each entry is how many of that unit make one kilogram, so 10 lbm is stored as 10 /
		/// 2.20462 ≈ 4.536 kg. A unit missing from this table converts with factor 1.
		/// </summary>
		[XmlIgnore]
		public override Dictionary<Enum, double> Conversions { get; } = new Dictionary<Enum, double>()
															{
															  { BRADELIA_WeightUnits.Kilograms, 1 }
															, { BRADELIA_WeightUnits.PoundsMass, 2.20462 }
															};

		[XmlIgnore]
		public override Dictionary<Enum, string> Symbols { get; } = new Dictionary<Enum, string>()
															{
															  { BRADELIA_WeightUnits.Kilograms, " kg" }
															, { BRADELIA_WeightUnits.PoundsMass, " lbm" }
															};

		/// <summary>
		/// Retrives the Display representation of this object, which may already be formatted if its set to a text box.
		/// </summary>
		/// <returns> The display string for this object. </returns>
		protected override string getDisplayValue()
		{ 
			// A weight with no value (NaN) shows DefaultDisplayValue instead of a number.
			if (double.IsNaN(_value) || _value == DefaultValue) 
			{
				return DefaultDisplayValue;
			}

			string symbol = getSymbol(Units);

			switch (Units) 
			{
				case BRADELIA_WeightUnits.Kilograms:
						// Math.Round with no mode rounds halves to even, so 2.5 kg shows as "2 kg"
						// and 3.5 kg as "4 kg". The rounded double is turned into text with the
						// current culture.
						return Math.Round(ConvertTo(BRADELIA_WeightUnits.Kilograms)) + symbol;
							  
				case BRADELIA_WeightUnits.PoundsMass:
						return Math.Round(ConvertTo(BRADELIA_WeightUnits.PoundsMass)) + symbol;
							  
				case BRADELIA_WeightUnits.None:
				default:
						return "";
			}
		}

		/// <summary>
		/// Sets the Value and Unit Type for this object by parsing the supplied string.  There is some leeway in the parsing in so that things should generally work.
		/// </summary>
		/// <param name="displayValue"> The string to parse.</param>
		public override void setByDisplayValue(string displayValue)
		{ 
			if (string.IsNullOrWhiteSpace(displayValue)) 
			{
				_value = DefaultValue;
				return;
			}

			Match m = _regex.Match(displayValue);

			if (!m.Success)
			{
				_value = DefaultValue;
				return;
			}

			// Units change only when letters follow the number. The match is case-sensitive, so
			// "KG" or any unknown word falls to kilograms, and "lbf" is read as pounds mass.
			if (m.Groups[_patternUnits].Success && m.Groups[_patternUnits].Length > 0) 
			{	//Determine units...


				switch (m.Groups[_patternUnits].Value) 
				{
					case "kg":
							Units = BRADELIA_WeightUnits.Kilograms;
							break;

					case "lbm":
					case "lbs":
					case "lbf":
					case "lb":
							Units = BRADELIA_WeightUnits.PoundsMass;
							break;

					default:
							Units = BRADELIA_WeightUnits.Kilograms;
							break;				
				}
			}

			// Value writes through the indexer in the Units just set, so this step must follow the
			// unit switch. double.TryParse here uses the current culture. Text such as "kg" has an
			// empty value group and sets no number.
			if (m.Groups[_patternValue].Success && double.TryParse(m.Groups[_patternValue].Value, out double outValue)) 
			{	//Determine value...
				Value = outValue;
				StringParseSuccess = true;
			}
		}
		#endregion

		#region --- Static ---

		private static string _patternValue = "value";
		private static string _patternUnits = "units";
		/// <summary>
		/// Both groups are lazy, but the pattern is anchored at both ends, so they still take the
		/// whole number and the whole word. "12.5 kg" gives value "12.5" and units "kg", while "12
		/// 5 kg" or "5 k g" do not match and leave no value.
		/// </summary>
		private static string _pattern = @"^\s*(?<" + _patternValue + @">[\-\.0-9]*?)\s*(?<" + _patternUnits + @">[a-zA-Z]*?)\s*$";
		private static Regex _regex = new Regex(_pattern);

		#endregion

		#region --- Implicit Conversions from/to sub-class ---

		/// <summary>
		/// Gives the number in the shown Units, not necessarily in kilograms.
		/// </summary>
		public static implicit operator double(Weight weight) => weight.Value;

		public static implicit operator double?(Weight weight) => weight.Value;

		public static implicit operator string(Weight weight) => weight.DisplayValue;

		public static implicit operator Weight(string displayValue) => new Weight(displayValue);

		public static implicit operator Weight(double value) => new Weight(value);

		/// <summary>
		/// A null becomes NaN, the value of a weight that has none.
		/// </summary>
		public static implicit operator Weight(double? value) => new Weight(value ?? double.NaN);

		#endregion

		#region --- Arithmetic ---

		public static Weight   operator +(Weight value, Weight other) => value.Add<Weight, BRADELIA_WeightUnits>(other);

		public static Weight   operator -(Weight value, Weight other) => value.Subtract<Weight, BRADELIA_WeightUnits>(other);

		public static Weight   operator -(Weight value)               => value.Negate<Weight, BRADELIA_WeightUnits>();

		public static Weight   operator *(double other, Weight value) => value.Multiply<Weight, BRADELIA_WeightUnits>(other);

		public static Weight   operator *(Weight value, double other) => value.Multiply<Weight, BRADELIA_WeightUnits>(other);

		public static double   operator /(Weight value, Weight other) => value.Divide<Weight, BRADELIA_WeightUnits>(other);

		public static Weight   operator /(Weight value, double other) => value.Divide<Weight, BRADELIA_WeightUnits>(other);

		#endregion

		#region --- Comparative --- 

		public static bool operator < (Weight value, Weight other) => value.IsLessThan<Weight, BRADELIA_WeightUnits>(other);

		public static bool operator > (Weight value, Weight other) => value.IsGreaterThan<Weight, BRADELIA_WeightUnits>(other);

		public static bool operator <=(Weight value, Weight other) => value.IsLessThanEqualTo<Weight, BRADELIA_WeightUnits>(other);

		public static bool operator >=(Weight value, Weight other) => value.IsGreaterThanEqualTo<Weight, BRADELIA_WeightUnits>(other);

		public static bool operator ==(Weight value, Weight other) => value.IsEqualTo<Weight, BRADELIA_WeightUnits>(other);

		public static bool operator !=(Weight value, Weight other) => value.IsNotEqualTo<Weight, BRADELIA_WeightUnits>(other);

		public bool IsBetweenInclusive(Weight min, Weight max, Weight tolerance) => this.IsBetweenInclusive<Weight, BRADELIA_WeightUnits>(min, max, tolerance);

		#endregion

		#region IClonable

		/// <summary>
		/// The copy drops the PropertyChanged listeners of the original.
		/// </summary>
		public object Clone() => this.Clone<Weight>();

		#endregion
	}
}
