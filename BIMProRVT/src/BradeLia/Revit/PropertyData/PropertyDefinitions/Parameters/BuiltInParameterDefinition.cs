/*
 * Identifies a Revit built-in parameter by its name, its parameter source and the integer value of
 * its BuiltInParameter. The key's data holds the source first and then the id. RetrieveProperty
 * returns the Parameter captured when the definition was built from one. Otherwise it resolves the
 * element through the parameter source and fetches the parameter by BuiltInParameter.
 */
using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.PropertyData.PropertyDefinitions.Parameters;
using System;
using System.Collections.Generic;

namespace BradeLia.Revit.PropertyData.PropertyDefinitions.Parameters
{
    internal class BuiltInParameterDefinition :
        Parameter_PropDefinition
    {
        public const string Type = "BuiltInParameter";
        public override Parameter_PropDefinition Clone()
        {
            // Rebuilding from the key drops the captured Parameter and the IsReadOnly flag, so the
            // clone resolves its parameter from each element it reads.
            return new BuiltInParameterDefinition(PropertyKey);
        }
        public override Parameter RetrieveProperty(Element source)
        {
            return parameter ??
                getElementFromParameterSource(source)?
                    .get_Parameter(BuiltInParameter);
        }
        internal BuiltInParameter BuiltInParameter { get; }
        private Parameter parameter { get; }
        internal BuiltInParameterDefinition(
                Parameter parameter,
                ParameterSource parameterSource) :
            this(new PropertyKey(Type, 
                    parameter.Definition.Name,
                    new List<string> { $"{parameterSource}",
                                        $"{(int)parameter.GetBuiltInParameter()}" }))
        {
            this.parameter = parameter;
            IsReadOnly = parameter?.IsReadOnly?? false;
        }
        
        internal BuiltInParameterDefinition(PropertyKey key) : 
                base(key)
        {
            // A second data entry that does not parse as an integer leaves BuiltInParameter at its
            // default enum value.
            if (!int.TryParse(key.Data[1], out int builtInIdInt))
                return;
            BuiltInParameter = (BuiltInParameter)builtInIdInt;
        }
        /// <summary>
        /// Allows implicit casting from a tuple with a name, a built-in parameter id and a source
        /// </summary>
        public static implicit operator BuiltInParameterDefinition(
            (string propName, int builtInParamIdInt, ParameterSource source) nameAndBuiltInParam)
        {
            // For example, a tuple of a name, an id and ParameterSource.Type gives key data of
            // "Type" followed by the id's decimal text.
            return new BuiltInParameterDefinition(
                    new PropertyKey(
                        Type, 
                        nameAndBuiltInParam.propName,
                        new List<string> { $"{nameAndBuiltInParam.source}",
                                            $"{nameAndBuiltInParam.builtInParamIdInt}" }));
        }
    }
}
