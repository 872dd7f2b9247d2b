/*
 * Defines a class-level property that exposes an element as a FabricationPart, keyed by the kind
 * "ClassDef_FabricationPart" with an empty data list.
 */
using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;

namespace BradeLia.Revit.PropertyData.PropertyDefinitions.Class
{
    internal class ClassDef_FabricationPart :
        ClassPropertyDefinition_Element<FabricationPart>
    {
        public const string Type = "ClassDef_FabricationPart";
        public override FabricationPart RetrieveProperty(Element sourceObject)
        {
            // No lookup is needed because the element itself is the property; any other element
            // type gives null.
            return sourceObject as FabricationPart;
        }
        public ClassDef_FabricationPart(PropertyKey key) :
                base(key)
        { }
        public ClassDef_FabricationPart(string classPropertyName) :
                base(new PropertyKey("ClassDef_FabricationPart", 
                        classPropertyName, 
                        new System.Collections.Generic.List<string>()))
        { }
    }
}
