/*
 * Collapses a group of objects into one data model: each writable double, int, string or bool?
 * property keeps its value when every object agrees, and otherwise gets a sentinel that marks it
 * as varying. SetSimpleVariesParameters reads the properties through reflection, picks the
 * GetVariesValue overload that fits the property type, and writes the result to the property of
 * the same name on the model. IsNumberVaries, IsStringVaries and IsBoolVaries later test a model
 * property for those same sentinels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BradeLia.Net.Utilities;

namespace BradeLia.Net.Parameters
{
    /// <summary>
    /// Holds the sentinels that are written when values differ: text for string properties and an
    /// integer for int and double properties, plus the tolerance used to group doubles and a digit
    /// count.
    /// </summary>
    internal class VariesParametersValues
    {
        public string StringVaries { get; private set; }

        public int NumberVaries { get; private set; }

        public double NumberVariesTolerance { get; private set; }

        public int NumberVariesToleranceDigits { get; private set; }

        public VariesParametersValues(string stringVaries, int numberVaries, double numberVariesTolerance, int numberVariesToleranceDigits)
        {
            this.StringVaries = stringVaries;
            this.NumberVaries = numberVaries;
            this.NumberVariesTolerance = numberVariesTolerance;
            this.NumberVariesToleranceDigits = numberVariesToleranceDigits;
        }
    }

    internal static class VariesParameterUtils
    {
        /// <summary>
        /// Each object in objectsArray must expose the properties of type, and dataModel must have
        /// a settable property of the same name for each handled one. Properties of other types are
        /// skipped. A lazy objectsArray is enumerated again for each property.
        /// </summary>
        internal static void SetSimpleVariesParameters(IEnumerable<object> objectsArray, object dataModel, Type type, VariesParametersValues variesValues)
        {
            Type dataModelType = dataModel.GetType();

            PropertyInfo[] propArrayInfo = type.GetProperties();

            foreach (PropertyInfo prop in propArrayInfo)
            {
                if (prop.CanWrite)
                {
                    if (prop.PropertyType == typeof(double))
                    {
                        // Example with tolerance 0.01: 2.0, 2.005 and 2.0 form one group, so 2.0
                        // is written. 2.0 and 2.5 form two groups, so NumberVaries is written,
                        // widened to double.
                        dataModelType.GetProperty(prop.Name).SetValue(
                            dataModel,
                            VariesParameterUtils.GetVariesValue(objectsArray.Select(properties => (double)prop.GetValue(properties)), variesValues.NumberVaries, variesValues.NumberVariesTolerance)
                        );
                    }
                    else if (prop.PropertyType == typeof(int))
                    {
                        dataModelType.GetProperty(prop.Name).SetValue(
                            dataModel,
                            VariesParameterUtils.GetVariesValue(objectsArray.Select(properties => (int)prop.GetValue(properties)), variesValues.NumberVaries)
                        );
                    }
                    else if (prop.PropertyType == typeof(string))
                    {
                        dataModelType.GetProperty(prop.Name).SetValue(
                            dataModel,
                            VariesParameterUtils.GetVariesValue(objectsArray.Select(properties => (string)prop.GetValue(properties)), variesValues.StringVaries)
                        );
                    }
                    else if (prop.PropertyType == typeof(bool?))
                    {
                        // bool? has no separate sentinel; null itself means varies.
                        dataModelType.GetProperty(prop.Name).SetValue(
                            dataModel,
                            VariesParameterUtils.GetVariesValue(objectsArray.Select(properties => (bool?)prop.GetValue(properties)))
                        );
                    }
                }
            }
        }

        /// <summary>
        /// Returns the one distinct value, or variesValue for zero or several distinct values. Null
        /// counts as a value, so null mixed with text varies, while all-null returns null.
        /// </summary>
        internal static string GetVariesValue(IEnumerable<string> values, string variesValue)
        {
            var select = values.Distinct();

            if (select.Count() != 1)
                return variesValue;

            return select.FirstOrDefault();
        }

        /// <summary>
        /// DoubleComparer gives every value the same hash, so Distinct tests each value against the
        /// kept ones with the tolerance and keeps the first value of each group.
        /// </summary>
        internal static double GetVariesValue(IEnumerable<double> values, int variesValue, double tolerance)
        {
            var select = values.Distinct(new DoubleComparer(tolerance));

            if (select.Count() != 1)
                return variesValue;

            return select.FirstOrDefault();
        }

        internal static int GetVariesValue(IEnumerable<int> values, int variesValue)
        {
            var select = values.Distinct();

            if (select.Count() != 1)
                return variesValue;

            return select.FirstOrDefault();
        }

        /// <summary>
        /// Returns null for disagreement, for empty input and for all-null input alike.
        /// </summary>
        internal static bool? GetVariesValue(IEnumerable<bool?> values)
        {
            var select = values.Distinct();

            if (select.Count() != 1)
                return null;

            return select.FirstOrDefault();
        }


        /// <summary>
        /// True when an int or double property, rounded to toleranceDigits places, equals
        /// variesValue. For example, with variesValue 5 and 2 digits, a stored 4.999 rounds to 5.0
        /// and counts as varies.
        /// </summary>
        internal static bool IsNumberVaries(this PropertyInfo propInfo, object valueModel, int variesValue, int toleranceDigits)
        {
            return (propInfo.PropertyType == typeof(double) || propInfo.PropertyType == typeof(int))
                && (Math.Round(Convert.ToDouble(propInfo.GetValue(valueModel)), toleranceDigits) == variesValue);
        }

        /// <summary>
        /// Uses ordinal, case-sensitive equality. A null value returns false before ToString is
        /// reached.
        /// </summary>
        internal static bool IsStringVaries(this PropertyInfo propInfo, object valueModel, string variesValue)
        {
            return propInfo.PropertyType == typeof(string)
                && propInfo.GetValue(valueModel) != null
                && propInfo.GetValue(valueModel).ToString().Equals(variesValue);
        }

        internal static bool IsBoolVaries(this PropertyInfo propInfo, object valueModel)
        {
            if (propInfo.PropertyType == typeof(bool?))
            {
                return ((bool?)propInfo.GetValue(valueModel) == null);
            }

            return false;
        }
    }

}
