/*
 * Base for typed definition builders. Subclasses return definitions of their own type, and the
 * explicit interface method casts that list to the common definition interface for callers.
 */
using Autodesk.Revit.DB;
using BradeLia.Revit.PropertyData.PropertyDefinitions;
using System.Collections.Generic;
using System.Linq;

namespace BradeLia.Revit.PropertyData.PropertyDefinitionBuilders
{
    /// <inheritdoc/>
    public abstract class PropDefsBuilder<T> : IPropDefsBuilder where T : IElementPropertyDefinition
    {
        /// <inheritdoc/>
        public abstract List<T> BuildDefintions(Element element);

        List<IElementPropertyDefinition> IPropDefsBuilder.BuildDefintions(Element element)
        {
            return BuildDefintions(element).Cast<IElementPropertyDefinition>().ToList();
        }
    }
}
