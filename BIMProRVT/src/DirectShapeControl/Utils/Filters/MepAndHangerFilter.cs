/*
 * Extends the hanger filter to also accept fabrication MEP elements that already carry an aligned
 * hanger, and can check that hanger against the inherited restrictions. It keeps its own shared
 * instance, separate from HangerFilter's, and each GetInstance call resets it. AllowElement
 * decides by element. AllowReference checks the picked reference again through CheckMep and
 * resolves link references into the link document.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;
using Galrinix;
using BradeLia.Revit.Application;
using System.Linq;
using Galrinix.Revit.Filters;

namespace DirectShapeControl.Utils.Filters;

internal class MepAndHangerFilter : HangerFilter
{
    private bool isOnlyHangers;

    private static MepAndHangerFilter _instance;

    private MepAndHangerFilter() : base()
    {
    }

    public static MepAndHangerFilter GetInstance(bool isSelectionRestricted = false, bool isOnlyHangers = false, HangerAssignmentTypes hangerAssignmentTypes = HangerAssignmentTypes.MUlTIPLE)
    {
        if (_instance == null)
        {
            _instance =
                new MepAndHangerFilter();
        }
        _instance.AllowLinkedModels = false;
        _instance.LimitedBy = null;
        _instance.isSelectionRestricted = isSelectionRestricted;
        _instance.isOnlyHangers = isOnlyHangers;
        _instance.hangerSelectionType = hangerAssignmentTypes;
        return _instance;
    }

    public override bool AllowElement(Element element)
    {
        // A link instance is accepted outright only when AllowLinkedModels is set. Otherwise it
        // goes through the same hanger or MEP tests as any other element.
        if (element is not RevitLinkInstance || AllowLinkedModels == false)
        {
            if (isOnlyHangers)
            {
                return (base.AllowElement(element));
            }
            else
            {
                return ((base.AllowElement(element)) || IsFabrication(GetDocumentInfo(element.Document), element));
            }
        }
        return true;
    }

    public override bool AllowReference(Reference refer, XYZ point)
    {
        // The base AllowReference always returns true, so the result comes from CheckMep alone.
        return base.AllowReference(refer, point) && CheckMep(refer);
    }


    internal bool IsFabrication(HangerDocumentInfo documentInfo, Element element)
    { 
        if(element.Category is null)
        {
            return false;
        }

        var filter = MepFilter.GetInstance(MepSystemShape.ANY);
        // The MEP filter's limit follows this filter's LimitedBy, or is null when no limit is set.
        filter.LimitedBy = LimitedBy?.MepDocument;
        return (filter.AllowElement(element) &&
        CheckMep(documentInfo, element));
    }

    internal bool CheckMep(Reference reference)
    {
        var hangerDoc = RevitRunTime.UiApp?.ActiveUIDocument?.Document;
        var elem = hangerDoc?.GetElement(reference);

        if (elem is RevitLinkInstance rli && reference.LinkedElementId != null)
        {
            Document linkDoc = rli.GetLinkDocument();
            Element linkedElem = linkDoc.GetElement(reference.LinkedElementId);
            var documentInfo = new HangerDocumentInfo(hangerDoc, linkDoc, rli);
            return IsFabrication(documentInfo, linkedElem);
        }
        return CheckMep(GetDocumentInfo(elem.Document), elem);
    }

    internal bool CheckMep(HangerDocumentInfo documentInfo, Element mep)
    {
        // Aligned hanger ids are looked up in the hanger document, and ids that are no longer
        // found are dropped. If no hanger is left, the element is rejected. Example: ids [a, b]
        // with a deleted leave [b].
        var hangers = HangerParametersUtils.GetAlignedProperties(mep, documentInfo).AlignedDirectShapesUniqueId.Select(id => documentInfo.HangerDocument.GetElement(id) as DirectShape)
            .Where(ds => ds is not null)
            .ToList();
        if (!hangers.Any())
        {
            return false;
        }

        if (!isSelectionRestricted)
        {
            return true;
        }

        // Under a restriction, only the first remaining hanger is checked.
        var hanger = hangers.First();
        return hanger is not null && CheckHanger(hanger);
    }


}
