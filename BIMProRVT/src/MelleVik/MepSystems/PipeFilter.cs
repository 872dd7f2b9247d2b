/*
 * Decides which elements a Revit pick may select. It accepts piping elements in two groups, each
 * switched by a constructor flag. Straight segments, meaning Pipe objects and straight piping
 * fabrication parts, are allowed by the pipe flag. Fittings, meaning pipe-fitting family instances
 * and non-straight, non-hanger piping fabrication parts, are allowed by the fitting flag.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI.Selection;
using BradeLia.Revit.Extensions;

namespace MelleVik.MepSystems
{
    public class PipeFilter : ISelectionFilter
    {
        /// <summary>
        /// Both flags default to true; with both set to false, AllowElement rejects every element.
        /// </summary>
        private bool isAllowPipe;
        private bool isAllowPipeFitting;

        //----------------------------------------------------------------------

        public PipeFilter(bool isAllowPiping = true, bool isAllowPipingFitting = true)
        {
            isAllowPipe = isAllowPiping;
            isAllowPipeFitting = isAllowPipingFitting;
        }

        //----------------------------------------------------------------------

        public bool AllowElement(Element elem)
        {
            bool isAllowed = false;

            if (elem == null)
            {
                // Null is rejected before any member of the element is read.
                isAllowed = false;
            }
            else
            {
                // Pipes count as straight segments and are governed by the pipe flag alone.
                if (isAllowPipe && elem is Pipe)
                {
                    isAllowed = true;
                }
                else if (isAllowPipeFitting && elem.Category != null &&
                    elem.Category.Id.GetValue_Integer().Equals((int)BuiltInCategory.OST_PipeFitting) && elem is FamilyInstance)
                {
                    isAllowed = true;
                }
                else
                {
                    // An element that is neither a Pipe nor a pipe-fitting family instance is
                    // tried as a fabrication part; any other type stays rejected.
                    FabricationPart fab = elem as FabricationPart;
                    if (fab != null)
                    {
                        if ((isAllowPipe) && (fab.DomainType.Equals(ConnectorDomainType.Piping)) && (fab.IsAStraight()))
                        {
                            isAllowed = true;
                        }
                        // Straight piping fabrication parts are governed by the pipe flag above alone.
                        // Hangers are excluded from the fitting path.
                        if (isAllowPipeFitting && !fab.IsAHanger() && !fab.IsAStraight())
                        {
                            // Non-straight fabrication parts outside the piping domain are
                            // rejected even when fittings are allowed.
                            if ((fab.DomainType.Equals(ConnectorDomainType.Piping)))
                            {
                                isAllowed = true;
                            }
                        }

                    }
                }
            }

            return isAllowed;
        }

        /// <summary>
        /// References are never accepted, so picking works on whole elements only.
        /// </summary>
        public bool AllowReference(Reference refer, XYZ pos)
        {
            return false;
        }
    }
}
