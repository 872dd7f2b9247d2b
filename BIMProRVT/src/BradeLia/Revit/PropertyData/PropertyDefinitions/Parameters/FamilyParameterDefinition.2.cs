/*
 * Property definition for a family parameter, meaning a parameter that is neither shared nor
 * built-in, found by its name. Key data hold the parameter source at index 0 and a True/False flag
 * at index 1. A definition made from a live Parameter keeps it and returns it. A definition made
 * from a key searches only FamilyInstance elements, on the element chosen by the source, and takes
 * the first parameter of that name that passes the filter.
 */
using Autodesk.Revit.DB;
using BradeLia.Data;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.ElementDistillation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BradeLia.Revit.PropertyData.PropertyDefinitions.Parameters
{
    internal class FamilyParameterDefinition : Parameter_PropDefinition
    {
        public const string Type = "FamilyParameter";
        public override Parameter_PropDefinition Clone() =>
            new FamilyParameterDefinition(this.PropertyKey);

        public override Parameter RetrieveProperty(Element source) =>
            this.parameter ?? this.getFamilyParameter(source);


        private Parameter getFamilyParameter(Element source)
        {
            // The check is made on the element passed in, before the source redirect. A
            // FamilySymbol or Family passed directly therefore yields null.
            if (!(source is FamilyInstance))
                return null;

            // Several parameters can share a name. The filter skips shared and built-in ones, and
            // FirstOrDefault gives null when none remain.
            return this.getElementFromParameterSource(source)
                .GetParameters(this.PropertyName)?
                .FirstOrDefault(x => paramIsNotSharedOrBuiltIn(x));
        }
        private bool paramIsNotSharedOrBuiltIn(Parameter param)
        {
            if (param.IsShared)
                return false;

            if (param.GetBuiltInParameter() != BuiltInParameter.INVALID)
                return false;

            return true;
        }

        private Parameter parameter { get; }
        /// <summary>
        /// Read back from Data[1] when the definition is made from a key.
        /// </summary>
        public bool IsBIMProFamilyParameter { get; }

        internal FamilyParameterDefinition(Parameter parameter, bool isBIMProFamilyParameter, ParameterSource parameterSource) :
            this(new PropertyKey("FamilyParameter", parameter.Definition.Name, new List<string>() { $"{parameterSource}", $"{isBIMProFamilyParameter}" }))
        {
            this.parameter = parameter;
            this.IsBIMProFamilyParameter = isBIMProFamilyParameter;
            this.IsReadOnly = parameter?.IsReadOnly ?? false;
        }

        /// <summary>
        /// ElementAtOrDefault gives null for a one-item list, and the parse then fails. A missing
        /// or unparsable flag therefore reads as false instead of throwing.
        /// </summary>
        public FamilyParameterDefinition(PropertyKey key) : base(key)
        { this.IsBIMProFamilyParameter = bool.TryParse(key.Data.ElementAtOrDefault(1), out var isBIMPro) && isBIMPro; }

        /// <summary>
        /// Conversion from a family key definition always sets the flag to True and uses the key
        /// definition's PropertyName as the parameter name.
        /// </summary>
        public static implicit operator FamilyParameterDefinition((KeyDefinition_Family_BIMPro keyDef, ParameterSource paramSource) keyDefAndSource) =>
            new FamilyParameterDefinition(
                new PropertyKey(
                    FamilyParameterDefinition.Type,
                    keyDefAndSource.keyDef.PropertyName,
                    new List<string>()
                    {
                        $"{keyDefAndSource.paramSource}",
                        $"{true}"
                    }));
    }
}
