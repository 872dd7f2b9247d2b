/*
 * Accepts DirectShape hangers and checks them for link snapping, an optional document limit and an
 * optional hanger-type restriction. One shared instance is reused. GetInstance resets its link and
 * limit settings on every call, so callers set AllowLinkedModels or LimitedBy after they get it,
 * and any earlier holder sees the new settings. MepAndHangerFilter builds on CheckHanger and
 * GetDocumentInfo.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;

namespace DirectShapeControl.Utils.Filters;

internal class HangerFilter : ISelectionFilter
{
    protected HangerAssignmentTypes hangerSelectionType;
    protected bool isSelectionRestricted;

    private static HangerFilter _instance;

    public bool AllowLinkedModels { get; set; }
    internal HangerDocumentInfo LimitedBy { get; set; }


    protected HangerFilter()
    {
    }

    public static HangerFilter GetInstance(bool isSelectionRestricted = false, HangerAssignmentTypes hangerAssignmentTypes = HangerAssignmentTypes.MUlTIPLE)
    {
        if (_instance == null)
        {
            _instance =
                new HangerFilter();
        }

        _instance.AllowLinkedModels = false;
        _instance.LimitedBy = null;
        _instance.hangerSelectionType = hangerAssignmentTypes;
        _instance.isSelectionRestricted = isSelectionRestricted;
        return _instance;
    }

    public virtual bool AllowElement(Element element)
    {
        // Only elements with a category reach the hanger checks. AllowReference accepts every
        // reference, so this method is the whole test.
        return element.Category != null && IsDirectShapeHanger(element);
    }

    public virtual bool AllowReference(Reference refer, XYZ point)
    {
        return true;
    }

    internal bool IsDirectShapeHanger(Element element)
    {
        DirectShape hanger = element as DirectShape;
        return hanger != null && HangerUtils.IsHanger(hanger) && CheckHanger(hanger);
    }

    internal bool CheckHanger(DirectShape hanger)
    {
        HangerSettings hangerProp = HangerParametersUtils.GetHangerProperties(hanger);
        // The checks run in order and the first failure rejects: link snapping, then LimitedBy,
        // then the type restriction.
        if (hangerProp.IsLinkedModelSnapped && !AllowLinkedModels)
        {
            return false;
        }

        if (LimitedBy != null)
        {
            // With a limit set, a linked hanger must be snapped to that exact link instance,
            // matched by UniqueId. A host hanger is rejected when the limit describes a linked
            // model.
            if (hangerProp.IsLinkedModelSnapped && hangerProp.LinkedModel != LimitedBy.LinkInstance?.UniqueId)
            {
                return false;
            }
            if (!hangerProp.IsLinkedModelSnapped && LimitedBy.IsLinked)
            {
                return false;
            }
        }


        if (!isSelectionRestricted)
        {
            return true;
        }

        // SINGLE accepts mono and wire-based hangers; any other type accepts only multi-hanger
        // settings.
        if (hangerSelectionType == HangerAssignmentTypes.SINGLE)
        {
            return hangerProp is MonoHangerSettings || hangerProp is IWireBased;
        }

        return hangerProp is IMultiHangerSettings;
    }

    protected HangerDocumentInfo GetDocumentInfo(Document document)
    {
        // When no limit is set, this falls back to describing the element's own document.
        return LimitedBy ?? new HangerDocumentInfo(document);
    }

}
