/*
 * Selection filter for interactive picking that accepts cable tray segments and cable tray
 * fittings, each kind switched on or off through the constructor. Fittings must be FamilyInstances
 * in the cable tray fitting category, and null elements are rejected.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI.Selection;
using BradeLia.Revit.Extensions;

namespace MelleVik.MepSystems
{
    public class CableTrayFilter : ISelectionFilter
    {
        private bool isAllowCableTray;
        private bool isAllowCableTrayFitting;

        /// <summary>
        /// Both kinds are allowed by default.
        /// </summary>
        public CableTrayFilter(bool isAllowCableTray = true, bool isAllowCableTrayFitting = true)
        {
            this.isAllowCableTray = isAllowCableTray;
            this.isAllowCableTrayFitting = isAllowCableTrayFitting;
        }

        public bool AllowElement(Autodesk.Revit.DB.Element elem)
        {
            bool isAllowed = false;

            if (elem == null)
            {
                isAllowed = false;
            }
            else if (isAllowCableTray && elem is CableTray)
            {
                isAllowed = true;
            }
            else if (isAllowCableTrayFitting && elem.Category != null)
            {
                if (elem.Category.Id.GetValue_Integer().Equals((int)BuiltInCategory.OST_CableTrayFitting) && elem is FamilyInstance)
                {
                    isAllowed = true;
                }
            }

            return isAllowed;
        }

        /// <summary>
        /// Always rejects references, so only whole elements can be picked, never faces or edges.
        /// </summary>
        public bool AllowReference(Reference refer, XYZ pos)
        {
            return false;
        }
    }
}
