/*
 * Builds parameter property definitions for an element from its type's parameters, its own
 * parameters and its family's parameters. Each one is classified as shared, built-in or
 * family-defined. Results are cached per element type id, so elements of one type reuse the
 * definitions built for the first such element. Elements without a valid type id yield an empty
 * list and are not cached. Parameters whose definition reports an empty data type are skipped.
 */
using Autodesk.Revit.DB;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.PropertyData.PropertyDefinitions.Parameters;
using System;
using System.Collections.Generic;
using System.Linq;
using BuiltInParameter = Autodesk.Revit.DB.BuiltInParameter;

namespace BradeLia.Revit.PropertyData.PropertyDefinitionBuilders
{
    internal class DefsBuilder_Parameter : PropDefsBuilder<IParameter_PropDefinition>
    {
        /// <summary>
        /// Data type id of a parameter that has no valid data type
        /// </summary>
        private static ForgeTypeId invalidForgeTypeId { get; } = new ForgeTypeId();

        /// <summary>
        /// Cache keyed by element type id. The flag marks entries stored from instance parameters,
        /// and these are the ones cloned on reuse so each element gets its own instance
        /// definitions.
        /// </summary>
        private Dictionary<int, List<(IParameter_PropDefinition, bool isInstanceParameter)>> revitParamDefsByElementTypeId { get; } = new Dictionary<int, List<(IParameter_PropDefinition, bool)>>();

        public override List<IParameter_PropDefinition> BuildDefintions(Element element)
        {
            var paramDefs = new List<IParameter_PropDefinition>();

            var doc = element.Document;

            var typeId = element.GetTypeId();

            if (typeId == ElementId.InvalidElementId)
                return paramDefs;

            var elemType = doc.GetElement(typeId) as ElementType;
            // Both branches give the integer of the type id, so the key is shared by all elements
            // of that type.
            int elementTypeKey = elemType?.Id?.GetValue_Integer() ?? typeId.GetValue_Integer();

            if (revitParamDefsByElementTypeId.ContainsKey(elementTypeKey))
            {
                var parameters = revitParamDefsByElementTypeId[elementTypeKey];

                // On a cache hit the flagged entries are cloned, while type and family definitions
                // are returned as the same objects. Flagged entries come first, followed by the
                // rest.
                var typeParameters = parameters.Where(x => x.Item2).Select(x => x.Item1.Clone());
                var otherParameters = parameters.Where(x => !x.Item2).Select(x => x.Item1);

                paramDefs = typeParameters.Concat(otherParameters).ToList();
            }
            else
            {
                bool isBIMProFamily = element is FamilyInstance familyInstance
                                      && !string.IsNullOrEmpty(familyInstance.GetFamilyName())
                                      && Common.Constants.BIMProFamilies.AllFamilies.Contains(familyInstance.GetFamilyName());

                // The three Select queries are lazy, so the definitions are actually created while
                // the loops below enumerate them.
                var typeParms = getTypeParameters(elemType, isBIMProFamily);

                var instanceParms = getInstanceParameters(element, isBIMProFamily);
                var familyParms = getFamilyParameters(element, isBIMProFamily);

                List<(IParameter_PropDefinition, bool)> parameters = new List<(IParameter_PropDefinition, bool)>();

                foreach (var typeParm in typeParms)
                    parameters.Add((typeParm, false));

                foreach (var instanceParm in instanceParms)
                    parameters.Add((instanceParm, true));

                foreach (var famParm in familyParms)
                    parameters.Add((famParm, false));

                // The list is stored before returning, so later elements of the same type take the
                // cached branch above.
                revitParamDefsByElementTypeId[elementTypeKey] = parameters;

                paramDefs = parameters.Select(x => x.Item1).ToList();
            }

            return paramDefs;
        }

        private IEnumerable<IParameter_PropDefinition> getTypeParameters(ElementType elementType, bool isBIMProFamily)
        {
            if (elementType == null)
            {
                return new List<IParameter_PropDefinition>();
            }

            return elementType.Parameters
                             .OfType<Autodesk.Revit.DB.Parameter>()
                             .Where(x => parameterNotInvalid(x))
                             .Select(x => getParameterDefintion(elementType, x, ParameterSource.Type, isBIMProFamily));
        }

        private IEnumerable<IParameter_PropDefinition> getInstanceParameters(Element element, bool isBIMProFamily)
        {
            if (element == null)
            {
                return new List<IParameter_PropDefinition>();
            }

            return element.Parameters
                          .OfType<Autodesk.Revit.DB.Parameter>()
                          .Where(x => parameterNotInvalid(x))
                          .Select(x => getParameterDefintion(element, x, ParameterSource.Instance, isBIMProFamily));
        }

        private IEnumerable<IParameter_PropDefinition> getFamilyParameters(Element element, bool isBIMProFamily)
        {
            // A Family element supplies its own parameters, and a family instance reaches its
            // family through its symbol. Any other element has no family parameters.
            var family = element as Family ?? (element as FamilyInstance)?.Symbol?.Family;

            if (family == null)
            {
                return new List<IParameter_PropDefinition>();
            }

            return family.Parameters
                         .OfType<Autodesk.Revit.DB.Parameter>()
                         .Where(x => parameterNotInvalid(x))
                         .Select(x => getParameterDefintion(family, x, ParameterSource.Family, isBIMProFamily));
        }

        private IParameter_PropDefinition getParameterDefintion(Element element, Autodesk.Revit.DB.Parameter param, ParameterSource parameterSource, bool isBIMProFamily)
        {
            // A non-empty GUID marks a shared parameter and wins over the other checks. Otherwise,
            // a built-in id of -1 means the parameter is not built in and is treated as
            // family-defined.
            if (param.GetParameterGUID() != System.Guid.Empty)
            {
                return new SharedParameterDefinition(param, parameterSource);
            }

            if ((long)param.GetBuiltInParameter() == -1)
            {
                return new FamilyParameterDefinition(param, isBIMProFamily, parameterSource);
            }

            return new BuiltInParameterDefinition(param, parameterSource);
        }

        private bool parameterNotInvalid(Autodesk.Revit.DB.Parameter x)
        {
            return x.Definition.GetDataType() != invalidForgeTypeId;
        }
    }
}
