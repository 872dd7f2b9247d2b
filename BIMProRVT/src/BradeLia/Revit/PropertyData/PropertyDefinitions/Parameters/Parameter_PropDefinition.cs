/*
 * Base for definitions backed by a Revit Parameter. The first data entry of the property key names
 * a ParameterSource. That source decides whether the parameter is looked up on the element itself,
 * on its type or on its family, through getElementFromParameterSource. Reads delegate to extension
 * helpers for the raw and display values. Writes dispatch on the value's runtime type and log any
 * failure instead of throwing it to the caller.
 */
using Autodesk.Revit.DB;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.PropertyData.PropertyDefinitions;
using ObroLix.HELPERS.Creation;
using BradeLia.Logging;
using BradeLia.Maths.Units;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.PropertyData.PropertyDefinitions;
using System;
using System.Linq.Expressions;

namespace BradeLia.Revit.PropertyData.PropertyDefinitions.Parameters
{
    public abstract class Parameter_PropDefinition :
            ElementPropertyDefinition<Parameter>,
            IParameter_PropDefinition<Parameter>,
            IParameter_PropDefinition
    {
        public abstract Parameter_PropDefinition Clone();
        /// <summary>
        /// The explicit interface member forwards to the typed Clone, so a caller working through
        /// IParameter_PropDefinition still gets the subclass's copy.
        /// </summary>
        IParameter_PropDefinition IParameter_PropDefinition.Clone()
        {
            return Clone();
        }

        #region Parameter Source

        public ParameterSource ParameterSource { get; }

        #endregion
        private protected Element getElementFromParameterSource(Element source)
        {
            // Any source other than Family or Type searches the element that was passed in.
            switch (ParameterSource)
            {
                case ParameterSource.Family:
                    return getFamilyElement(source);

                case ParameterSource.Type:
                    return getTypeElement(source);

                default:
                    return source;
            }
        }

        private static ElementType getTypeElement(Element source)
        {
            // An element that is already a type element is returned as is. Otherwise its type id
            // is resolved in its document, and any result that is not an ElementType becomes null.
            return
                source as ElementType
                ??
                (source?.Document?.GetElement(
                    source?.GetTypeId()) as ElementType);
        }

        private static Family getFamilyElement(Element source)
        {
            // Gives null for elements that are neither a Family nor a FamilyInstance, and for
            // instances without a symbol.
            return
                source as Family
                ??
                (source as FamilyInstance)?.Symbol?.Family;
        }

        public Parameter_PropDefinition(PropertyKey key) :
                base(key)
        {
            // The subclasses write this entry with the enum's ToString, for example Type.
            ParameterSource =
                (key?.Data[0]).GetEnum<ParameterSource>().Value;
        }
        /// <summary>
        /// Subclasses set this only when built from a live Parameter; definitions rebuilt from a
        /// key leave it false.
        /// </summary>
        public bool IsReadOnly 
        { get; protected set; }
        public override string ReadDisplayValue(Element element, Parameter param)
        {
            if (param == null)
                return null;

            return param.GetParameterDisplayValue();
        }
        public override object ReadValue(Element element, Parameter param)
        {
            if (param == null)
                return null;

            return param.GetParameterValue();
        }
        public override void WriteValue(
            Element element, 
            Parameter param, 
            object value)
        {
            if (param == null)
                return;
            if (param.Element == null)            
                return;
            if (param.Definition == null)            
                return;

            try
            {
                var isSuccess = false;
                if (value == null)
                {
                    // A null value is sent to the setter as an empty string.
                    isSuccess = param.SetParameterValue(string.Empty);
                }
                else
                {
                    // The cases are tried in order against the value's runtime type; a value no
                    // case matches falls to the text path below.
                    switch (value)
                    {
                        case bool b: isSuccess = param.SetParameterValue(b); break;
                        case int i: isSuccess = param.SetParameterValue(i); break;
                        case double d: isSuccess = param.SetParameterValue(d); break;
                        case string s: isSuccess = param.SetParameterValue(s); break;
                        case ElementId id: isSuccess = param.SetParameterValue(id); break;
                        case IDisplayValue bimProDuiplayValue: isSuccess = param.SetParameterValue(bimProDuiplayValue); break;

                        default:
                            // A value whose ToString returns its own full type name, as
                            // object.ToString does without an override, is rejected. The throw is
                            // caught below and logged as an error. A decimal such as 2.5m passes
                            // instead and is written as its text.
                            if (value.ToString() == value.GetType().FullName)
                                throw new ArgumentException($"{value.GetType().FullName} object type is not setable by ElementDataPool and ItemProperty_Parameter");
                            else
                                isSuccess = param.SetParameterValue(value.ToString());
                            break;
                    }
                }

                // A false result from the setter is logged only at debug level; nothing reaches
                // the caller either way.
                if (!isSuccess)
                    Log.Instance.Debug(getErrorMessage(param, value));
            }
            catch (Exception e)
            {
                var message = getErrorMessage(param, value);
                Log.Instance.Error(e, message);
            }
        }
        /// <summary>
        /// Builds a tab-indented, multi-line report of the definition, element, parameter and
        /// value. Each lookup tolerates null, so the report can be built from the catch block.
        /// </summary>
        private string getErrorMessage(
            Parameter parameter, object value)
        {
            if (parameter == null)
            {
                return "Failed to write to parameter: Parameter is null";
            }

            var element = parameter.Element;

            var paramDef = parameter.Definition;
            // Definitions that are not an InternalDefinition report the DefinitionId line as null.
            var builtInParam = paramDef as InternalDefinition;

            var stringValue = value as string;
            var displayValue = value as IDisplayValue;

            var elemIdInt = element?.Id != null ? element.Id.GetValue_Integer().ToString() : "null";
            var paramName = paramDef?.Name ?? "null";
            var paramType = paramDef?.GetType()?.FullName ?? "null";
            var paramStorType = parameter.StorageType.ToString();
            var paramIsReadOnly = parameter.IsReadOnly.ToString();
            var paramHasValue = parameter.HasValue.ToString();

            var builtInParamId = builtInParam?.Id != null ? builtInParam.Id.GetValue_Integer().ToString() : "null";

            var valueType = value?.GetType()?.FullName ?? "null";
            var valueIsNullOrWhitespace = string.IsNullOrWhiteSpace(stringValue).ToString();
            // The length comes from a string value, otherwise from an IDisplayValue's
            // DisplayValue, otherwise 0.
            var valueLength = (stringValue?.Length ?? displayValue?.DisplayValue?.Length ?? 0).ToString();

            return
                $"Failed to write to parameter\n" +
                $"\tPropDefinition: {GetType().FullName}\n" +
                $"\tParameterSource: {ParameterSource}\n" +
                $"\tElementId: {elemIdInt}\n" +
                $"\tParameter: {paramName}\n" +
                $"\tParameter.DefinitionType: {paramType}\n" +
                $"\tParameter.StorageType: {paramStorType}\n" +
                $"\tParameter.IsReadOnly: {paramIsReadOnly}\n" +
                $"\tParameter.HasValue: {paramHasValue}\n" +
                $"\tDefinitionId: {builtInParamId}\n" +
                $"\tValue.GetType(): {valueType}\n" +
                $"\tValue.IsNullOrWhiteSpace: {valueIsNullOrWhitespace}\n" +
                $"\tValue.Length: {valueLength}";
        }
    }
}
