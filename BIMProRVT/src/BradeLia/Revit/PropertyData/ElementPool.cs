/*
 * Wraps Revit elements in ElementData objects, each pairing an element with its own
 * ElementPropertyPool, and pools them through IObjectPool. The constructor stores the document,
 * builds a table of factories and id-string functions keyed by input type, and then fills the pool
 * from an optional element list. Populate and the GetElementData overloads all pass through Get,
 * which accepts an Element, an ElementId or an integer id value.
 */
using Autodesk.Revit.DB;

using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Net.Utilities;

using BradeLia.Revit.Utilities;


using System.Collections.Generic;
using System.Linq;

namespace BradeLia.Revit.PropertyData
{
	internal class ElementData
	{
		internal Element Element { get; }
		internal ElementPropertyPool PropertyPool { get; }

		public ElementData(Element element)
		{
			Element = element;
			PropertyPool = new ElementPropertyPool(element);
		}

		internal ElementProperty GetProperty(PropertyDefinitions.IElementPropertyDefinition propDef)
		{
			return this.PropertyPool.GetProperty(propDef);
		}

		internal IEnumerable<ElementProperty> GetProperties(IEnumerable<PropertyDefinitions.IElementPropertyDefinition> propDefs)
		{
			// AsList materializes the definitions, but Select stays lazy, so each enumeration of
			// the result asks the pool again for every definition.
			return propDefs.AsList().Select(x => this.PropertyPool.GetProperty(x));
		}
	}

	class ElementPool : Creation.IObjectPool<ElementData>
	{
		internal Document Doc { get; }

		internal ElementPool(Document doc, IEnumerable<Element> elements = null)
		{
			Doc = doc;

			// The factory table is filled before Populate, whose elements all go through Get.
			initialize();

			if (elements != null)
			{
				Populate(elements.AsList());
			}
		}

		void initialize()
		{
			var o__ElementData = new System.Func<object, ElementData>(elem => new ElementData(elem as Element));
			// Element and ElementId inputs both end in ElementId.ToString, so an element and its
			// id produce the same id text.
			var o__string = new System.Func<object, string>(elem => (elem as Element).Id.ToString());

			var e__ElementData = new System.Func<object, ElementData>(elemId => new ElementData(Doc.GetElement(elemId as ElementId)));
			var e__string = new System.Func<object, string>(elemId => (elemId as ElementId).ToString());

			// The boxed value must be an int; the id is rebuilt with ElementIdUtils.New and then
			// resolved in Doc.
			var i__ElementData = new System.Func<object, ElementData>(elemIdInt => new ElementData(Doc.GetElement(ElementIdUtils.New((int)elemIdInt))));
			var i__string = new System.Func<object, string>(elemIdInt => ((int)elemIdInt).ToString());

			this._objectGeneratorIdGetters = new Dictionary<System.Type, System.ValueTuple<System.Func<object, ElementData>, System.Func<object, string>>>()
			{
				{ typeof(Element), (o__ElementData, o__string) },
				{ typeof(ElementId), (e__ElementData, e__string) },
				{ typeof(int), (i__ElementData, i__string) }
			};
		}

		internal void Populate(List<Element> elements) => elements.ForEach(x => GetElementData(x));
		internal void Populate(List<ElementId> elementIds) => elementIds.ForEach(x => GetElementData(x));

		internal List<ElementData> GetElementDatas(List<Element> elements) => elements.Select(x => GetElementData(x)).ToList();
		internal ElementData GetElementData(Element element) => Get(element);
		internal ElementData GetElementData(ElementId elementId) => Get(elementId);
		internal ElementData GetElementData(int elementIdIntegerValue) => Get(elementIdIntegerValue);

	}
}
