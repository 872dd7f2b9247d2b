/*
 * Generic base for class property definitions whose source is a Revit Element and whose property
 * is a reference type; it only forwards the key to Class_PropDefinition.
 */
using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.PropertyData.PropertyDefinitions;

namespace BradeLia.Revit.PropertyData.PropertyDefinitions.Class
{
    public abstract class ClassPropertyDefinition_Element<TProp> :
        Class_PropDefinition<Element, TProp>,
        IClassPropertyDefinition_Element<TProp>
        where TProp : class
    {
        internal ClassPropertyDefinition_Element(PropertyKey key) : 
            base(key)
        { }
    }

}
