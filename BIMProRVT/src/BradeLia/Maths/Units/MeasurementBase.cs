using System;
using System.Collections.Generic;
using System.ComponentModel;

using BradeLia.Maths.Sequences;


namespace BradeLia.Maths.Units
{
	/// <summary>
	/// A physical measurement: a value kept in the internal units of its kind, and the units it is shown in.
	/// <see cref="Value"/>, the indexer and <see cref="DisplayValue"/> work in the shown <see cref="Units"/>;
	/// the interfaces (<see cref="IDisplayValueParsible.Value"/>, <see cref="ISequenceItem.Value"/>) work in the
	/// internal units, so measurements shown in different units compare and add up alike.
	/// </summary>
	public abstract class Measurement : IDisplayValue, IDisplayValueParsible, ISequenceItem, INotifyPropertyChanged
	{
		/// <summary>
		/// The value of a measurement that was never set, or whose text could not be read.
		/// </summary>
		public const double DefaultValue = double.NaN;

		/// <summary>
		/// What a measurement without a value shows; each measurement may set its own. It is for display
		/// only and is not stored with the measurement.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		[Newtonsoft.Json.JsonIgnore]
		public string DefaultDisplayValue { get; set; } = "";

		/// <summary>
		/// The value in the internal units.
		/// </summary>
		protected double _value = DefaultValue;

		private Enum _units;

		protected Measurement() { }

		protected Measurement(Enum defaultUnits)
		{
			_units = defaultUnits;
		}

		protected Measurement(double value)
		{
			_value = value;
		}

		protected Measurement(double value, bool displaySymbol) : this(value)
		{
			DisplaySymbol = displaySymbol;
		}

		/// <summary>
		/// <paramref name="value"/> is expressed in <paramref name="defaultUnits"/>, which also become the shown units.
		/// </summary>
		protected Measurement(double value, Enum defaultUnits) : this(defaultUnits)
		{
			this[defaultUnits] = value;
		}

		protected Measurement(double value, Enum defaultUnits, bool displaySymbol) : this(value, defaultUnits)
		{
			DisplaySymbol = displaySymbol;
		}

		/// <summary>
		/// How many of each unit make one internal unit.
		/// </summary>
		public abstract Dictionary<Enum, double> Conversions { get; }

		/// <summary>
		/// The symbol written after a value in each unit.
		/// </summary>
		public abstract Dictionary<Enum, string> Symbols { get; }

		private protected abstract Enum _internalUnits { get; }

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// The units the value is shown and set in; the internal units until set.
		/// </summary>
		public Enum Units
		{
			get => _units ?? _internalUnits;
			set
			{
				_units = value;
				notifyValueChanged();
			}
		}

		private double _minValue = double.NegativeInfinity;

		private double _maxValue = double.PositiveInfinity;

		/// <summary>
		/// The smallest value, in internal units, the measurement takes; smaller values are raised to it.
		/// </summary>
		public double MinValue
		{
			get => _minValue;
			set
			{
				_minValue = value;
				setInternalValue(_value);
			}
		}

		/// <summary>
		/// The largest value, in internal units, the measurement takes; larger values are lowered to it.
		/// </summary>
		public double MaxValue
		{
			get => _maxValue;
			set
			{
				_maxValue = value;
				setInternalValue(_value);
			}
		}

		/// <summary>
		/// The range, in internal units, a value is expected in; a value outside it is kept but flagged.
		/// </summary>
		public double MinExpectedValue { get; set; } = double.NegativeInfinity;

		public double MaxExpectedValue { get; set; } = double.PositiveInfinity;

		/// <summary>
		/// True when the value lies within the expected range, or has no value.
		/// </summary>
		public bool IsInExpectedRange => !IsValid || (_value >= MinExpectedValue && _value <= MaxExpectedValue);

		/// <summary>
		/// Whether the display text ends with the units' symbol.
		/// </summary>
		public bool DisplaySymbol { get; set; } = true;

		/// <summary>
		/// Whether the last text given to <see cref="setByDisplayValue(string)"/> was read.
		/// </summary>
		public bool StringParseSuccess { get; protected set; }

		public bool IsValid => !double.IsNaN(_value);

		/// <summary>
		/// The value in the shown <see cref="Units"/>.
		/// </summary>
		public double Value
		{
			get => this[Units];
			set => this[Units] = value;
		}

		double IDisplayValueParsible.Value => _value;

		double ISequenceItem.Value
		{
			get => _value;
			set => _value = value;
		}

		/// <summary>
		/// The value in the given units. Units without a conversion are taken as the internal units.
		/// </summary>
		public double this[Enum units]
		{
			get => _value * getConversion(units);
			set => setInternalValue(value / getConversion(units));
		}

		public string DisplayValue
		{
			get => getDisplayValue();
			set => setByDisplayValue(value);
		}

		public double ConvertTo(Enum units)
		{
			return this[units];
		}

		/// <summary>
		/// The display text of this value in the given units; the shown units do not change.
		/// </summary>
		public string Format(Enum units)
		{
			var copy = Clone<Measurement>();
			copy.Units = units;
			return copy.DisplayValue;
		}

		public T Clone<T>() where T : Measurement
		{
			var clone = (T)MemberwiseClone();
			clone.PropertyChanged = null;
			return clone;
		}

		/// <summary>
		/// How a value, in internal units, shows in this measurement's units; "-∞" or "+∞" beyond the
		/// range a length in inches can hold, null when it is not a number.
		/// </summary>
		public string ApplyFormattingTo(double value)
		{
			if (double.IsNaN(value))
			{
				return null;
			}
			if (value <= -double.MaxValue / 12)
			{
				return "-∞";
			}
			if (value >= double.MaxValue / 12)
			{
				return "+∞";
			}

			var copy = Clone<Measurement>();
			copy._value = value;
			return copy.DisplayValue;
		}

		public abstract void setByDisplayValue(string displayValue);

		protected abstract string getDisplayValue();

		protected string getSymbol(Enum units)
		{
			return units != null && Symbols.TryGetValue(units, out var symbol) ? symbol : string.Empty;
		}

		public override bool Equals(object obj)
		{
			return obj is Measurement other
				&& other.GetType() == GetType()
				&& (_value.Equals(other._value) || Math.Abs(_value - other._value) < 1e-9);
		}

		public override int GetHashCode()
		{
			return GetType().GetHashCode();
		}

		public override string ToString()
		{
			return DisplayValue;
		}

		/// <summary>
		/// Sets the value in internal units, kept within <see cref="MinValue"/> and <see cref="MaxValue"/>, and tells the listeners.
		/// </summary>
		private protected void setInternalValue(double value)
		{
			_value = double.IsNaN(value) ? value : Math.Min(Math.Max(value, _minValue), _maxValue);
			notifyValueChanged();
		}

		private protected void notifyValueChanged()
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DisplayValue)));
		}

		private double getConversion(Enum units)
		{
			return units != null && Conversions.TryGetValue(units, out var factor) ? factor : 1;
		}
	}
}
