/*
 * Decides, during a Revit pick, which elements may be selected as ductwork. Ducts pass on the duct
 * flag, and family instances in the duct fitting category pass on the fitting flag. HVAC
 * fabrication parts other than hangers pass on one flag or the other, depending on whether they
 * are straights. References are never accepted.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI.Selection;
using BradeLia.Revit.Extensions;

namespace MelleVik.MepSystems
{
    /// <summary>
    /// Selection filter for ductwork: ducts, duct fittings and HVAC fabrication parts, each kind
    /// allowed by its own flag.
    /// </summary>
    public class DuctFilter : ISelectionFilter
    {
        /// <summary>
        /// Both flags default to true, so a filter built without arguments accepts all three kinds.
        /// </summary>
        private bool isAllowDuct;
        private bool isAllowDuctFitting;

        //----------------------------------------------------------------------

        public DuctFilter(bool isAllowDuct = true, bool isAllowDuctFitting = true)
        {
            this.isAllowDuct = isAllowDuct;
            this.isAllowDuctFitting = isAllowDuctFitting;
        }

        //----------------------------------------------------------------------

        public bool AllowElement(Element elem)
        {
            // Stays false for null and for any element no branch matches, such as pipes or
            // fabrication hangers.
            bool isAllowed = false;

            if (elem == null)
            {
                isAllowed = false;
            }
            else if (isAllowDuct && elem is Duct)
            {
                isAllowed = true;
            }
            else if (isAllowDuctFitting && elem.Category != null &&
                elem.Category.Id.GetValue_Integer().Equals((int)BuiltInCategory.OST_DuctFitting) && elem is FamilyInstance)
            {
                isAllowed = true;
            }
            else if (elem is FabricationPart fab && fab.DomainType.Equals(ConnectorDomainType.Hvac) && !fab.IsAHanger())
            {
                // Straights count as ducts and every other HVAC part as a fitting.
                isAllowed = fab.IsAStraight() ? isAllowDuct : isAllowDuctFitting;
            }

            return isAllowed;
        }

        /// <summary>
        /// Rejecting every reference means picks of faces, edges or points never succeed through
        /// this filter.
        /// </summary>
        public bool AllowReference(Reference refer, XYZ pos)
        {
            return false;
        }
    }
}
