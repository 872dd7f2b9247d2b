/*
 * Resolves an element's MEP system as a class property, through the RetrieveProperty override
 * below.
 */
using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.Extensions;

namespace BradeLia.Revit.PropertyData.PropertyDefinitions.Class
{
    /// <summary>
    /// Only MEP curves give a system; any other element gives null.
    /// </summary>
    internal class ClassDef_MEPSystem :
        ClassPropertyDefinition_Element<MEPSystem>
    {
        public const string Type = "ClassDef_MEPSystem";
        public override MEPSystem RetrieveProperty(Element sourceObject)
        {
            // A null source also gives null, because the cast and the null-conditional access both
            // pass null through instead of throwing.
            return (sourceObject as MEPCurve)?.MEPSystem;
        }
        public ClassDef_MEPSystem(PropertyKey key) :
                base(key)
        { }
        /// <summary>
        /// Builds the key from the same text as the Type constant, plus an empty list.
        /// </summary>
        public ClassDef_MEPSystem(string classPropertyName) :
                base(new PropertyKey("ClassDef_MEPSystem",
                        classPropertyName,
                        new System.Collections.Generic.List<string>()))
        { }
    }
}
