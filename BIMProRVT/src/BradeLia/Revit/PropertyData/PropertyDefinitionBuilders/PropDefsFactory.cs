/*
 * Collects property definitions for elements by running every supplied builder on each element and
 * caching the combined list per element id. The pool and enumerable overloads funnel into the
 * single-element overload. They then merge the results with Distinct, so a definition returned for
 * several elements appears once.
 */
using Autodesk.Revit.DB;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.PropertyData.PropertyDefinitionBuilders;
using BradeLia.Revit.PropertyData.PropertyDefinitions;
using System.Collections.Generic;
using System.Linq;

namespace BradeLia.Revit.PropertyData.PropertyDefinitionBuilders
{
    internal class PropDefsFactory
    {
        internal Autodesk.Revit.DB.Document Doc { get; }

        /// <summary>
        /// Property definitions categorized by the element id of the originating element
        /// </summary>
        private Dictionary<int, List<IElementPropertyDefinition>> revitPropDefsByElementID { get; } = new Dictionary<int, List<IElementPropertyDefinition>>();

        internal PropDefsFactory(Autodesk.Revit.DB.Document doc)
        {
            Doc = doc;
        }

        internal List<IElementPropertyDefinition> ConstructDefinitions(ElementPool elementPool, IEnumerable<IPropDefsBuilder> propDefsBuilders)
        {
            IEnumerable<Element> elements = elementPool.Objects.Select(x => x.Element);

            var allDefs = ConstructDefinitions(elements, propDefsBuilders);

            IEnumerable<IEnumerable<ElementProperty>> elemProps = elementPool.Objects.Select(x => x.GetProperties(allDefs));

            return allDefs;
        }

        internal List<IElementPropertyDefinition> ConstructDefinitions(IEnumerable<Element> elements, IEnumerable<IPropDefsBuilder> propDefsBuilders)
        {
            // Distinct uses the definitions' own equality, and each first occurrence keeps its
            // position in element order.
            return elements.SelectMany(x => ConstructDefinitions(x, propDefsBuilders)).Distinct().ToList();
        }

        internal List<IElementPropertyDefinition> ConstructDefinitions(Element element, IEnumerable<IPropDefsBuilder> propDefsBuilders)
        {
            if (element == null)
            {
                return new List<IElementPropertyDefinition>();
            }

            // Once an element id is cached, its list is returned as-is, even if a different set of
            // builders is passed. Callers receive the stored list itself, so changing it changes
            // the cache.
            if (revitPropDefsByElementID.ContainsKey(element.Id.GetValue_Integer()))
            {
                return revitPropDefsByElementID[element.Id.GetValue_Integer()];
            }
                
            List<IElementPropertyDefinition> propDefs = new List<IElementPropertyDefinition>();

            foreach (var builder in propDefsBuilders)
            {
                propDefs.AddRange(builder.BuildDefintions(element));
            }

            // Add throws on a duplicate key, which the check above prevents for the same id.
            revitPropDefsByElementID.Add(element.Id.GetValue_Integer(), propDefs);

            return propDefs;
        }
    }
}
