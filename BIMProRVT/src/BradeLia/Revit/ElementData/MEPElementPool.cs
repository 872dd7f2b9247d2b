/*
 * Pools Element_MEP_Revit wrappers for one document, keyed by the kind of value used to ask for
 * them. The constructor builds a table that maps Element, ElementId and int to a generator and an
 * id-getter. Each generator wraps the matching Revit element and ties the wrapper to this pool.
 * The GetMEPElement overloads hand their argument to Get and cast the result, giving null when it
 * is not an Element_MEP_Revit.
 */
using Autodesk.Revit.DB;
using BradeLia.Data;
using BradeLia.Geometry;
using BradeLia.Maths.Vectors;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using static BradeLia.Revit.Traversal.Selections;
using BradeLia.Revit.Utilities;
using System.Collections.Generic;
using System.Linq;

namespace BradeLia.Revit.ElementData
{
    internal class MEPElementPool : Creation.IObjectPool<ITraversable>
    {
        internal ObroLix.HELPERS.Creation.ElementDataPool ElementDataPool { get; private set; }
        internal Document Doc { get; private set; }

        internal MEPElementPool(Document doc, IEnumerable<Element> elements = null) : this(doc, new ObroLix.HELPERS.Creation.ElementDataPool(doc), elements) { }
        internal MEPElementPool(Document doc, ObroLix.HELPERS.Creation.ElementDataPool elementDataPool, IEnumerable<Element> elements = null)
        {
            Doc = doc;

            ElementDataPool = elementDataPool;

            // Built before Populate runs, since the generators capture both the document and this
            // pool.
            _objectGeneratorIdGetters = getPoolGeneratorIdGetters(Doc);

            if (elements != null) Populate(elements.ToList());
        }

        private Dictionary<System.Type, (System.Func<object, ITraversable> Generator, System.Func<object, string> IdGetter)> getPoolGeneratorIdGetters(Document doc)
        {
            System.Func<object, ITraversable> element_generator = (elem) => new Element_MEP_Revit(elem as Element, this);

            // Elements are keyed by UniqueId, while ElementId and int keys use the numeric text.
            // For example, ElementId 345 and int 345 both give "345", but the element itself gives
            // its UniqueId string.
            System.Func<object, string> element_IdGetter = (elem) => (elem as Element)?.UniqueId?.ToString();

            System.Func<object, ITraversable> elementId_generator = (elemId) => new Element_MEP_Revit(doc.GetElement(elemId as ElementId), this);

            System.Func<object, string> elementId_IdGetter = (elemId) => (elemId as ElementId)?.ToString();

            // The (int) cast only unboxes a boxed int; any other numeric type would throw here.
            System.Func<object, ITraversable> intId_generator = (elemIdInt) => new Element_MEP_Revit(doc.GetElement(ElementIdUtils.New((int)elemIdInt)), this);

            System.Func<object, string> intId_IdGetter = (elemIdInt) => ((int)elemIdInt).ToString();

            return new Dictionary<System.Type, (System.Func<object, ITraversable>, System.Func<object, string>)>
            {
                { typeof(Element), (element_generator, element_IdGetter) },
                { typeof(ElementId), (elementId_generator, elementId_IdGetter) },
                { typeof(int), (intId_generator, intId_IdGetter) },
            };
        }

        internal Element_MEP_Revit GetMEPElement(Element element) => Get(element) as Element_MEP_Revit;
        internal Element_MEP_Revit GetMEPElement(ElementId elementId) => Get(elementId) as Element_MEP_Revit;
        internal Element_MEP_Revit GetMEPElement(int elementId) => Get(elementId) as Element_MEP_Revit;

        internal void Populate(List<Element> elements)
        {
            // The returned wrappers are discarded, so the whole effect comes from calling Get once
            // for each element.
            elements.ForEach(x => GetMEPElement(x));
        }
    }
}
