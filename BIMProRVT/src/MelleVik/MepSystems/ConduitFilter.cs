/*
 * Revit selection filter that limits interactive picking to conduit-system elements, with each
 * kind switched on by its own constructor flag. By default conduits and conduit fittings can be
 * picked and flexible pipes cannot. Its element tests match the ones ConduitConnectable uses to
 * choose its constructor branch.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI.Selection;
using BradeLia.Revit.Extensions;

namespace MelleVik.MepSystems
{
    public class ConduitFilter : ISelectionFilter
    {
        private bool isAllowConduit;
        private bool isAllowConduitFitting;
        private bool isAllowFlexPipe;

        public ConduitFilter(bool isAllowConduit = true, bool isAllowConduitFitting = true, bool isAllowFlexPipe = false)
        {
            this.isAllowConduit = isAllowConduit;
            this.isAllowConduitFitting = isAllowConduitFitting;
            this.isAllowFlexPipe = isAllowFlexPipe;
        }

        /// <summary>
        /// Accepts conduits, conduit fittings (fitting category and FamilyInstance) and flex pipes
        /// in the flex pipe curve category, each only when its flag is set; null and all other
        /// elements are rejected.
        /// </summary>
        public bool AllowElement(Element elem)
        {
            bool allowElement = false;

            if (elem == null)
            {
                allowElement = false;
            }
            else if (this.isAllowConduit && elem is Conduit)
            {
                allowElement = true;
            }
            else if (this.isAllowConduitFitting &&
                     elem.Category != null &&
                     elem.Category.Id.GetValue_Integer().Equals((int)BuiltInCategory.OST_ConduitFitting) &&
                     elem is FamilyInstance)
            {
                allowElement = true;
            }
            else if (this.isAllowFlexPipe && elem is FlexPipe && elem.Category != null &&
                     elem.Category.Id.GetValue_Integer().Equals((int)BuiltInCategory.OST_FlexPipeCurves))
            {
                allowElement = true;
            }

            return allowElement;
        }

        /// <summary>
        /// Always false, so picks by reference, such as faces, edges or points, are never accepted.
        /// </summary>
        public bool AllowReference(Reference refer, XYZ pos)
        {
            return false;
        }
    }
}
