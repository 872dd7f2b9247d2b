/*
 * Base for class-level property definitions whose source is a Revit Element; its constructor is
 * internal, so only this assembly can derive from it.
 */
using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;

namespace BradeLia.Revit.PropertyData.PropertyDefinitions.Class
{
    public abstract class ClassPropertyDefinition_Element<TProp> :
        Class_PropDefinition<Element, TProp>,
        IClassPropertyDefinition_Element<TProp> where TProp : class
    {
        internal ClassPropertyDefinition_Element(PropertyKey key) :
                base(key)
        { }
    }
}
