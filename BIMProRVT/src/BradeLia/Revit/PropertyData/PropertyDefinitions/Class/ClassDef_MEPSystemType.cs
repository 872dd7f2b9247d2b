/*
 * Defines a class-level property that maps an MEP curve to the type of the system it belongs to,
 * keyed by the kind "ClassDef_MEPSystemType" with no extra data.
 */
using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.Extensions;

namespace BradeLia.Revit.PropertyData.PropertyDefinitions.Class
{
    internal class ClassDef_MEPSystemType :
        ClassPropertyDefinition_Element<MEPSystemType>
    {
        public const string Type = "ClassDef_MEPSystemType";
        public override MEPSystemType RetrieveProperty(Element sourceObject)
        {
            // Gives null unless the element is an MEPCurve with a non-null MEPSystem; otherwise
            // the system's type id is resolved in the curve's document.
            return (sourceObject as MEPCurve)?.MEPSystem is MEPSystem sys ?
                    sourceObject.Document.GetElement(sys.GetTypeId()) as MEPSystemType : null;
        }
        public ClassDef_MEPSystemType(PropertyKey key) :
                base(key)
        { }
        public ClassDef_MEPSystemType(string classPropertyName) :
                base(new PropertyKey("ClassDef_MEPSystemType",
                        classPropertyName,
                        new System.Collections.Generic.List<string>()))
        { }
    }
}
