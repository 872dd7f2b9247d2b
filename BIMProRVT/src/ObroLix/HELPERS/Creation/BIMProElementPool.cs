using Autodesk.Revit.DB;
using System.Collections.Generic;
using BradeLia.Revit.Utilities;
using BradeLia.Data;
using Autodesk.Revit.DB.Mechanical;
using System;
using Creation;

namespace ObroLix.HELPERS.Creation
{
	/// <summary>
	/// Creates traversable elements from an ElementId, an Element, an integer id or a text key,
	/// each type having its own generator and id getter.
	/// </summary>
	internal class BIMProElementPool : ObjectPool<ITraversable>
	{
		internal ElementDataPool ElementDataPool { get; private set; }
		internal Document Doc { get; private set; }

		public BIMProElementPool(Document doc, ElementDataPool.Include includes, List<Element> elements = null)
			: this(doc, new ElementDataPool(doc, includes, elements)) { }

		public BIMProElementPool(Document doc, List<Element> elements = null)
			: this(doc, new ElementDataPool(doc, elements)) { }


		public BIMProElementPool(Document doc, ElementDataPool elementDataPool)
		{
			this.Doc = doc;
			this._objectGeneratorIdGetters = getPoolGeneratorIdGetters(this.Doc);
			this.ElementDataPool = elementDataPool;
		}

		/// <summary>
		/// Returns a map of Types that will serve as the keys for objects that will be added to the ObjectPool
		/// and the associated generator and Id getter to be called when creating new instances of that object,
		/// or finding an existing instance within the pool.
		/// </summary>
		private Dictionary<Type, (Func<object, ITraversable> gen, Func<object, string> id)> getPoolGeneratorIdGetters(Document doc)
		{
			return new Dictionary<Type, (Func<object, ITraversable> gen, Func<object, string> id)>
			{
				{ typeof(ElementId),	(og => BIMProElement_Revit.Create(doc.GetElement(og as ElementId), this),	ig => (ig as ElementId)?.ToString()) },
				{ typeof(Element),		(og => BIMProElement_Revit.Create(og as Element, this),						ig => (ig as Element)?.Id?.ToString()) },
				{ typeof(int),			(og => BIMProElement_Revit.Create(doc.GetElement(ElementIdUtils.New((int)og)), this),	ig => ((int)ig).ToString()) },
				{ typeof(string),		(og => BIMProElement_Revit.Create(doc.GetElement((string)og), this),		ig => (string)ig) }
			};
		}
	}
}
