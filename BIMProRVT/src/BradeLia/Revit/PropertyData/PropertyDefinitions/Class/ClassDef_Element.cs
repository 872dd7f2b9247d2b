/*
 * Class property definition whose property is the source element itself: RetrieveProperty returns
 * its argument unchanged. A definition is built either from an existing key or from a name, which
 * creates a ClassDef_Element key with empty data.
 */
using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;
using System;
using System.Collections.Generic;

namespace BradeLia.Revit.PropertyData.PropertyDefinitions.Class
{
    internal class ClassDef_Element :
        ClassPropertyDefinition_Element<Element>
    {
        public const string Type = "ClassDef_Element";
        public override Element RetrieveProperty(Element sourceObject) =>
            sourceObject;

        public ClassDef_Element(PropertyKey key) : base(key)
        { }

        public ClassDef_Element(string classPropertyName) : 
            base(
                new PropertyKey(
                    ClassDef_Element.Type,
                    classPropertyName,
                    new List<string>()))
        { }
    }
}
