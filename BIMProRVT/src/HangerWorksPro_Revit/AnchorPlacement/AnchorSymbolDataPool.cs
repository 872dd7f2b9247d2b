using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using HangerWorksPro_Revit.Families;
using BradeLia.Revit.Families;

namespace HangerWorksPro_Revit.AnchorPlacement
{
    /// <summary>
    /// The anchor family symbols of a document and the ids of their placed instances, read once
    /// when the pool is built. ITM anchors are the MB_ItmSupportSystem types "Anchor1" (first rod)
    /// and "Anchor2" (later rods); the MB_Anchor types are the anchors nested in family hangers.
    /// </summary>
    internal class AnchorSymbolDataPool
    {
        private Document Doc { get; }

        internal FamilySymbol ItmAnchorFamilySymbol1 { get; }
        internal FamilySymbol ItmAnchorFamilySymbol2 { get; }

        /// <summary>
        /// Every placed ITM anchor, of any MB_ItmSupportSystem type.
        /// </summary>
        internal ICollection<ElementId> FilteredElementCollectorAnchorIds { get; }

        internal HashSet<ElementId> AnchorsOnSingleRodHangers { get; }
        internal HashSet<ElementId> AnchorsOnRod1 { get; }
        internal HashSet<ElementId> AnchorsOnRod2 { get; }

        private HashSet<ElementId> AnchorsOnItmRod1 { get; }
        private HashSet<ElementId> AnchorsOnItmRod2 { get; }

        internal AnchorSymbolDataPool(Document doc)
        {
            Doc = doc;
            ItmAnchorFamilySymbol1 = new MB_ItmSupportSystem1(doc).FamilySymbol;
            ItmAnchorFamilySymbol2 = new MB_ItmSupportSystem2(doc).FamilySymbol;

            var itmFamilyName = new MB_ItmSupportSystem(doc).FilePath?.Name;
            FilteredElementCollectorAnchorIds = getInstanceIds(x => x.Symbol?.FamilyName == System.IO.Path.GetFileNameWithoutExtension(itmFamilyName ?? string.Empty)).ToList();
            AnchorsOnItmRod1 = getInstanceIds(x => ItmAnchorFamilySymbol1 != null && x.Symbol?.Id == ItmAnchorFamilySymbol1.Id);
            AnchorsOnItmRod2 = getInstanceIds(x => ItmAnchorFamilySymbol2 != null && x.Symbol?.Id == ItmAnchorFamilySymbol2.Id);

            AnchorsOnSingleRodHangers = getInstanceIds(new MB_Anchor(doc));
            AnchorsOnRod1 = getInstanceIds(new MB_Anchor1(doc));
            AnchorsOnRod2 = getInstanceIds(new MB_Anchor2(doc));
        }

        private HashSet<ElementId> getInstanceIds(RevitContent_Base content)
        {
            FamilySymbol symbol = content.FamilySymbol;
            return symbol == null ? new HashSet<ElementId>() : getInstanceIds(x => x.Symbol?.Id == symbol.Id);
        }

        private HashSet<ElementId> getInstanceIds(System.Func<FamilyInstance, bool> predicate)
        {
            if (Doc == null)
            {
                return new HashSet<ElementId>();
            }

            return new HashSet<ElementId>(new FilteredElementCollector(Doc)
                .OfClass(typeof(FamilyInstance))
                .OfType<FamilyInstance>()
                .Where(predicate)
                .Select(x => x.Id));
        }

        internal bool IsExistingAnchor(ElementId id)
        {
            return FilteredElementCollectorAnchorIds.Contains(id)
                || AnchorsOnSingleRodHangers.Contains(id)
                || AnchorsOnRod1.Contains(id)
                || AnchorsOnRod2.Contains(id);
        }

        internal FamilyInstance GetFamilyInstance(ElementId id)
        {
            return Doc?.GetElement(id) as FamilyInstance;
        }

        /// <summary>
        /// One-based rod index of an ITM anchor: 1 for the first rod's type, 2 for the later rods'
        /// type, 0 for any other element.
        /// </summary>
        internal int GetAnchorIndex(ElementId id)
        {
            if (AnchorsOnItmRod1.Contains(id)) return 1;
            if (AnchorsOnItmRod2.Contains(id)) return 2;
            return 0;
        }
    }
}
