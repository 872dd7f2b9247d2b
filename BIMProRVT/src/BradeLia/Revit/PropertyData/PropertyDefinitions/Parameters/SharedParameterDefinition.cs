/*
 * Identifies a shared parameter by its name, parameter source and GUID. The key's data holds the
 * source and then the GUID text. RetrieveProperty returns the Parameter captured when the
 * definition was built from one. Otherwise it resolves the element through the source and fetches
 * the parameter by GUID.
 */
using Autodesk.Revit.DB;
using BradeLia.Logging;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.PropertyData.PropertyDefinitions.Parameters;
using System;
using System.Collections.Generic;

namespace BradeLia.Revit.PropertyData.PropertyDefinitions.Parameters
{
    public class SharedParameterDefinition :
        Parameter_PropDefinition
    {
        public const string Type = "SharedParameter";
        public override Parameter_PropDefinition Clone()
        {
            // The clone keeps the GUID from the key but loses the captured Parameter and the
            // IsReadOnly flag.
            return new SharedParameterDefinition(PropertyKey);
        }
        public override Parameter RetrieveProperty(Element source)
        {
            return parameter ?? 
                       getElementFromParameterSource(source)?
                       .get_Parameter(Guid);
        }

        private Parameter parameter { get; }
        internal SharedParameterDefinition(
            Parameter parameter, 
            ParameterSource parameterSource) :
            this(new PropertyKey("SharedParameter", 
                    parameter.Definition.Name,
                    new List<string> { $"{parameterSource}",
                                        $"{parameter.GetParameterGUID()}" }))
        {
            this.parameter = parameter;            
            IsReadOnly = parameter?.IsReadOnly ?? false;
        }
        internal SharedParameterDefinition(PropertyKey key) :
                base(key)
        {
            // The Guid constructor throws FormatException when the second data entry is not valid
            // GUID text.
            Guid = new Guid(key.Data[1]);
        }
        /// <summary>
        /// Allows implicit casting from a tuple with a name and guid
        /// </summary>
        public static implicit operator SharedParameterDefinition(
            (string propName, Guid guid, ParameterSource source) paramAndSource)
        {
            // The GUID is written in its default string form, which the key constructor parses
            // back into the same Guid.
            return new SharedParameterDefinition(
                    new PropertyKey(
                        Type, 
                        paramAndSource.propName, 
                        new List<string> { $"{paramAndSource.source}",
                                            $"{paramAndSource.guid}" }));
        }        
        /// <summary>
        /// The System.Guid property value of the SharedParameterElement.
        /// </summary>
        public Guid Guid { get; }
    }
}
