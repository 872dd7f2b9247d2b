/*
 * Wraps a fabrication part in the fabrication hangers category together with its item data set
 * from an ElementDataPool. Instances come only from TryCreate, which returns null unless the
 * element exists, is a FabricationPart of that category and has a data set in the pool. The rods
 * are fetched on first access and then kept.
 */
using Autodesk.Revit.DB;
using BradeLia.Data;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Utilities;
using System;
using System.Collections.Generic;
using ObroLix.HELPERS.Creation;
using BradeLia.Revit.Extensions;
using BradeLia.Revit;

namespace HangerWorksPro_Revit.FabPartHangerUpdating
{
    class FabPartHanger
    {
        internal Autodesk.Revit.DB.FabricationPart Element { get; }
        internal ItemDataSet ItemDataSet { get; }

        /// <summary>
        /// Built in the constructor, so GetSupports runs only when Rods is first read, and only
        /// once per hanger.
        /// </summary>
        private Lazy<List<FabPartRod>> _rods;
        internal List<FabPartRod> Rods => _rods.Value;

        private Lazy<List<FabPartSupportSystem>> _supportSystems;
        internal List<FabPartSupportSystem> SupportSystems => _supportSystems.Value;

        private FabPartHanger() { }

        private FabPartHanger(Autodesk.Revit.DB.FabricationPart hanger, ItemDataSet itemDataSet) : this()
        {
            Element = hanger;
            ItemDataSet = itemDataSet;
            _rods = new Lazy<List<FabPartRod>>(getRods);
        }

        private List<FabPartRod> getRods()
        {
            return Element?.GetSupports();
        }

        internal static FabPartHanger TryCreate(ElementId elementId, ElementDataPool elementDataPool)
        {
            // If the pool is null, or the id matches no element in the document, this yields null
            // and the method returns null instead of throwing.
            var elem = elementDataPool?.doc.GetElement(elementId);
            if(elem is null) { return null; }

            return TryCreate(elem, elementDataPool);
        }

        internal static FabPartHanger TryCreate(Element element, ElementDataPool elementDataPool)
        {
            // Returns null on any of three checks: a null pool, an element that is not a
            // FabricationPart, or a part outside the fabrication hangers category.
            if (elementDataPool is null
                 || !(element is Autodesk.Revit.DB.FabricationPart fabPart)
                 || !ElementIdentification.CategoryEquals(fabPart, BuiltInCategory.OST_FabricationHangers))
            { return null; }

            // A part the pool gives no data set for is rejected, so every hanger created has a
            // non-null ItemDataSet.
            var itemDataSet = elementDataPool.GetElementDataSet(fabPart);
            if (itemDataSet == null) { return null; }

            return new FabPartHanger(fabPart, itemDataSet);
        }
    }
}
