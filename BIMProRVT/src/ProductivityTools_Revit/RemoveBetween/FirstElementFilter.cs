/*
 * Accepts an element as the first pick of Remove Between only when its form type is not a joint, a
 * flange or a type with zero connector definitions, and at least one of its connectors is
 * connected. AllowReference refuses every reference.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using Elements;
using BradeLia.Revit.ElementDistillation;
using System.Linq;

namespace ProductivityTools_Revit.RemoveBetween
{
    internal class FirstElementFilter : ISelectionFilter
    {
        public FirstElementFilter()
        { }
        public bool AllowElement(Element elem)
        {
            return (!FormTypes.IsJoint(FormTypeCache.GetFormType(elem)))
                && (!FormTypes.IsZeroConnectorDefinitions(FormTypeCache.GetFormType(elem)))
                && (!FormTypes.IsFlange(FormTypeCache.GetFormType(elem)))
                && (elem.GetConnectorsSortedById(true).Any(c => c.IsConnected));
        }


        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }
    }
}
