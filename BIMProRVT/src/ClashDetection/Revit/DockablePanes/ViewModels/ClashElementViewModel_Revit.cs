/*
 * Clash-list row that wraps a Revit element and the link instance it came from. It can be built
 * either from stored ElementInfoModel records or from live Element objects. Both constructors drop
 * objects Revit reports as invalid and fall back to -1 ids. If neither the element nor the link
 * survives, they mark the row Deleted. MatchSearch then looks for the search text in the name,
 * type and both id strings.
 */
using Autodesk.Revit.DB;
using ClashDetection.Revit.DockablePanes.Models;
using ClashDetection.UI.Utils;
using ClashDetection.UI.ViewModels;
using BradeLia.Revit.Extensions;
using System;


namespace ClashDetection.Revit.DockablePanes.ViewModels
{
    public class ClashElementViewModel_Revit : ClashElementViewModel
    {
        /// <summary>
        /// Sentinel id used when no element or link is known. Its string "-1" takes part in
        /// searches too.
        /// </summary>
        static readonly int invalidElementId = -1;

        #region Properties
        public Element Element { get; }
        public int Id { get; }
        public string IdString { get; }

        public RevitLinkInstance LinkInstance { get; }

        public int LinkInstanceId { get; }
        public string LinkInstanceIdString { get; }
        #endregion //Properties

        #region Constructors
        public ClashElementViewModel_Revit(string name, string type, ElementInfoModel elementInfo, ElementInfoModel revitLinkInfo)
            : base(name, type)
        {
            // The Element is nulled when stale, but Id and UniqueId below still come from the info
            // record. The row can therefore keep its ids after the element itself is gone.
            Element = elementInfo?.Element != null && elementInfo.Element.IsValidObject ? elementInfo.Element : null;
            UniqueId = elementInfo?.UniqueId ?? string.Empty;

            Id = elementInfo?.Id ?? invalidElementId;
            IdString = Id.ToString();

            // The link is kept only if the stored element really is a RevitLinkInstance and is
            // still valid.
            LinkInstance = revitLinkInfo?.Element is RevitLinkInstance link && link.IsValidObject ? link : null;
            LinkUniqueId = revitLinkInfo?.UniqueId ?? string.Empty;

            LinkInstanceId = revitLinkInfo?.Id ?? invalidElementId;
            LinkInstanceIdString = LinkInstanceId.ToString();

            // Only the loss of both objects counts as Deleted. A valid link with a missing element
            // keeps its status.
            if (Element == null && LinkInstance == null)
                Status = ClashElementStatus.Deleted;
        }

        public ClashElementViewModel_Revit(string name, string type, Element element, RevitLinkInstance linkInstance)
            : base(name, type)
        {
            Element = element != null && element.IsValidObject ? element : null;
            UniqueId = Element?.UniqueId ?? string.Empty;
            // Here the ids come from the validated objects, so an invalid element yields -1 rather
            // than its old id.
            Id = Element?.Id.GetValue_Integer() ?? invalidElementId;
            IdString = Id.ToString();

            LinkInstance = linkInstance != null && linkInstance.IsValidObject ? linkInstance : null;
            LinkUniqueId = LinkInstance?.UniqueId ?? string.Empty;
            LinkInstanceId = LinkInstance?.Id.GetValue_Integer() ?? invalidElementId;
            LinkInstanceIdString = LinkInstanceId.ToString();

            if (Element == null && LinkInstance == null)
                Status = ClashElementStatus.Deleted;
        }

        #endregion //Constructors

        /// <summary>
        /// Case-insensitive substring match over four fields; searchText must not be null. For
        /// example, "12" matches an element id of 1234 or a link id of 512. A null Name or Type
        /// yields null &gt;= 0, which is false, so the check moves on to the next field.
        /// </summary>
        public override bool MatchSearch(string searchText)
        {
            if (Name?.IndexOf(searchText, StringComparison.OrdinalIgnoreCase) >= 0)
                return true;

            if (Type?.IndexOf(searchText, StringComparison.OrdinalIgnoreCase) >= 0)
                return true;

            if (IdString?.IndexOf(searchText, StringComparison.OrdinalIgnoreCase) >= 0)
                return true;

            return (LinkInstanceIdString?.IndexOf(searchText, StringComparison.OrdinalIgnoreCase) >= 0);
        }
    }
}
