/*
 * Supplies a pipe's segment as an element class property under the key name
 * "ClassDef_PipeSegment". One constructor takes a ready PropertyKey, and the other builds one from
 * a property name with an empty list.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using BradeLia.PropertyData.PropertyDefinitions;

namespace BradeLia.Revit.PropertyData.PropertyDefinitions.Class
{
    /// <summary>
    /// Only pipes give a segment; any other element gives null.
    /// </summary>
    internal class ClassDef_PipeSegment :
        ClassPropertyDefinition_Element<PipeSegment>
    {
        public const string Type = "ClassDef_PipeSegment";
        public override PipeSegment RetrieveProperty(Element sourceObject)
        {
            // A null sourceObject also gives null, because both the as-cast and the ?. operator
            // pass null through without throwing.
            return (sourceObject as Pipe)?.PipeSegment;
        }
        public ClassDef_PipeSegment(PropertyKey key) :
                base(key)
        { }
        public ClassDef_PipeSegment(string classPropertyName) :
                base(new PropertyKey("ClassDef_PipeSegment",
                        classPropertyName,
                        new System.Collections.Generic.List<string>()))
        { }
    }
}
