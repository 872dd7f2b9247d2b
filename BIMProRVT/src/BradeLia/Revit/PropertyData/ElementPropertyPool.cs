/*
 * Creates ElementProperty objects for one Revit element on demand. The constructor stores the
 * element and then registers a pair of delegates under the IElementPropertyDefinition type. One
 * delegate wraps a definition and this pool's Element in a new ElementProperty. The other returns
 * the definition's PropertyKey.Key as its identifier. GetProperty passes a definition to the
 * pool's Get.
 */
using Creation;
using BradeLia.Revit.PropertyData.PropertyDefinitions;
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;

namespace BradeLia.Revit.PropertyData
{
    internal partial class ElementPropertyPool :
        IObjectPool<ElementProperty>
    {
        internal Element Element { get; }

        public ElementPropertyPool(Element element)
        {
            Element = element;

            // The lambdas read Element only when they are invoked, so every property the pool
            // creates is bound to the element given here.
            initialize();
        }
        private void initialize()
        {
            _objectGeneratorIdGetters = new Dictionary<Type, (Func<object, ElementProperty>, Func<object, string>)>
            {
                {
                    typeof(IElementPropertyDefinition), (
                        x =>
                        {
                            return new ElementProperty(
                                Element,
                                x as IElementPropertyDefinition);
                        },

                        x => (x as IPropertyDefinition).PropertyKey.Key
                    )
                }
            };
        }

        internal ElementProperty GetProperty(
            IElementPropertyDefinition propDef)
        {
            return Get(propDef);
        }
    }
}
