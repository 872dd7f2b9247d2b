/*
 * Parameter-based property definitions for Revit elements, with a parameter source of instance,
 * type or family. Clone is redeclared with new so it returns IParameter_PropDefinition rather than
 * the base type.
 */
using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;

namespace BradeLia.Revit.PropertyData.PropertyDefinitions.Parameters
{
    /// <summary>
    /// Represents the source of a parameter definition.
    /// </summary>
    public enum ParameterSource
    {
        None,
        Instance,
        Type,
        Family
    }

    public interface IParameter_PropDefinition : IElementPropertyDefinition
    {
        new IParameter_PropDefinition Clone();
    }

    public interface IParameter_PropDefinition<TProp> : IParameter_PropDefinition, IElementPropertyDefinition<TProp>
    {
    }
}
