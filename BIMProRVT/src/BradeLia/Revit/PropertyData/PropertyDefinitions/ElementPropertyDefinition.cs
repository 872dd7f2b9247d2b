/*
 * Fixes the source type of a property definition to a Revit Element and leaves the retrieved
 * property type open to subclasses.
 */
using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;

namespace BradeLia.Revit.PropertyData.PropertyDefinitions
{
    public abstract class ElementPropertyDefinition<TProp> :
        PropertyDefinition<Element, TProp>,
        IElementPropertyDefinition<TProp> where TProp : class
    {
        public ElementPropertyDefinition(PropertyKey propertyKey) :
                base(propertyKey)
        { }
    }
}
