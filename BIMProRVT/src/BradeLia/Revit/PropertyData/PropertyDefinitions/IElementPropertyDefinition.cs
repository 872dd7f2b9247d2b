using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;

namespace BradeLia.Revit.PropertyData.PropertyDefinitions
{
    /// <summary>
    /// A definition of a property read from a Revit element.
    /// </summary>
    public interface IElementPropertyDefinition : IPropertyDefinition
    {
        /// <summary>
        /// Name of the property as intrinsic from the element model
        /// </summary>
        string PropertyName { get; }
    }

    public interface IElementPropertyDefinition<TProp> : IElementPropertyDefinition, IPropertyDefinition<Element, TProp>
    {
    }

    /// <summary>
    /// A property of a Revit element whose value is computed.
    /// </summary>
    public interface IElementFunctionDefinition : IElementPropertyDefinition, IFunctionPropertyDefinition
    {
    }

    public interface IElementFunctionDefinition<TProp, TValue> : IElementFunctionDefinition, IElementPropertyDefinition<TProp>, IFunctionPropertyDefinition<Element, TProp, TValue>
    {
    }
}
