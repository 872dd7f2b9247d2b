/*
 * Lets a Revit pick accept only elements whose cached form type is not an accessory, and refuses
 * every reference pick such as a face or edge.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace JALLEVIO.Commands.DrawingAndProductivity
{
    internal class FixConnectionsSelectionFilter : ISelectionFilter
    {
        public FixConnectionsSelectionFilter() { }

        public bool AllowElement(Element elem)
        {
            return !Elements.FormTypes.IsAccessory(
                ProductivityTools_Revit.FormTypeCache.GetFormType(elem));
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }
    }
}
