/*
 * Defines a class-level property that resolves an element to its type element, keyed by the kind
 * name "ClassDef_ElementType" with an empty data list.
 */
using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;

namespace BradeLia.Revit.PropertyData.PropertyDefinitions.Class
{
    internal class ClassDef_ElementType :
        ClassPropertyDefinition_Element<ElementType>
    {
        public const string Type = "ClassDef_ElementType";
        public override ElementType RetrieveProperty(Element sourceObject)
        {
            // Looks up the element's type id in the element's own document; any lookup result that
            // is not an ElementType gives null.
            return sourceObject.Document.GetElement(sourceObject.GetTypeId()) as ElementType;
        }
        public ClassDef_ElementType(PropertyKey key) :
                base(key)
        { }
        public ClassDef_ElementType(string classPropertyName) :
                base(new PropertyKey("ClassDef_ElementType",
                        classPropertyName,
                        new System.Collections.Generic.List<string>()))
        { }
    }
}
