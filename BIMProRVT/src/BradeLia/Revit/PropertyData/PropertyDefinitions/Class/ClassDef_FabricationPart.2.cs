/*
 * Class property definition whose property is the source element viewed as a FabricationPart.
 * RetrieveProperty uses an as cast, so any other kind of element yields null instead of throwing.
 * The name constructor builds a ClassDef_FabricationPart key with empty data.
 */
using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;
using System;
using System.Collections.Generic;

namespace BradeLia.Revit.PropertyData.PropertyDefinitions.Class
{
    internal class ClassDef_FabricationPart : 
        ClassPropertyDefinition_Element<FabricationPart>
    {
        public const string Type = "ClassDef_FabricationPart";

        public override FabricationPart RetrieveProperty(Element sourceObject) =>
            sourceObject as FabricationPart;

        public ClassDef_FabricationPart(PropertyKey key) : base(key)
        { }

        public ClassDef_FabricationPart(string classPropertyName) : 
            base(
                new PropertyKey(
                    ClassDef_FabricationPart.Type,
                    classPropertyName,
                    new List<string>()))
        { }
    }
}
