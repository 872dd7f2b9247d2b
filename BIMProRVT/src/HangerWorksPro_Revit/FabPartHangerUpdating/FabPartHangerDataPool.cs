/*
 * Supplies FabPartHanger objects by element id, and every hanger it creates shares one
 * ElementDataPool and one AnchorSymbolDataPool. The constructor takes pools from the caller or
 * creates new ones for the document. It then builds a table keyed by the id's type, ElementId or
 * int. Each entry pairs a generator, which calls FabPartHanger.TryCreate, with a function that
 * turns the id into a string key. GetHanger passes its id to the pool's Get.
 */
using Autodesk.Revit.DB;
using ObroLix.HELPERS.Creation;
using HangerWorksPro_Revit.AnchorPlacement;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Utilities;
using Creation;
using System;
using System.Collections.Generic;

namespace HangerWorksPro_Revit.FabPartHangerUpdating
{
    /// <summary>
    /// A container for commonly used sub-properties of schema objects
    /// It is the responsibility of the caller to Dispose of these objects
    /// </summary>
    class FabPartHangerDataPool : IObjectPool<FabPartHanger>
    {
        public Document Doc { get; }
        public ObroLix.HELPERS.Creation.ElementDataPool ElementDataPool { get; }
        public AnchorSymbolDataPool AnchorSymbolData { get; }


        internal FabPartHangerDataPool(Document doc,
            ObroLix.HELPERS.Creation.ElementDataPool elementDataPool = null,
            AnchorSymbolDataPool anchorSymbolData = null)
        {
            Doc = doc;
            // Pools passed in are used as given, so a caller can share them across objects; a null
            // argument gets a new pool for doc.
            ElementDataPool = elementDataPool ?? new ObroLix.HELPERS.Creation.ElementDataPool(doc);
            AnchorSymbolData = anchorSymbolData ?? new AnchorSymbolDataPool(doc);
            _objectGeneratorIdGetters = getPoolGeneratorIdGetters(Doc);
        }

        private Dictionary<Type, (Func<object, FabPartHanger>, Func<object, string>)> getPoolGeneratorIdGetters( 
            Document doc)
        {
            // The lambdas read the ElementDataPool property each time they are called, not when
            // the table is built.
            Func<object, FabPartHanger> elemIdGenerator
                = elemId => FabPartHanger.TryCreate(elemId as ElementId, ElementDataPool);

            // The two key getters agree for the same element: an ElementId whose integer value is
            // 12345 and the int 12345 both give "12345".
            Func<object, string> elemIdKeyGetter = elemId => (elemId as ElementId).GetValue_Integer().ToString();

            Func<object, FabPartHanger> elemIdIntGenerator
                = elemIdInt => FabPartHanger.TryCreate(ElementIdUtils.New((int)elemIdInt), ElementDataPool);

            // The object is unboxed with a cast, so it must be a boxed int; any other type throws
            // InvalidCastException.
            Func<object, string> elemIdIntKeyGetter = elemIdInt => ((int)elemIdInt).ToString();

            return new Dictionary<Type, (Func<object, FabPartHanger>, Func<object, string>)>
            {
                { typeof(ElementId), (elemIdGenerator, elemIdKeyGetter)},
                { typeof(int), (elemIdIntGenerator, elemIdIntKeyGetter) }
            };
        }

        internal FabPartHanger GetHanger(ElementId elementId) => Get(elementId);
        internal FabPartHanger GetHanger(int elementId) => Get(elementId);
    }
}
