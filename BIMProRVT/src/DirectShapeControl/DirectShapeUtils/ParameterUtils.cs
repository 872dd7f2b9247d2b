/*
 * Extension helpers that format lengths as FractionalFootInches display text and that write, read
 * or clear Revit parameter values, treating missing input as a request to clear the parameter.
 */
using Autodesk.Revit.DB;
using BradeLia.Logging;
using BradeLia.Maths.Units;
using System;

namespace DirectShapeControl.DirectShapeUtils
{
    public static class ParameterUtils
    {
        public static string GetLength(this double value)
        {
            var parh = new BradeLia.Maths.Units.Length(
                value,
                BradeLia.Maths.Units.LengthUnits.FractionalFootInches);
            return parh.DisplayValue.RemoveZeroes();
        }

        /// <summary>
        /// A Length in other units is not converted. Its raw Value is handed to the double overload
        /// and read as FractionalFootInches.
        /// </summary>
        public static string GetLength(this Length value)
        {
            if (value.Units != LengthUnits.FractionalFootInches)
            {
                return GetLength(value.Value);
            }
            return value.DisplayValue.RemoveZeroes();
        }

        public static void SetLength(this Parameter parameter, double? newValue)
        {
            // A null length clears the parameter instead of setting it. RemoveIfExist does nothing
            // when the parameter is null or has no value.
            if (!newValue.HasValue || !newValue.HasValue)
            {
                parameter.RemoveIfExist();
                return;
            }

            parameter.Set(newValue.Value);
        }

        public static void SetLength(this Parameter parameter, Length value)
        {
            if (value == null)
            {
                parameter.RemoveIfExist();
                return;
            }

            parameter.Set(value.Value);
        }

        /// <summary>
        /// Returns 0 for a null parameter or one without a value, so callers cannot tell those
        /// cases apart from a stored 0.
        /// </summary>
        public static int AsIntegerSafe(this Parameter? parameter)
        {
            if (parameter == null || !parameter.HasValue)
            {
                return 0;
            }

            return parameter.AsInteger();
        }

        public static void SetOrClear(this Parameter? parameter, string value)
        {
            // Null and empty strings both clear the value rather than storing an empty string.
            if (!string.IsNullOrEmpty(value))
            {
                parameter.Set(value);
                return;
            }

            parameter.ClearValue();
        }

        public static void RemoveIfExist(this Parameter? parameter)
        {
            if (parameter == null || !parameter.HasValue)
            {
                return;
            }

            // An InvalidOperationException from ClearValue is logged and not rethrown.
            try
            {
                parameter.ClearValue();
            }
            catch (InvalidOperationException ex)
            {
                Log.Instance.Error(ex);
            }
        }
    }
}
