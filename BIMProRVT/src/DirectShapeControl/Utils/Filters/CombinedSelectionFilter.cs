/*
 * Lets a pick through only when both wrapped selection filters allow it.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace DirectShapeControl.Utils.Filters;

internal class CombinedSelectionFilter : ISelectionFilter
{
    ISelectionFilter _filter1;
    ISelectionFilter _filter2;


    public CombinedSelectionFilter(ISelectionFilter filter1, ISelectionFilter filter2)
    {
        _filter1 = filter1;
        _filter2 = filter2;
    }

    public bool AllowElement(Element elem)
    {
        // This is a short-circuit AND: _filter2 is asked first, and _filter1 is not called when
        // _filter2 rejects.
        return _filter2.AllowElement(elem) && _filter1.AllowElement(elem);

    }

    public bool AllowReference(Reference reference, XYZ position)
    {
        return _filter2.AllowReference(reference, position) && _filter1.AllowReference(reference, position);
    }
}
