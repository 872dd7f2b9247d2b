/*
 * Class property definition that yields the MEP system of an element. Only MEPCurve elements are
 * considered. Any other element, or a curve without a system, gives null. The name constructor
 * builds a ClassDef_MEPSystem key with empty data.
 */
using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;
using System;
using System.Collections.Generic;

namespace BradeLia.Revit.PropertyData.PropertyDefinitions.Class
{
    internal class ClassDef_MEPSystem : 
        ClassPropertyDefinition_Element<MEPSystem>
    {
        public const string Type = "ClassDef_MEPSystem";
        public override MEPSystem RetrieveProperty(Element sourceObject) =>
            (sourceObject as MEPCurve)?.MEPSystem;

        public ClassDef_MEPSystem(PropertyKey key) : base(key)
        { }

        public ClassDef_MEPSystem(string classPropertyName) : 
            base(
                new PropertyKey(
                    ClassDef_MEPSystem.Type,
                    classPropertyName,
                    new List<string>()))
        { }
    }
}
