/*
 * Builds the element property definitions for a given Revit element and returns them as a list.
 */
namespace BradeLia.Revit.PropertyData.PropertyDefinitionBuilders
{
    public interface IPropDefsBuilder
    {
        System.Collections.Generic.List<PropertyDefinitions.IElementPropertyDefinition> BuildDefintions(Autodesk.Revit.DB.Element element);
    }
}
