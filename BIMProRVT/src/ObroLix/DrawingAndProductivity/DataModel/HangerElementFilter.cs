/*
 * Restricts interactive Revit element picking to fabrication hanger parts, so the renumbering
 * picker accepts only hangers.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using BradeLia.Revit.Extensions;
using System.Collections.Generic;
using System.Linq;

namespace ObroLix.DrawingAndProductivity.DataModel
{
    class HangerElementFilter : ISelectionFilter
    {
        /// <summary>
        /// Shared by every instance and built on the first call to AllowElement rather than when
        /// the type loads.
        /// </summary>
        static HashSet<BuiltInCategory> _validCategories;
        public bool AllowElement(Element elem)
        {
            if (_validCategories == null)
            {
                _validCategories = new HashSet<BuiltInCategory>(new HashSet<BuiltInCategory>() { BuiltInCategory.OST_FabricationHangers });
            }
            // Elements with no category are rejected before the category id is cast to a
            // BuiltInCategory.
            return elem.Category != null && _validCategories.Contains((BuiltInCategory)elem.Category.Id.GetValue_Integer());
        }

        /// <summary>
        /// References are not filtered here; the element check alone decides what can be picked.
        /// </summary>
        public bool AllowReference(Reference reference, XYZ position)
        {
            return true;
        }
    }
}
