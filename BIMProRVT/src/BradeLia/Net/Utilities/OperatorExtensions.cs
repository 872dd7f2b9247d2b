/*
 * Reduces a list to one value chosen by an Operator. Sum and Multiply treat the items as numbers,
 * while None and any other value join their texts.
 */
using BradeLia.Common.Enumerations;
using System.Collections.Generic;
using System.Linq;

namespace BradeLia.Net.Utilities
{
    internal static class OperatorExtensions
    {
        internal static object ComputeOperatorValue(this Operator op, List<object> values, string delimiter = " ")
        {
            switch (op)
            {
                case Operator.Sum:
                    return Sum(values);
                case Operator.Multiply:
                    return Multiply(values);
                case Operator.None:
                default:
                    return Concatenate(values, delimiter);
            }
        }

        internal static double? Sum(this List<object> values)
        {
            var valueList = values.getNumericValues();
            // An empty list gives null rather than 0.
            if (valueList?.Any() == true)
                return valueList.Sum();
            return null;
        }

        internal static double? Multiply(this List<object> values)
        {
            var valueList = values.getNumericValues();
            if (valueList?.Any() == true)
                return valueList.Aggregate((current, product) => current * product);
            return null;
        }

        internal static List<double> getNumericValues(this List<object> objects)
        {
            var result = new List<double>();
            foreach (var obj in objects)
            {
                // Each item is parsed from its ToString under the current culture. A null or
                // unparsable item makes the whole result null, so one bad entry disables Sum and
                // Multiply.
                if (double.TryParse(obj?.ToString(), out double val))
                {
                    result.Add(val);
                }
                else
                    return null;
            }

            return result;
        }

        internal static string Concatenate(this List<object> values, string delimiter)
        {
            // Null items and empty texts are dropped, so A, null, "" and B joined with a space
            // give "A B". Whitespace-only texts are kept.
            var generalValueList = values.Select(x =>
            {
                if (x is null)
                    return null;
                else
                    return x.ToString();
            }).Where(x => !string.IsNullOrEmpty(x));

            return string.Join(delimiter, generalValueList);
        }

    }
}
