/*
 * Extension helpers for reading and conditionally writing Revit parameters. Each SetParameterValue
 * overload here that takes an override flag first calls UpdateRequired. That check compares the
 * parameter's current value, as text, with the supplied display value. Only then does the overload
 * call the matching SetParameterValue without the flag. The other members find parameters by name,
 * optionally only ones bound in the project, and test whether a named parameter is bound to a
 * category through the document's ParameterBindings.
 */
using Autodesk.Revit.DB;
using ObroLix.HELPERS.Creation;
using MelleVik.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObroLix.HELPERS.Parameters
{
    [Obsolete("Use ElementDataPool so that we can move all these methods to ItemProperty_Parameter")]
    internal static class ParameterHelpers
    {
        /// <summary>
        /// Builds the text that a new display value is compared against. Doubles use their raw
        /// stored number, with zero mapped to an empty string so that a zero counts as unset.
        /// Strings return AsString, and other storage types use AsValueString.
        /// </summary>
        private static string GetExistingValueStringForValidation(this Parameter parameter)
        {
            if (parameter == null)
            {
                return string.Empty;
            }

            return parameter.StorageType switch
            {
                StorageType.Double => parameter.AsDouble() != 0 ? parameter.AsDouble().ToString() : string.Empty,
                StorageType.String => parameter.AsString(),
                _ => parameter.AsValueString(),
            };
        }

        /// <summary>
        /// A write is needed when the parameter is missing, has no value, or reads as blank. With
        /// overrideExistingValue it is also needed when the current text differs from displayValue,
        /// ignoring case. Example: current "Steel", display "steel", override true gives false, so
        /// nothing is written; current "" gives true whatever the flag.
        /// </summary>
        private static bool UpdateRequired(this Parameter parameter, string displayValue, bool overrideExistingValue)
        {
            // A null display value is compared as an empty string.
            string newValue = displayValue ?? string.Empty;
            string preexistingValue = parameter is null ? null : parameter.GetExistingValueStringForValidation();

            return parameter == null
|| !parameter.HasValue
|| string.IsNullOrWhiteSpace(preexistingValue)
|| (overrideExistingValue && !preexistingValue.Equals(newValue, StringComparison.InvariantCultureIgnoreCase));
        }

        [Obsolete("Use ElementDataPool so that we can move all these methods to ItemProperty_Parameter")]
        public static bool SetParameterValue(this Parameter parameter, string value, string displayValue, bool overrideExistingValue)
        {
            if (parameter.UpdateRequired(displayValue, overrideExistingValue) == false)
                return false;

            // The display value only decides whether to write; the separate value argument is what
            // gets passed on.
            return parameter.SetParameterValue(value);
        }

        [Obsolete("Use ElementDataPool so that we can move all these methods to ItemProperty_Parameter")]
        public static bool SetParameterValue(this Parameter parameter, ElementId value, string displayValue, bool overrideExistingValue)
        {
            if (parameter.UpdateRequired(displayValue, overrideExistingValue) == false)
                return false;

            return parameter.SetParameterValue(value, displayValue);
        }

        [Obsolete("Use ElementDataPool so that we can move all these methods to ItemProperty_Parameter")]
        public static bool SetParameterValue(this Parameter parameter, double? value, string displayValue, bool overrideExistingValue)
        {
            // A null value is rejected before the parameter is examined, returning false just as
            // an unneeded update does.
            if (value == null)
                return false;
            if (parameter.UpdateRequired(displayValue, overrideExistingValue) == false)
                return false;
            return parameter.SetParameterValue((double)value, displayValue);
        }

        [Obsolete("Use ElementDataPool so that we can move all these methods to ItemProperty_Parameter")]
        public static bool SetParameterValue(this Parameter parameter, double value, string displayValue, bool overrideExistingValue)
        {
            if (parameter.UpdateRequired(displayValue, overrideExistingValue) == false)
                return false;

            return parameter.SetParameterValue(value, displayValue);
        }

        [Obsolete("Use ElementDataPool so that we can move all these methods to ItemProperty_Parameter")]
        public static bool SetParameterValue(this Parameter parameter, int value, string displayValue, bool overrideExistingValue)
        {
            if (parameter.UpdateRequired(displayValue, overrideExistingValue) == false)
                return false;

            return parameter.SetParameterValue(value, displayValue);
        }

        [Obsolete("Use ElementDataPool so that we can move all these methods to ItemProperty_Parameter")]
        public static bool IsProjectParameter(this Parameter parameter, HashSet<ElementId> projectParams)
        {
            // Parameters whose definition is not an InternalDefinition have no definition id here,
            // so they are reported as not being project parameters.
            var definition = parameter.Definition as InternalDefinition;

            if (definition == null)
            {
                return false;
            }

            return projectParams.Contains(definition.Id);
        }

        /// <summary>
        /// With isProjectParameter, only a parameter of that name bound in the project.
        /// </summary>
        private static Parameter LookupParameter(this Element element, string parameterName, bool isProjectParameter)
        {
            // With the flag off, this call resolves to Revit's own Element.LookupParameter,
            // because an instance method taking one string argument takes precedence over this
            // extension.
            if (!isProjectParameter)
                return element.LookupParameter(parameterName);

            // With the flag on, this returns the first parameter of that name on the element whose
            // definition appears in the document's ParameterBindings, or null if none does.
            return element.GetParameters(parameterName).FirstOrDefault(p => element.Document.ParameterBindings.Contains(p.Definition));
        }

        [Obsolete("Use ElementDataPool so that we can move all these methods to ItemProperty_Parameter")]
        public static Parameter GetParameter(this FamilyInstance familyInstance, string parameterName, bool isProjectParameter = false)
        {
            return familyInstance.LookupParameter(parameterName, isProjectParameter);
        }

        [Obsolete("Use ElementDataPool so that we can move all these methods to ItemProperty_Parameter")]
        public static string GetParameterDisplayValue(this Element element, string parameterName, bool isProjectParameter = false)
        {
            // A null element and a parameter that is not found both give null.
            if (element == null)
            {
                return null;
            }

            var parameter = ParameterPropertyExtensions.GetParameter(element, parameterName, isProjectParameter);

            return parameter?.GetParameterDisplayValue();
        }

        /// <summary>
        /// Return whether definition exists.
        /// </summary>
        public static bool HasSharedParameter(this Document document, ElementId category,
                    params string[] paramNames)
        {
            // All returns true for an empty name list, and each name rescans the whole binding
            // map.
            return paramNames.All(name => HasSharedParameter(document, category, name));
        }

        /// <summary>
        /// Return whether parameter exists.
        /// </summary>
        public static bool HasSharedParameter(this Document document, ElementId category,
                    string paramName)
        {
            if (document == null) return false;

            var bindingMap = document.ParameterBindings;
            var iterator = bindingMap.ForwardIterator();
            iterator.Reset();
            while (iterator.MoveNext())
            {
                var currentDefinition = iterator.Key;
                // Names match ignoring case. Only the first binding with a matching name is
                // checked: the loop breaks after its categories whether or not the category was
                // found.
                if (String.Compare(currentDefinition.Name, paramName, true) == 0)
                {
                    // Is bound to category
                    var instBinding = bindingMap[currentDefinition] as ElementBinding;
                    // The category argument is compared with each bound category's id, and a match
                    // on any of them returns true.
                    foreach (Category cat in instBinding.Categories)
                    {
                        if (category == cat.Id) return true;
                    }
                    break;
                }
            }

            return false;
        }
    }
}
