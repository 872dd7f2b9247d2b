/*
 * Reads, formats and writes Revit parameter values by switching on each parameter's storage type.
 * Name lookups go from an element through GetParameter, which asks GetAllProjectParameterIds for
 * the ids bound in the document and filters same-named parameters with IsProjectParameter. Each
 * SetParameterValue overload first runs IsSetable, then maps its input onto the parameter's
 * storage type, returning false rather than throwing when the types do not fit. The
 * project-parameter id set and the document it came from are static state shared by every caller,
 * so lookups on one document reuse the set until a different document is passed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using BradeLia.Logging;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Utilities;
using BradeLia.Maths.Units;

namespace ObroLix.HELPERS.Creation
{
    static class ParameterPropertyExtensions
    {
        /// <summary>
        /// Holds the ids of definitions bound in _projectParameterIdsDocument; setting it to null
        /// forces the next lookup to rebuild it.
        /// </summary>
        public static HashSet<ElementId> ProjectParameterIdsCache;

        /// <summary>
        /// Pairs with the cache above; both are reassigned together whenever the cache is rebuilt.
        /// </summary>
        private static Document _projectParameterIdsDocument;

        /// <summary>
        /// Returns null when the parameter is missing or has no value, so callers cannot tell an
        /// unset parameter from an absent one.
        /// </summary>
        public static object GetParameterValue(this Parameter? parameter)
        {
            if (parameter is not { HasValue: true })
                return null;

            // Numbers come back in Revit's internal units, not display units; use
            // GetParameterDisplayValue for formatted text.
            return parameter.StorageType switch
            {
                StorageType.Integer    => parameter.AsInteger(),
                StorageType.Double     => parameter.AsDouble(),
                StorageType.String     => parameter.AsString(),
                StorageType.ElementId  => parameter.AsElementId(),
                _                      => null
            };
        }

        /// <summary>
        /// An invalid id returns null without touching the document.
        /// </summary>
        public static object GetParameterValue(this ElementId elementId, string parameterName, Document doc,
            bool isProjectParameter = false)
        {
            // If the id names no element, GetElement returns null, and the element overload below
            // then returns null as well.
            if (elementId == ElementId.InvalidElementId)
                return null;

            return doc.GetElement(elementId).GetParameterValue(parameterName, isProjectParameter);
        }

        public static object GetParameterValue(this Element element, string parameterName,
            bool isProjectParameter = false)
        {
            if (element is null)
                return null;

            // A null here means no same-named parameter matched the project flag, not that the
            // value is empty.
            var parameter = element.GetParameter(parameterName, isProjectParameter);
            return parameter != null ? parameter.GetParameterValue() : null;
        }

        public static string GetParameterDisplayValue(this Parameter? parameter)
        {
            // Unlike the obsolete out-parameter version, a missing or valueless parameter gives
            // null here rather than an empty string.
            if (parameter is not { HasValue: true })
                return null;

            return parameter.StorageType switch
            {
                StorageType.Integer or StorageType.Double => parameter.AsValueString(),
                StorageType.String                        => parameter.AsString() ?? "",
                StorageType.ElementId                     => parameter.AsElementId() != ElementId.InvalidElementId ?
                    parameter.AsValueString() : string.Empty,
                _                                         => string.Empty
            };
        }

        /// <summary>
        /// Among same-named parameters, the flag picks the first one that is, or is not, bound as a
        /// project parameter; null if none matches.
        /// </summary>
        public static Parameter GetParameter(this Element element, string parameterName, bool isProjectParameter = false)
        {
            // Checking the count first avoids building the project-parameter cache for an element
            // that has no parameter of this name.
            var parameters = element.GetParameters(parameterName);
            if (parameters.Count == 0)
                return null;

            var projectParams = GetAllProjectParameterIds(element.Document);

            // A parameter whose definition is not internal never counts as a project parameter, so
            // it can only be found with the flag false.
            return isProjectParameter ?
                parameters.FirstOrDefault(x => x.IsProjectParameter(projectParams)) :
                parameters.FirstOrDefault(x => !x.IsProjectParameter(projectParams));
        }

        /// <summary>
        /// Filled from the document passed and reused while the same document is passed again,
        /// including when that call got null or a family document and left it empty.
        /// </summary>
        public static HashSet<ElementId> GetAllProjectParameterIds(this Document document)
        {
            // The cache is rebuilt only when it is null or the document differs; bindings added
            // later to the same document are not picked up.
            if (ProjectParameterIdsCache is null || !Equals(_projectParameterIdsDocument, document))
            {
                ProjectParameterIdsCache = new();
                _projectParameterIdsDocument = document;

                // The emptied cache is kept for this document, so repeat calls with a family
                // document or null return the same empty set without rescanning.
                if (document is null || document.IsFamilyDocument)
                    return ProjectParameterIdsCache;

                // Reset places the iterator before the first binding, so the first MoveNext lands
                // on it.
                var iterator = document.ParameterBindings.ForwardIterator();
                iterator.Reset();

                while (iterator.MoveNext())
                {
                    if (iterator.Key is null)
                        continue;

                    // Only internal definitions carry an element id, so other bound definitions
                    // are not recorded.
                    if (iterator.Key is InternalDefinition internalDefinition)
                        ProjectParameterIdsCache.Add(internalDefinition.Id);
                }
            }

            return ProjectParameterIdsCache;
        }

        [Obsolete("Use ElementDataPool so that we can move all these methods to ItemProperty_Parameter")]
        public static void GetParameterValue(this Parameter parameter, out object value, out string displayValue)
        {
            // A null parameter gives an empty display string here, where GetParameterDisplayValue
            // would give null.
            if (parameter is null)
            {
                value = null;
                displayValue = string.Empty;
                return;
            }

            // Zero numbers show as empty text here, and an ElementId is returned as its integer
            // value rather than the id.
            switch (parameter.StorageType)
            {
                case StorageType.Integer:
                {
                    var integer = parameter.AsInteger();
                    value = integer;
                    displayValue = integer == 0 ? string.Empty : parameter.AsValueString();
                    break;
                }

                case StorageType.Double:
                {
                    var dbl = parameter.AsDouble();
                    value = dbl;
                    displayValue = dbl == 0 ? string.Empty : parameter.AsValueString();
                    break;
                }

                case StorageType.String:
                {
                    // The value can be null while the display text is the empty string, so the two
                    // outputs disagree on unset strings.
                    value = parameter.AsString();
                    displayValue = parameter.AsString() ?? "";
                    break;
                }

                case StorageType.ElementId:
                {
                    var id = parameter.AsElementId();
                    value = id.GetValue_Integer();
                    displayValue = id != ElementId.InvalidElementId ? parameter.AsValueString() : string.Empty;
                    break;
                }

                case StorageType.None:
                default:
                {
                    value = null;
                    displayValue = string.Empty;
                    break;
                }
            }
        }

        /// <summary>
        /// Numbers reset to zero; ElementId goes through an empty value string; the result says
        /// whether Revit accepted it.
        /// </summary>
        public static bool ClearParameterValue(this Parameter? parameter)
        {
            if (parameter is null)
                return false;

            // Returns false for a null parameter or a storage type with no case; read-only
            // parameters are not pre-checked, so Revit decides.
            return parameter.StorageType switch
            {
                StorageType.Integer   => parameter.Set(0),
                StorageType.Double    => parameter.Set(0d),
                StorageType.ElementId => parameter.SetValueString(string.Empty),
                StorageType.String    => parameter.Set(string.Empty),
                _                     => false
            };
        }

        public static bool SetParameterValue(this Parameter? parameter, string value)
        {
            if (!parameter.IsSetable(value))
                return false;

            return parameter.StorageType switch
            {
                StorageType.Integer   => int.TryParse(value, out var i) ? parameter.Set(i) : false,
                StorageType.Double    => double.TryParse(value, out var d) ? parameter.Set(d) : parameter.SetValueString(value),
                StorageType.ElementId => parameter.SetValueString(value),
                StorageType.String    => parameter.Set(value),
                _                     => false
            };
        }

        public static bool SetParameterValue(this Parameter? parameter, bool value)
        {
            if (!parameter.IsSetable(value))
                return false;

            return parameter.StorageType switch
            {
                StorageType.Integer => parameter.Set(value ? 1 : 0),
                StorageType.String  => parameter.Set(value.ToString()),
                _                   => false
            };
        }

        public static bool SetParameterValue(this Parameter? parameter, int value, string displayValue = null)
        {
            if (!parameter.IsSetable(value))
                return false;

            return parameter.StorageType switch
            {
                StorageType.Integer   => parameter.Set(value),
                StorageType.Double    => parameter.Set((double)value),
                StorageType.String    => parameter.Set(displayValue ?? value.ToString()),
                StorageType.ElementId => parameter.Set(ElementIdUtils.New(value)),
                _                     => false
            };
        }

        public static bool SetParameterValue(this Parameter? parameter, double value, string displayValue = null)
        {
            if (!parameter.IsSetable(value))
                return false;

            return parameter.StorageType switch
            {
                StorageType.Integer  => parameter.Set((int)value),
                StorageType.Double   => parameter.Set(value),
                StorageType.String   => parameter.Set(displayValue ?? value.ToString()),
                _                    => false
            };
        }

        public static bool SetParameterValue(this Parameter? parameter, ElementId value, string displayValue = null)
        {
            if (!parameter.IsSetable(value))
                return false;

            return parameter.StorageType switch
            {
                StorageType.String    => parameter.Set(displayValue ?? value.ToString()),
                StorageType.ElementId => parameter.Set(value),
                _                     => false
            };
        }

        public static bool SetParameterValue(this Parameter? parameter, IDisplayValue value)
        {
            if (!parameter.IsSetable(value))
                return false;

            return parameter.StorageType switch
            {
                StorageType.Double => parameter.SetValueString(value.DisplayValue),
                StorageType.String => parameter.Set(value.DisplayValue),
                _                  => false
            };
        }

        /// <summary>
        /// Rejects null parameter, read-only parameter, null value, NaN and the invalid element id;
        /// all other values pass, with storage compatibility left to the setters.
        /// </summary>
        public static bool IsSetable(this Parameter? parameter, object value)
        {
            // An empty string passes this check; with the null-to-empty mapping in the item
            // property writer, a null write reaches string parameters as a clear.
            if (parameter == null || parameter.IsReadOnly || value == null)
                return false;

            if (value is double d)
            {
                if (double.IsNaN(d))
                    return false;
            }

            // Blocks writing the invalid id, so this path cannot clear an element-id parameter;
            // ClearParameterValue does that through an empty value string.
            if (value is ElementId elementId && elementId == ElementId.InvalidElementId)
                return false;

            return true;
        }

        public static bool IsProjectParameter(this Parameter parameter, HashSet<ElementId> projectParams)
        {
            // Shared and other external definitions fail this cast, so only internal definitions
            // can match ids from the cache.
            var internalDefinition = parameter.Definition as InternalDefinition;
            if (internalDefinition == null)
                return false;

            return projectParams.Contains(internalDefinition.Id);
        }
    }
}
