/*
 * Property definition for a shared parameter, identified by its GUID at key data index 1 and its
 * parameter source at index 0. RetrieveProperty returns a Parameter held since construction.
 * Otherwise it looks up the parameter by GUID on the element chosen by the source, giving null if
 * that element is null. Clone rebuilds from the key alone.
 */
using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.ElementDistillation;
using System;
using System.Collections.Generic;

namespace BradeLia.Revit.PropertyData.PropertyDefinitions.Parameters
{
    public class SharedParameterDefinition : Parameter_PropDefinition
    {
        public const string Type = "SharedParameter";
        public override Parameter_PropDefinition Clone() =>
            new SharedParameterDefinition(this.PropertyKey);

        public override Parameter RetrieveProperty(Element source) =>
            this.parameter ??
            (this.getElementFromParameterSource(source)?
            .get_Parameter(this.Guid));


        private Parameter parameter { get; }

        /// <summary>
        /// The GUID is written with its default string format, which the key constructor parses
        /// back to the same value.
        /// </summary>
        internal SharedParameterDefinition(Parameter parameter, ParameterSource parameterSource) : 
            this(new PropertyKey(
                "SharedParameter",
                parameter.Definition.Name,
                new List<string>() 
                {
                    $"{parameterSource}", 
                    $"{parameter.GetParameterGUID()}"
                }))
        {
            // Set after the key constructor has parsed the GUID, so a definition made from a live
            // parameter has both the held parameter and its GUID.
            this.parameter = parameter;
            this.IsReadOnly = parameter?.IsReadOnly ?? false;
        }

        internal SharedParameterDefinition(PropertyKey key) : base(key)
        {
            // Unlike the built-in case, there is no TryParse here: data that is not a GUID string
            // makes new Guid throw.
            this.Guid = new Guid(key.Data[1]);
        }

        public Guid Guid { get; }

        /// <summary>
        /// The tuple conversion writes the source first and the GUID second, the order the key
        /// constructor expects.
        /// </summary>
        public static implicit operator SharedParameterDefinition((string param, Guid guid, ParameterSource paramSource) paramAndSource) =>
            new SharedParameterDefinition(new PropertyKey(
                SharedParameterDefinition.Type,
                paramAndSource.param,
                new List<string>()
                {
                    $"{paramAndSource.paramSource}",
                    $"{paramAndSource.guid}"
                }));
    }
}
