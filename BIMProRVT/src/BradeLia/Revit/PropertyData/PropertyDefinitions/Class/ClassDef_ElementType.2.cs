/*
 * Class property definition that resolves an element to its type. RetrieveProperty looks up
 * GetTypeId in the element's document and casts the result to ElementType. It gives null when no
 * element or a non-type element is found. The name constructor builds a ClassDef_ElementType key
 * with empty data.
 */
using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;
using System;
using System.Collections.Generic;

namespace BradeLia.Revit.PropertyData.PropertyDefinitions.Class
{
    internal class ClassDef_ElementType :
        ClassPropertyDefinition_Element<ElementType>
    {
        public const string Type = "ClassDef_ElementType";
        public override ElementType RetrieveProperty(Element sourceObject) =>
            sourceObject.Document.GetElement(sourceObject.GetTypeId()) as ElementType;

        public ClassDef_ElementType(PropertyKey key) : base(key)
        { }

        public ClassDef_ElementType(string classPropertyName) : 
            base(new PropertyKey(
                ClassDef_ElementType.Type,
                classPropertyName,
                new List<string>()))
        { }
    }
}
