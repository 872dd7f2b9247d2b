using BradeLia.Common.Enumerations;
using BradeLia.Revit.FabricationServices;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rules.Model
{
    /// <summary>
    /// One parameter test: an element passes when its value of Parameter compares with the chosen
    /// Values by ConditionOperator. Equal and the ordering operators pass when any chosen value
    /// fits; Not Equal passes when none is equal.
    /// </summary>
    public class ParametersRule
    {
        public FabParameter Parameter { get; set; }
        public EvaluationType ConditionOperator { get; set; } = EvaluationType.EqualTo;
        public List<FabParameterValue> Values { get; set; } = new List<FabParameterValue>();

        public ParametersRule Clone()
        {
            return new ParametersRule
            {
                Parameter = Parameter,
                ConditionOperator = ConditionOperator,
                Values = Values.ToList()
            };
        }

        public bool IsPosssibleIntegerValue(int value)
        {
            return IsPossibleValue(v => v.Value is int i ? value.CompareTo(i) : (int?)null, value.ToString());
        }

        public bool IsPosssibleDoubleValue(double value)
        {
            // Values read back from the model may differ from the stored ones by rounding only.
            return IsPossibleValue(v => v.Value is double d ? (Math.Abs(value - d) < 1e-9 ? 0 : value.CompareTo(d)) : (int?)null, value.ToString());
        }

        public bool IsPossibleStringValue(string value)
        {
            return IsPossibleValue(v => value == null ? (int?)null : string.CompareOrdinal(value, v.Value as string ?? v.DisplayValue), value);
        }

        public bool IsPossibleElementId(int value)
        {
            return IsPosssibleIntegerValue(value);
        }

        /// <summary>
        /// compare gives the sign of the element value against a chosen value, or null when the
        /// two cannot be compared; the text operators work on the element value as text.
        /// </summary>
        private bool IsPossibleValue(Func<FabParameterValue, int?> compare, string text)
        {
            switch (ConditionOperator)
            {
                case EvaluationType.NotEqualTo:
                    return !Values.Any(v => compare(v) == 0);
                case EvaluationType.IsGreaterThan:
                    return Values.Any(v => compare(v) > 0);
                case EvaluationType.IsGreaterThanOrEqualTo:
                    return Values.Any(v => compare(v) >= 0);
                case EvaluationType.IsLessThan:
                    return Values.Any(v => compare(v) < 0);
                case EvaluationType.IsLessThanOrEqualTo:
                    return Values.Any(v => compare(v) <= 0);
                case EvaluationType.Contains:
                    return text != null && Values.Any(v => text.Contains(v.DisplayValue));
                case EvaluationType.DoesNotContain:
                    return text != null && !Values.Any(v => text.Contains(v.DisplayValue));
                case EvaluationType.BeginsWith:
                    return text != null && Values.Any(v => text.StartsWith(v.DisplayValue));
                case EvaluationType.DoesNotBeginWith:
                    return text != null && !Values.Any(v => text.StartsWith(v.DisplayValue));
                case EvaluationType.EndsWith:
                    return text != null && Values.Any(v => text.EndsWith(v.DisplayValue));
                case EvaluationType.DoesNotEndWith:
                    return text != null && !Values.Any(v => text.EndsWith(v.DisplayValue));
                default:
                    return Values.Any(v => compare(v) == 0);
            }
        }
    }
}
