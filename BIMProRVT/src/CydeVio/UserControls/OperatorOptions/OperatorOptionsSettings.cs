/*
 * Holds how several values are combined into one: an operator, a concatenation delimiter and a
 * flag to drop duplicates. The extension method applies these settings to a list of values. Clone,
 * Equals and GetHashCode give the settings value semantics over those three fields.
 */
using System.Collections.Generic;
using System.Linq;
using BradeLia.Common;
using BradeLia.Common.Enumerations;

using BradeLia.Net.Utilities;

namespace CydeVio.UserControls.OperatorOptions
{
    public static class OperatorOptionsSettings_Extensions
    {
        /// <summary>
        /// With Concat_UseDistinct, values [a, b, a] become [a, b], keeping first occurrences in
        /// order, before the operator combines them with the delimiter.
        /// </summary>
        internal static object ComputeOperatorValue(this OperatorOptionsSettings operatorOptions, List<object> sourceValues)
        {
            var filteredSourceValues = operatorOptions.Concat_UseDistinct ? sourceValues.Distinct().ToList() : sourceValues;
            return operatorOptions.Operator.ComputeOperatorValue(filteredSourceValues, operatorOptions.Concat_Delimiter);
        }
    }

    public class OperatorOptionsSettings
    {
        public Operator Operator { get; set; }
        public string Concat_Delimiter { get; set; }
        public bool Concat_UseDistinct { get; set; }


        /// <summary>
        /// Copies all three fields into a new instance, so later edits to either object leave the
        /// other unchanged.
        /// </summary>
        public OperatorOptionsSettings Clone()
        {
            return new OperatorOptionsSettings()
            {
                Operator = this.Operator,
                Concat_Delimiter = this.Concat_Delimiter,
                Concat_UseDistinct = this.Concat_UseDistinct,
            };
        }

        /// <summary>
        /// Two settings are equal when operator, delimiter and distinct flag all match, and
        /// GetHashCode combines the same three.
        /// </summary>
        public override bool Equals(object obj)
        {
            if(obj is OperatorOptionsSettings otherSettings)
            {
                return
                    Operator == otherSettings.Operator &&
                    Concat_Delimiter == otherSettings.Concat_Delimiter &&
                    Concat_UseDistinct == otherSettings.Concat_UseDistinct;
            }    
            return false;
        }

        public override int GetHashCode()
        {
            var hashCode = -1173836883;
            hashCode = hashCode * -1521134295 + Operator.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Concat_Delimiter);
            hashCode = hashCode * -1521134295 + Concat_UseDistinct.GetHashCode();
            return hashCode;
        }
    }
}
