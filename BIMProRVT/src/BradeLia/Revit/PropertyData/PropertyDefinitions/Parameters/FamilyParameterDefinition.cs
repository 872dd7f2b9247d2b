/*
 * Identifies a family parameter by its name and parameter source; such a parameter is neither
 * shared nor built in. The key's data holds the source and then a BIMPro flag. Unless the
 * definition was built from a live Parameter, RetrieveProperty resolves the element named by the
 * source. It then takes the first parameter of that name that passes the shared and built-in
 * checks.
 */
using Autodesk.Revit.DB;
using BradeLia.Data;
using BradeLia.Logging;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.PropertyData.PropertyDefinitions.Parameters;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BradeLia.Revit.PropertyData.PropertyDefinitions.Parameters
{
    internal class FamilyParameterDefinition :
        Parameter_PropDefinition
    {
        public const string Type = "FamilyParameter";
        public override Parameter_PropDefinition Clone()
        {
            return new FamilyParameterDefinition(PropertyKey);
        }
        public override Parameter RetrieveProperty(Element source)
        {
            return parameter ?? 
                    getFamilyParameter(source);
        } 
        private Parameter getFamilyParameter(Element source)
        {
            // Only family instances are searched; any other element, including a Family or a type
            // element, gives null.
            if (!(source is FamilyInstance))
                return null;

            var famParams =
                    getElementFromParameterSource(source)
                        .GetParameters(PropertyName);
                    

            if (famParams == null)
                return null;

            // Several parameters can share one name, so shared and built-in ones are skipped. The
            // first remaining one is returned, or null if none remain.
            return famParams.FirstOrDefault(x => paramIsNotSharedOrBuiltIn(x));
        }

        private bool paramIsNotSharedOrBuiltIn(Parameter param)
        {
            if (param.IsShared) return false;
            // Parameters that are not built in report BuiltInParameter.INVALID, so only that value
            // passes the check.
            return param.GetBuiltInParameter() is BuiltInParameter.INVALID;
        }

        private Parameter parameter { get; }
        /// <summary>
        /// Read from key data entry 1, so a definition rebuilt from its key or cloned keeps the
        /// flag the key stores.
        /// </summary>
        public bool IsBIMProFamilyParameter { get; }
        internal FamilyParameterDefinition(
                Parameter parameter, 
                bool isBIMProFamilyParameter,
                ParameterSource parameterSource) :
            this(new PropertyKey("FamilyParameter", 
                    parameter.Definition.Name,
                    new List<string> { $"{parameterSource}",
                                        $"{isBIMProFamilyParameter}" }))
        {
            this.parameter = parameter;
            IsBIMProFamilyParameter = isBIMProFamilyParameter;
            IsReadOnly = parameter?.IsReadOnly ?? false;
        }
        public FamilyParameterDefinition(PropertyKey key) : 
                base(key) 
        { IsBIMProFamilyParameter = bool.TryParse(key.Data.ElementAtOrDefault(1), out var isBIMPro) && isBIMPro; }

        /// <summary>
        /// Allows implicit casting from a tuple with a family key definition and a source
        /// </summary>
        public static implicit operator FamilyParameterDefinition(
            (KeyDefinition_Family_BIMPro keyDef, ParameterSource source) keyDefAndSource)
        {
            return new FamilyParameterDefinition(
                    new PropertyKey(
                        Type, 
                        keyDefAndSource.keyDef.PropertyName,
                        new List<string> { $"{keyDefAndSource.source}", 
                                            $"{true}" }));
        }
    }
}
