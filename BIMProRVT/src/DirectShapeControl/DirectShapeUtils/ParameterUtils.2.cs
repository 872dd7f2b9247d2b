/*
 * Extension helpers that format lengths as foot-inch text and that write, read or clear Revit
 * parameter values while guarding against missing values. The length setters treat null as a
 * request to clear the parameter through RemoveIfExist instead of writing a value.
 */
using Autodesk.Revit.DB;
using BradeLia.Logging;
using BradeLia.Maths;
using BradeLia.Maths.Units;
using System;

namespace DirectShapeControl.DirectShapeUtils
{
    public static class ParameterUtils
    {
        public static string GetLength(this double value)
        {
            // The double is taken as a value already in FractionalFootInches units, and its
            // display text is passed through RemoveZeroes.
            Length length = new Length(value, LengthUnits.FractionalFootInches);
            return length.DisplayValue.RemoveZeroes();
        }
        public static string GetLength(this Length value)
        {
            if (value.Units == LengthUnits.FractionalFootInches)
            {
                return value.DisplayValue.RemoveZeroes();
            }
            // For other units the raw Value is passed to the double overload, which builds a
            // FractionalFootInches length from it.
            return value.Value.GetLength();
        }

        public static void SetLength(this Parameter parameter, double? newValue)
        {
            // A null value clears any existing value instead of writing, and otherwise Set
            // receives the double unchanged.
            if (newValue == null || newValue.HasValue == false)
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

        public static int AsIntegerSafe(this Parameter parameter)
        {
            // A null parameter or one with no value gives 0, so callers cannot tell either case
            // apart from a stored 0.
            if (parameter is null || parameter.HasValue == false)
            {
                return 0;
            }
            return parameter.AsInteger();
        }

        public static void SetOrClear(this Parameter parameter, string value)
        {
            // A null or empty string clears the parameter rather than storing empty text.
            if (!string.IsNullOrEmpty(value))
            {
                parameter.Set(value);
            }
            else
            {
                parameter.ClearValue();
            }
        }

        public static void RemoveIfExist(this Parameter parameter)
        {
            // Does nothing when the parameter is null or already has no value; an
            // InvalidOperationException from ClearValue is logged and swallowed, so the caller
            // carries on.
            if (parameter is null || parameter.HasValue == false)
            {
                return;
            }

            try
            {
                parameter.ClearValue();
            }
            catch (InvalidOperationException e)
            {
                Log.Instance.Error(e);
            }
        }
    }
}
