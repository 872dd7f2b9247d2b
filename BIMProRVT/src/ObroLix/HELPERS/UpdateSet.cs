/*
 * Splits a batch of item data into element sets and, for each set, picks out the elements that
 * belong to a given data component. The base constructor casts every item to an Element. Each
 * subclass then chooses the grouping: one set per element, hanger sets built by a factory, or one
 * set per assembly instance. Callers pass each set returned by SplitIntoElementSets to
 * GetElementsByComponent, which casts it back to the set type its subclass produces.
 */
using BradeLia.Data;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using BradeLia.Revit.ElementSets;
using ObroLix.Hangers.DataModel;
using ObroLix.Spools;
using ObroLix.HELPERS.Creation;

namespace ObroLix.HELPERS
{
    internal abstract class UpdateSet
    {
        //interface
        internal abstract List<IElementSet> SplitIntoElementSets();

        internal abstract List<Element> GetElementsByComponent(IElementSet elementSet, DataComponent component);

        private protected List<Element> Elements { get; }

        private protected List<ItemDataSet> ItemDataSets { get; }

        internal UpdateSet(List<ItemDataSet> itemDataSets) 
        {
            ItemDataSets = itemDataSets;
            // Items that are not Elements become null entries, so the list keeps the length and
            // order of ItemDataSets.
            Elements = ItemDataSets.Select(x => x.Item as Element).ToList();
        }
    }
    
    internal class UpdateSet_Self : UpdateSet
    {
        internal override List<IElementSet> SplitIntoElementSets()
        {
            return Elements.Select(x => new SelfElementSet(x)).OfType<IElementSet>().ToList();
        }

        internal override List<Element> GetElementsByComponent(IElementSet elementSet, DataComponent component)
        {
            // The component is ignored: every component maps to the set's whole related list,
            // returned as a new list.
            return elementSet.RelatedElements.ToList();
        }

        public UpdateSet_Self(List<ItemDataSet> itemDataSets) : base(itemDataSets) { }
    }
    
    internal class UpdateSet_Hanger : UpdateSet
    {
        private HangerSetFactory hangerFactory;

        internal override List<IElementSet> SplitIntoElementSets()
        {
            // The factory is null when the constructor saw no elements, and this returns an empty
            // list in that case.
            if (hangerFactory is null)return new List<IElementSet>();
            return hangerFactory.GetHangerSets().OfType<IElementSet>().ToList();
        }

        internal override List<Element> GetElementsByComponent(IElementSet elementSet, DataComponent component)
        {
            // Expects a HangerSet from SplitIntoElementSets; any component not listed below gives
            // an empty list.
            var hangerSet = elementSet as BradeLia.Revit.ElementSets.HangerSet;
            switch(component)
            {
                case DataComponent.Hanger: return new List<Element>() { hangerSet.Hanger };
                case DataComponent.HangerAttachments: return hangerSet.AttachmentElements.ToList();
                case DataComponent.FieldPoints: return hangerSet.FieldPointElements.ToList();
                case DataComponent.SupportedStraights: return hangerSet.SupportedStraightElements.ToList();
                default: return new List<Element>();
            }
        }

        internal UpdateSet_Hanger(List<ItemDataSet> itemDataSets) : base(itemDataSets)
        {
            if (Elements.Count < 1) return;
            // The factory gets every element plus the active view of the first element's document;
            // the view is null if that element or its document is null.
            hangerFactory = new HangerSetFactory(Elements, Elements.FirstOrDefault()?.Document?.ActiveView);
        }
    }
    
    internal class UpdateSet_Assembly : UpdateSet
    {
        private ElementDataPool pool;

        internal override List<IElementSet> SplitIntoElementSets()
        {
            // An empty batch, or a first element with no document, gives no sets.
            var doc = Elements.FirstOrDefault()?.Document;
            if (doc == null) return new List<IElementSet>();
            BIMProElementPool _elementPool = new BIMProElementPool(doc, (List<Element>)null);
            // Only assembly instances become sets, and they all share the one element pool built
            // above.
            return Elements.Where(x => x is AssemblyInstance)
                .Select(x => new AssemblyElementSet(x as AssemblyInstance, _elementPool))
                .OfType<IElementSet>()
                .ToList();
        }

        internal override List<Element> GetElementsByComponent(IElementSet elementSet, DataComponent component)
        {
            var spool = elementSet as AssemblyElementSet;
            switch (component)
            {
                case DataComponent.Assembly: return new List<Element>() { spool.Assembly };
                // Null members of the assembly are skipped before their Element is read.
                case DataComponent.AssemblyElements: return spool.Elements.Where(x => x != null).Select(x => x.Element).ToList();
                default: return new List<Element>();
            }
        }

        internal UpdateSet_Assembly(List<ItemDataSet> itemDataSets, ElementDataPool pool) : base(itemDataSets)
        {
            if (Elements.Count < 1) return;
            this.pool = pool;
        }
    }
}
