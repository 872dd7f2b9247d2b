/*
 * Creates ElementProperty objects for one Revit element through an object-pool interface. The
 * constructor stores the element, then initialize registers a generator and an id getter keyed by
 * IElementPropertyDefinition. The generator wraps the element and a definition in a new
 * ElementProperty. The id getter returns the definition's PropertyKey.Key string. GetProperty
 * hands a definition to the pool's Get.
 */
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.PropertyData.PropertyDefinitions;
using System;
using System.Collections.Generic;
using BradeLia.Revit.PropertyData;
using BradeLia.Revit.Creation;

namespace BradeLia.Revit.PropertyData
{
    internal class ElementPropertyPool : BradeLia.Revit.Creation.IObjectPool<ElementProperty>
    {
        internal Autodesk.Revit.DB.Element Element { get; }

        public ElementPropertyPool(Autodesk.Revit.DB.Element element)
        {
            this.Element = element;
            this.initialize();
        }

        private void initialize()
        {
            this._objectGeneratorIdGetters = new Dictionary<
                Type,
                (
                    Func<object, ElementProperty>,
                    Func<object, string>
                )
            >()
            {
                {
                    // Both lambdas take object and cast with as. The generator reads this.Element
                    // when it is called, not when it is registered.
                    typeof(IElementPropertyDefinition),
                    (
                        x => new ElementProperty(this.Element, x as IElementPropertyDefinition),
                        x => (x as IPropertyDefinition).PropertyKey.Key
                    )
                },
            };
        }

        internal ElementProperty GetProperty(IElementPropertyDefinition propDef) => this.Get(propDef);
    }
}
