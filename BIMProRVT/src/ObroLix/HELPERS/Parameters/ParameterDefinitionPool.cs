/*
 * Caches Revit parameter definitions for groups of elements, looked up in two ways: by element
 * type id and by internal definition id. AddIfMissing reads each type it has not seen before once.
 * It takes the ElementType's own parameters and the parameters of the first instance of that type,
 * converts them with ToParameterDefinition (false for type parameters, true for instance
 * parameters), and merges the results into both dictionaries. Keys that are already present are
 * never replaced or extended.
 */
using Autodesk.Revit.DB;
using BradeLia.Data;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using MelleVik.Common;
using System.Collections.Generic;
using System.Linq;

namespace ObroLix.HELPERS.Parameters
{
    /// <summary>
    /// The principal use for this is to be added to WriteElementData as an argument
    /// to prevent the need for instantiating as many DistilledParameter objects.
    /// </summary>
    internal class ParameterDefinitionPool
    {
        #region --- Constructors ---

        internal ParameterDefinitionPool(IEnumerable<Element> elements) : this()
        {
            AddIfMissing(elements);
        }

        #endregion --- Constructors ---
        #region --- Properties ---

        /// <summary>
        /// Key is the ElementType id as an int; the value holds that type's own parameter
        /// definitions followed by those of one sample instance of the type.
        /// </summary>
        internal Dictionary<int, List<ParameterDefinition>> TypeIdParameterDefinitions { get; private set; } = new Dictionary<int, List<ParameterDefinition>>();

        /// <summary>
        /// Key is the InternalDefinition id; the value collects every parameter converted under
        /// that definition in one AddIfMissing call, type entries first, then instance entries.
        /// </summary>
        internal Dictionary<int, List<ParameterDefinition>> DefinitionIdParameterDefinitions { get; private set; } = new Dictionary<int, List<ParameterDefinition>>();

        #endregion --- Properties ---
        #region --- Methods ---

        internal ParameterDefinitionPool()
        {
        }

        internal void AddIfMissing(IEnumerable<Element> elements)
        {
            // The first element's document resolves every type id. For an empty sequence it is
            // null, but the lambdas below never run, so nothing is added.
            var _doc = elements.FirstOrDefault()?.Document;

            // We can simply since everything is generall to be pulled from a sample element.
            var types = elements.Select(p => p.GetTypeId()).Distinct().Select(p => _doc.GetElement(p) as ElementType).Where(p => p != null).Where(p => !TypeIdParameterDefinitions.ContainsKey(((Element)p).Id.GetValue_Integer()))
                .ToList();

            // Only the first instance per type id is read, and types already cached are skipped,
            // so three instances of one new type add the parameters of a single instance.
            var instances = elements.Where(p => !TypeIdParameterDefinitions.ContainsKey(p.GetTypeId().GetValue_Integer()))
                                        .GroupBy(p => p.GetTypeId()).Select(p => p.FirstOrDefault())
                                        .Where(p => p != null)
                                        .SelectMany(p => p.Parameters.OfType<Parameter>())
                                        .Where(p => p.Definition is InternalDefinition)
                                        .ToList();

            // Only parameters with an InternalDefinition are kept, which the casts in the two
            // grouping helpers depend on.
            var typeParameters = types.SelectMany(p => ((Element)p).Parameters.OfType<Parameter>()).Where(p => p.Definition is InternalDefinition).ToList();

            foreach (var kvp in getByTypeId(typeParameters, instances))
            {
                // A type id that is already cached keeps its earlier list, and the newly built one
                // is dropped.
                if (!TypeIdParameterDefinitions.ContainsKey(kvp.Key))
                {
                    TypeIdParameterDefinitions.Add(kvp.Key, kvp.Value);
                }
            }

            foreach (var kvp in getByDefinitionId(typeParameters, instances))
            {
                // Definition ids are not filtered before sampling. A definition already cached
                // from an earlier call keeps its old list, and the entries from the new types for
                // that id are dropped.
                if (!DefinitionIdParameterDefinitions.ContainsKey(kvp.Key))
                {
                    DefinitionIdParameterDefinitions.Add(kvp.Key, kvp.Value);
                }
            }
        }

        /// <summary>
        /// Groups by definition id across all sampled elements, so one definition shared by several
        /// types gathers several entries. Instance groups are appended to a type group with the
        /// same id, or added as new keys.
        /// </summary>
        private Dictionary<int, List<ParameterDefinition>> getByDefinitionId(IEnumerable<Parameter> typeParameters, IEnumerable<Parameter> instanceParameters)
        {
            // Initialize the dictionary from type parameters
            var definitionsById = typeParameters
                .GroupBy(p => ((InternalDefinition)p.Definition).Id.GetValue_Integer())
                .ToDictionary(p => p.Key, p => p.Select(q => q.ToParameterDefinition(false)).ToList());

            // Loop through instance parameters grouped by their definition id
            foreach (var instanceGroup in instanceParameters.GroupBy(p => ((InternalDefinition)p.Definition).Id.GetValue_Integer()))
            {
                var newParameterDefinitions = instanceGroup.Select(q => q.ToParameterDefinition(true)).ToList();

                if (definitionsById.ContainsKey(instanceGroup.Key))
                {
                    definitionsById[instanceGroup.Key].AddRange(newParameterDefinitions);
                }
                else
                {
                    definitionsById.Add(instanceGroup.Key, newParameterDefinitions);
                }
            }

            return definitionsById;
        }


        private Dictionary<int, List<ParameterDefinition>> getByTypeId(IEnumerable<Parameter> typeParameters, IEnumerable<Parameter> instanceParameters)
        {
            // Type parameters are grouped by their owner's own id and instance parameters by their
            // owner's type id, so both land under one key. Example: type 123 with 5 parameters
            // plus a sample instance with 8 gives key 123 holding 13 definitions, the type ones
            // first.
            var definitionsByTypeId = typeParameters.GroupBy(p => p.Element.Id.GetValue_Integer()).ToDictionary(p => p.Key, p => p.Select(q => q.ToParameterDefinition(false)).ToList());

            foreach (var instanceGroup in instanceParameters.GroupBy(p => p.Element.GetTypeId().GetValue_Integer()))
            {
                var newParameterDefinitions = instanceGroup.Select(q => q.ToParameterDefinition(true)).ToList();

                if (definitionsByTypeId.ContainsKey(instanceGroup.Key))
                {
                    definitionsByTypeId[instanceGroup.Key].AddRange(newParameterDefinitions);
                }
                else
                {
                    definitionsByTypeId.Add(instanceGroup.Key, newParameterDefinitions);
                }
            }

            return definitionsByTypeId;
        }

        #endregion --- Methods ---
    }
}
