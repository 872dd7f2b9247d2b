/*
 * Shared base for definitions whose property is a Revit Parameter. It parses the parameter source
 * from the first key data item and uses it to redirect lookups from an element to its type or
 * family. Reading returns the parameter's value or display string through extension methods.
 * Writing dispatches on the value's runtime type to the matching SetParameterValue overload. Write
 * failures never reach the caller: a false result is logged at debug level and exceptions are
 * logged as errors. Subclasses supply RetrieveProperty and Clone.
 */
using Autodesk.Revit.DB;
using ObroLix.HELPERS.Creation;
using BradeLia.Logging;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.DATA;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using System;

namespace BradeLia.Revit.PropertyData.PropertyDefinitions.Parameters
{
    public abstract class Parameter_PropDefinition :
        ElementPropertyDefinition<Parameter>,
        IParameter_PropDefinition<Parameter>,
        IParameter_PropDefinition
    {
        #region - Props -

        public ParameterSource ParameterSource { get; }
        public bool IsReadOnly { get; protected set; }

        /// <summary>
        /// None, Instance and any unlisted value all keep the element itself; only Type and Family
        /// move to another element.
        /// </summary>
        private protected Element getElementFromParameterSource(Element source) =>
            this.ParameterSource switch
            {
                ParameterSource.None => source,
                ParameterSource.Instance => source,
                ParameterSource.Type => getTypeElement(source),
                ParameterSource.Family => getFamilyElement(source),
                _ => source
            };


        /// <summary>
        /// An element that is already a type is returned as is; otherwise its type id is looked up
        /// in its document, giving null if there is no such type.
        /// </summary>
        private static ElementType getTypeElement(Element source) =>
            source as ElementType ?? source?.Document?.GetElement(source?.GetTypeId()) as ElementType;
        /// <summary>
        /// A Family passes through, and a FamilyInstance maps to its symbol's family. Every other
        /// element gives null.
        /// </summary>
        private static Family getFamilyElement(Element source) =>
                source as Family ??
                (source as FamilyInstance)?.Symbol?.Family;

        #endregion

        #region - Constructors -
        public Parameter_PropDefinition(PropertyKey key) : 
            base(key)
        {
            // Data[0] holds the source's enum name, as subclasses write it with string
            // interpolation of the ParameterSource value.
            this.ParameterSource = (key?.Data[0]).GetEnum<ParameterSource>().Value;
        }
        #endregion

        #region - Methods -
        /// <summary>
        /// Subclass clones are rebuilt from the key only, so any Parameter held by the original is
        /// not carried over.
        /// </summary>
        public abstract Parameter_PropDefinition Clone();


        public override string ReadDisplayValue(Element element, Parameter param)
        {
            // A missing parameter reads as null instead of throwing; ReadValue below follows the
            // same rule.
            if (param is null)
                return null;

            return param.GetParameterDisplayValue();
        }

        public override object ReadValue(Element element, Parameter param)
        {
            if (param is null)
                return null;

            return param.GetParameterValue();
        }

        public override void WriteValue(Element element, Parameter param, object value)
        {
            if (param is null)
                return;

            try
            {
                bool success;

                // A null value is written as an empty string. Each runtime type goes to its own
                // overload, so an int is not converted to a double or a string.
                if (value is null)
                    success = param.SetParameterValue(string.Empty);
                else if (value is bool bvalue)
                    success = param.SetParameterValue(bvalue);
                else if (value is int ivalue)
                    success = param.SetParameterValue(ivalue);
                else if (value is double dvalue)
                    success = param.SetParameterValue(dvalue);

                else if (value is string svalue)
                    success = param.SetParameterValue(svalue);

                else if (value is ElementId eidvalue)
                    success = param.SetParameterValue(eidvalue, null);

                else if (value is IDisplayValue displayValue)
                    success = param.SetParameterValue(displayValue);
                else
                {
                    // Without a ToString override, object.ToString returns the type's full name.
                    // Such values are rejected with an ArgumentException, which the catch below
                    // logs instead of passing on.
                    if (value.ToString() == value.GetType().FullName)
                        throw new ArgumentException($"{value.GetType().FullName} object type is not setable by {nameof(ElementDataPool)} and {nameof(ItemProperty_Parameter)}");

                    success = param.SetParameterValue(value.ToString());
                }

                // An overload returning false is logged only at debug level, and the caller is not
                // told.
                if (!success)
                    Log.Instance.Debug(this.getErrorMessage(param, value));
            }
            catch (Exception ex)
            {
                // Exceptions are caught and logged with the same details, so WriteValue never
                // throws to its caller.
                Log.Instance.Error(ex, $"{this.getErrorMessage(param, value)}\n{ex.Message}");
            }
        }
        /// <summary>
        /// Builds multi-line, tab-indented text giving the element id, the value's type and text,
        /// and the parameter's name and storage type. A null value shows its type as null.
        /// </summary>
        private string getErrorMessage(Parameter parameter, object value) =>
            $"Failed to write to parameter" +
            $"\n\tElementId: {parameter.Element.Id.GetValue_Integer()}" +
            $"\n\tValue.GetType(): {value?.GetType()?.FullName ?? "null"}" +
            $"\n\tValue: {value}" +
            $"\n\tParameter: {parameter.Definition.Name}" +
            $"\n\tParameter.StorageType: {parameter.StorageType}";


        /// <summary>
        /// The explicit interface member sends callers through the interface to the subclass's
        /// Clone override.
        /// </summary>
        IParameter_PropDefinition IParameter_PropDefinition.Clone() => this.Clone();
        #endregion

    }
}
