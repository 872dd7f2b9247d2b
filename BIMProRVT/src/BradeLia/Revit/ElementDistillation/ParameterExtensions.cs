/*
 * Describes Revit parameters for export and lookup. It builds a ParameterDefinition record, reads
 * a parameter's shared GUID or built-in id, finds a shared family parameter by key, and reads
 * values with defaults when a parameter is absent. Errors in the family lookup are logged and
 * become null.
 */
using Autodesk.Revit.DB;
using Elements;
using BradeLia.Data;
using System;
using BradeLia.Logging;

namespace BradeLia.Revit.ElementDistillation
{
    internal static class ParameterExtensions
    {
        public static ParameterDefinition ToParameterDefinition(this Parameter parameter, bool isInstanceParameter)
        {
            var defintion = parameter.Definition;
            
            InternalDefinition internalDefinition = defintion as InternalDefinition;
            ExternalDefinition externalDefinition = defintion as ExternalDefinition;

            // A built-in name is recorded only for non-shared internal definitions. Everything
            // else leaves it empty.
            string builtInParameterName = (internalDefinition != null && !parameter.IsShared)
                ? internalDefinition.BuiltInParameter.ToString()
                : string.Empty;

            // A shared parameter uses its own GUID, otherwise an external definition supplies its
            // GUID, otherwise the value is Guid.Empty. GetParameterGUID follows the same order.
            Guid sharedParameterGuid = parameter.IsShared ? parameter.GUID :
                (externalDefinition != null) ? externalDefinition.GUID : Guid.Empty;

            string ownerType = isInstanceParameter ? "Instance" : "Type";
            string parameterName = defintion.Name;

            string storageType = parameter.StorageType.ToString();
            // Example: an instance parameter named "Length" gets the Name "Instance_Length". The
            // prefix keeps an instance parameter and a type parameter with the same name distinct.
            string name = ownerType + "_" + parameterName;

            string parameterType = defintion.GetDataType().ToString();

            return new ParameterDefinition()
            {
                Name = name,
                BuiltInParameterName = builtInParameterName,
                ParameterName = parameterName,
                SharedParameterGuid = sharedParameterGuid,
                ParameterType = parameterType,
                OwnerType = ownerType,
                StorageType = storageType
            };
            
        }

        internal static Guid GetParameterGUID(this Parameter param)
        {
            if (!param.IsShared)
            {
                if (!(param.Definition is ExternalDefinition ed))
                {
                    return Guid.Empty;
                }

                return ed.GUID;
            }
            else
            {
                return param.GUID;
            }
        }

        internal static BuiltInParameter GetBuiltInParameter(this Parameter param)
        {
            // Any definition that is not internal, such as an external one, returns INVALID.
            if (!(param.Definition is InternalDefinition ed))
            {
                return BuiltInParameter.INVALID;
            }

            return ed.BuiltInParameter;
        }

        [Obsolete("Replace with normal method after 2026")]
        internal static Parameter GetPotentiallyDepricatedFamilyParameter(this KeyDefinition keyDef, FamilyInstance element)
        {
            try
            {
                // Only shared-parameter keys can be looked up, by GUID. Any other key is logged
                // and gives null.
                if (!(keyDef is KeyDefinition_SharedParam_BIMPro keyDef_Shared))
                {
                    Log.Instance.Error($"Null {nameof(KeyDefinition_SharedParam_BIMPro)}, Key:\"{keyDef.Key}\"");
                    return null;
                }
                else
                {
                    return element.get_Parameter(keyDef_Shared.GUID);
                }
            }
            catch (Exception e)
            {
                // The catch also covers a null keyDef or element, since reading Key or calling
                // get_Parameter on null throws. The message then shows empty names.
                Log.Instance.Error(e, $"Parameter \"{(keyDef as KeyDefinition_SharedParam_BIMPro)?.ParameterName}\" could not be foundon family \"{element?.Symbol?.FamilyName}\"");
                return null;
            }
        }

        /// <summary>
        /// Used as the name counterpart of the GUID lookup above, and null for keys that are not
        /// shared parameters.
        /// </summary>
        [Obsolete("Replace with normal method after 2026")]
        internal static string GetPotentiallyDepricatedFamilyParameterName(this KeyDefinition keyDef)
        {
            // A key that is not a shared-parameter key yields null.
            return (keyDef as KeyDefinition_SharedParam_BIMPro)?.ParameterName;
        }

        public static string AsStringSafe(this Parameter parameter)
        {
            // A missing parameter, or one with no value, returns an empty string instead of
            // throwing.
            if (parameter == null || !parameter.HasValue)
                return string.Empty;

            return parameter.AsString();
        }

        public static double AsDoubleSafe(this Parameter parameter)
        {
            // Zero stands for both a missing parameter and a real zero, so callers cannot tell
            // them apart. A present value is returned in Revit's internal units.
            if (parameter == null || !parameter.HasValue)
                return 0;

            return parameter.AsDouble();
        }
    }
}
