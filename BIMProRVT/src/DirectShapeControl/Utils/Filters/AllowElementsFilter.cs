/*
 * Selection filter that accepts elements whose ids are in a supplied list plus any link instance,
 * and references whose linked element id is in that list.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using System.Collections.Generic;
using System.Linq;

namespace DirectShapeControl.Utils.Filters
{
    class AllowElementsFilter : ISelectionFilter
    {
        protected List<ElementId> ids;

        private static AllowElementsFilter _instance;

        protected AllowElementsFilter() { }

        public static AllowElementsFilter GetInstance(List<ElementId> ids)
        {
            // One shared instance: each call replaces its id list, so a filter obtained earlier
            // now uses the newest list.
            if (_instance == null) _instance = new AllowElementsFilter();
            _instance.ids = ids;
            return _instance;
        }

        public virtual bool AllowElement(Element element)
        {
            return element is RevitLinkInstance || ids.Any(x => x == element.Id);
        }

        public virtual bool AllowReference(Reference refer, XYZ point)
        {
            return ids.Any(x => x == refer.LinkedElementId);
        }
    }
}
