/*
 * Generic layer over the non-generic Measurement base, which keeps its units as System.Enum. This
 * class lets callers work with their own enum type T and casts to and from System.Enum on every
 * access. Derived classes supply InternalUnits, which feeds the base's _internalUnits.
 */
using System;


namespace BradeLia.Maths.Units
{
	/// <summary>
	/// This class is also an abstract class that models a physical measurement with a value and units.
	/// </summary>
	/// <typeparam name="T"> The units type. </typeparam>
	public abstract class Measurement<T> : Measurement where T : System.Enum
	{
		public Measurement() { }

		internal Measurement(T defaultType) : base(defaultType) { }

		internal Measurement(double value) : base(value) { }

		internal Measurement(double value, bool displaySymbol) : base(value, displaySymbol) { }

		internal Measurement(double value, T defaultUnits) : base(value, defaultUnits) { }

		internal Measurement(double value, T defaultUnits, bool displaySymbol) : base(value, defaultUnits, displaySymbol) { }

		/// <summary>
		/// Hides the <see cref="Measurement.Units"/> base class property. At the time of this writing, I wanted to continue using the name "Units" instead of "Type", even in the derived classes.
		/// So, this property hides the base class one, and converts to/from the generic.
		/// </summary>
		public T Units
		{
			get
			{  
				// Throws InvalidCastException if the base holds an enum of any type other than T,
				// so base.Units must only ever hold a T.
				return (T)(System.Enum)base.Units;
			}
			set
			{
				// T is constrained to System.Enum, so this conversion boxes the value.
				base.Units = (value as System.Enum);
			}
		}

		/// <summary>
		/// Gets or sets the measurement, setting it with respect to the specified units.
		/// </summary>
		/// <param name="units"> The units in which the value should be set. </param>
		/// <returns> The value expressed in the specified units. </returns>
		public double this[T units]
		{
			get
			{
				return base[(System.Enum)units];
			}
			set
			{
				base[(System.Enum)units] = value;
			}
		}

		/// <summary>
		/// Returns the value of this object when converted to the specified unit.
		/// </summary>
		/// <param name="units"> The units to convert this value to. For example: inches to cm. </param>
		/// <returns> The value of this object, expressed in the specified units. </returns>
		public double ConvertTo(T units)
		{
			return base.ConvertTo(units);
		}

		/// <summary>
		/// Retrieves the symbol that represents the given units.
		/// </summary>
		/// <param name="units"> The units for which to display a symbol. </param>
		/// <returns> The symbol that best represents those units.<para/>
		/// For example, inches would return the " symbol, or inch sign.</returns>
		protected string getSymbol(T units)
		{
			return base.getSymbol(units);
		}
		/// <summary>
		/// Passes the units to the base Format as a System.Enum.
		/// </summary>
		public string Format(T units)
		{
			return base.Format(units);
		}

		#region --- NOT Public, but THIS level of the inheritance. All further derivations require access to _internalUnits. ---

		/// <summary>
		/// private protected limits this override to derived classes in the same assembly; it only
		/// forwards to InternalUnits.
		/// </summary>
		private protected override System.Enum _internalUnits => InternalUnits;

		public abstract T InternalUnits
		{
			get;
		}


		#endregion
	}
}
