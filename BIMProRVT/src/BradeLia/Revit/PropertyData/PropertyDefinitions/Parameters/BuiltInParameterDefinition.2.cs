/*
 * Property definition for a Revit built-in parameter. Key data hold the parameter source at index
 * 0 and the BuiltInParameter's integer value at index 1. A definition made from a live Parameter
 * keeps it and returns it from RetrieveProperty whatever element is passed. A definition made from
 * a key looks the parameter up on the element chosen by the source. Clone rebuilds from the key
 * alone, so the clone drops any held parameter.
 */
using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.ElementDistillation;
using System;
using System.Collections.Generic;

namespace BradeLia.Revit.PropertyData.PropertyDefinitions.Parameters
{
    internal class BuiltInParameterDefinition : Parameter_PropDefinition
    {
        public const string Type = "BuiltInParameter";
        public override Parameter_PropDefinition Clone() =>
            new BuiltInParameterDefinition(this.PropertyKey);

        /// <summary>
        /// The held parameter wins. Otherwise the source picks the element, the element, its type
        /// or its family, and the parameter is fetched there by enum value. It gives null if that
        /// element is null.
        /// </summary>
        public override Parameter RetrieveProperty(Element source) =>
            this.parameter ??
            (this.getElementFromParameterSource(source)?
            .get_Parameter(this.BuiltInParameter));


        internal BuiltInParameter BuiltInParameter { get; }
        private Parameter parameter { get; }

        internal BuiltInParameterDefinition(Parameter parameter, ParameterSource parameterSource) : 
            this(new PropertyKey(
                "BuiltInParameter",
                parameter.Definition.Name,
                new List<string>() 
                {
                    $"{parameterSource}",
                    $"{(int)parameter.GetBuiltInParameter()}"
                }))
        {
            // Set after the key constructor has run, so the held parameter and read-only flag are
            // layered on top of the parsed key.
            this.parameter = parameter;
            this.IsReadOnly = parameter?.IsReadOnly ?? false;
        }
        internal BuiltInParameterDefinition(PropertyKey key) : base(key)
        {
            // Unparsable data leaves BuiltInParameter at the enum's default of zero.
            if (!int.TryParse(key.Data[1], out int intVal))
                return;

            this.BuiltInParameter = (BuiltInParameter)intVal;
        }


        /// <summary>
        /// The tuple conversion writes data in the same order the key constructor reads it: the
        /// source name first, then the enum value as a decimal integer.
        /// </summary>
        public static implicit operator 
            BuiltInParameterDefinition((string name, int builtInParameter, ParameterSource source) nameAndBuiltInParam) =>
                new BuiltInParameterDefinition(
                    new PropertyKey(
                        BuiltInParameterDefinition.Type, 
                        nameAndBuiltInParam.name, 
                        new List<string>()
                        {
                            $"{nameAndBuiltInParam.source}",
                            $"{nameAndBuiltInParam.builtInParameter}"
                        }));
                    
    }
}
