/*
 * Builds, once per process, a list of property definitions by reflection from the public instance
 * properties declared directly on Element, ElementType, FabricationPart, MEPSystem and
 * MEPSystemType. Each property name is wrapped in the matching ClassDef_ type, and all five groups
 * are appended to one static list that every instance shares.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Autodesk.Revit.DB;

using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.PropertyData.PropertyDefinitions.Class;

namespace BradeLia.Revit.PropertyData.PropertyDefinitionBuilders
{
    internal class DefsBuilder_Class : PropDefsBuilder<IClassPropertyDefinition_Element>
    {
        public override List<IClassPropertyDefinition_Element> BuildDefintions(Element element)
        {
            // The list is filled only on the first call. Later calls, for any element, return the
            // same list object, so a caller that changes it changes it for every other caller.
            if (classProperties.Count==0)
            {
                var elementOnlyProps = getClassProperties<Element>()
                    .Select(x => new ClassDef_Element(x.Name));
                var elementTypeOnlyProps = getClassProperties<ElementType>()
                    .Select(x => new ClassDef_ElementType(x.Name));
                var fabOnlyProps = getClassProperties<Autodesk.Revit.DB.FabricationPart>()
                    .Select(x => new ClassDef_FabricationPart(x.Name));
                var bradeLiaOnlyProps = getClassProperties<MEPSystem>()
                    .Select(x => new ClassDef_MEPSystem(x.Name));
                var fabBradeLiaOnlyProps = getClassProperties<MEPSystemType>()
                    .Select(x => new ClassDef_MEPSystemType(x.Name));

                
                classProperties.AddRange(elementOnlyProps);
                classProperties.AddRange(elementTypeOnlyProps);
                classProperties.AddRange(fabOnlyProps);
                classProperties.AddRange(bradeLiaOnlyProps);
                classProperties.AddRange(fabBradeLiaOnlyProps);

            }
            return classProperties;
        }

        static List<IClassPropertyDefinition_Element> classProperties { get; } = new List<IClassPropertyDefinition_Element>();

        /// <summary>
        /// DeclaredOnly leaves out inherited members, so a property declared on Element is not
        /// listed again under ElementType. Properties with index parameters (indexers) are dropped.
        /// </summary>
        private IEnumerable<System.Reflection.PropertyInfo> getClassProperties<T>() => typeof(T).GetProperties(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public).Where(x => x.GetIndexParameters().Length == 0);
    }
}
