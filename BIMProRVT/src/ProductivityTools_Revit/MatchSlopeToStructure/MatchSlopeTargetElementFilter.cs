/*
 * Accepts a whole element only when the MEP filter for any system shape accepts it,
 * GetLocationCurveLine returns a line for it, and it is not pinned. AllowReference returns false
 * for every reference.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using Galrinix;
using Galrinix.Revit.Filters;
using BradeLia.Revit.ElementDistillation;

namespace ProductivityTools_Revit.MatchSlopeToStructure
{
    internal class MatchSlopeTargetElementFilter : ISelectionFilter
    {
        public MatchSlopeTargetElementFilter()
        {
        }

        public bool AllowElement(Element elem)
        {
            return MepFilter.GetInstance(MepSystemShape.ANY).AllowElement(elem)
                && elem.GetLocationCurveLine() != null
                && !elem.Pinned;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }
    }
}
