using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;

namespace BradeLia.Revit.PropertyData.PropertyDefinitions.Class
{
    /// <summary>
    /// A public property of an object that a Revit element gives access to (the element itself, its type, its system...).
    /// </summary>
    public interface IClassPropertyDefinition_Element : IElementPropertyDefinition, IClass_PropertyDefintion
    {
    }

    public interface IClassPropertyDefinition_Element<TProp> : IClassPropertyDefinition_Element, IElementPropertyDefinition<TProp>, IClass_PropertyDefintion<Element, TProp>
    {
    }
}
