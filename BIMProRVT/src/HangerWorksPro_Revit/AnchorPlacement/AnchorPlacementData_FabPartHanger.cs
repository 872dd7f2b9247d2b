using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ObroLix.HELPERS.Creation;
using HangerWorksPro_Revit.FabPartHangerUpdating;
using BradeLia.Data;

namespace HangerWorksPro_Revit.AnchorPlacement
{
    /// <summary>
    /// The anchors of a set of fabrication hangers, found through each anchor's owner id: anchors
    /// of the ITM rod types, older attachments of other ITM types (to be replaced), and the rods
    /// that have no anchor yet.
    /// </summary>
    internal class AnchorPlacementData_FabPartHanger
    {
        internal List<FabricationPart> Hangers { get; } = new List<FabricationPart>();
        internal List<FamilyInstance> Anchors { get; } = new List<FamilyInstance>();
        internal List<FamilyInstance> LegacyAttachments { get; } = new List<FamilyInstance>();
        internal List<FabPartRod> RodsWithoutAnchors { get; } = new List<FabPartRod>();

        private AnchorPlacementData_FabPartHanger() { }

        /// <summary>
        /// Only fabrication hangers among the elements are read; the view is the one the anchors
        /// are placed from.
        /// </summary>
        internal static AnchorPlacementData_FabPartHanger Create(IEnumerable<Element> elements, AnchorSymbolDataPool anchorSymbolData, View view)
        {
            var data = new AnchorPlacementData_FabPartHanger();
            var hangers = elements?.OfType<FabricationPart>().Where(x => x.IsAHanger()).ToList() ?? new List<FabricationPart>();
            if (hangers.Count == 0 || anchorSymbolData == null)
            {
                return data;
            }
            data.Hangers.AddRange(hangers);

            // Anchors grouped by the id of the hanger that owns them.
            var anchorsByOwner = anchorSymbolData.FilteredElementCollectorAnchorIds
                .Select(x => anchorSymbolData.GetFamilyInstance(x))
                .Where(x => x != null)
                .GroupBy(x => x.get_Parameter(KeyDefs.BradeLia.OwnerId.GUID).GetParameterDisplayValue())
                .ToDictionary(x => x.Key ?? string.Empty, x => x.ToList());

            foreach (FabricationPart hanger in hangers)
            {
                anchorsByOwner.TryGetValue(hanger.Id.ToString(), out List<FamilyInstance> owned);
                owned = owned ?? new List<FamilyInstance>();

                var rodAnchors = owned.Where(x => anchorSymbolData.GetAnchorIndex(x.Id) > 0).ToList();
                data.Anchors.AddRange(rodAnchors);
                data.LegacyAttachments.AddRange(owned.Where(x => anchorSymbolData.GetAnchorIndex(x.Id) == 0));

                // A rod is anchored when an anchor of its one-based index exists.
                var anchoredIndices = new HashSet<int>(rodAnchors.Select(x => anchorSymbolData.GetAnchorIndex(x.Id)));
                data.RodsWithoutAnchors.AddRange((hanger.GetSupports() ?? new List<FabPartRod>())
                    .Where(x => !anchoredIndices.Contains(x.Index + 1)));
            }

            return data;
        }
    }
}
