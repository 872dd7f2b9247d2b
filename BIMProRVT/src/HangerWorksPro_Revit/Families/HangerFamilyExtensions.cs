/*
 * Finds hanger elements of two kinds: fabrication parts in the fabrication hangers category, and
 * generic-model instances of the hanger families listed by GetHWPro_HangerContent. It searches
 * either the whole document or only a given set of ids. Family instances are matched by a
 * FamilyInstanceFilter on each family's symbol id. Families whose symbol is null are skipped, and
 * invalid ids are dropped.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using BradeLia;
using BradeLia.Revit.Families;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.ElementDistillation;

namespace HangerWorksPro_Revit.Families
{
    static class HangerFamilyExtensions
    {
        /// <summary>
        /// New content objects are built on each call. The list order, strut then clevis, sets the
        /// order of the family ids in the results.
        /// </summary>
        internal static List<RevitContent_Base> GetHWPro_HangerContent(this Document doc)
        {
            return new List<RevitContent_Base>
            {
                new MB_StrutHanger(doc),
                new MB_ClevisHanger(doc)
            };
        }

        internal static List<Autodesk.Revit.DB.FamilyInstance> GetHWPro_FamilyHangerInstances(this Document doc,
            ICollection<Autodesk.Revit.DB.ElementId> selectedIds)
        {
            // The FamilyInstanceFilter passes only instances of the symbol, so the as-cast gives
            // FamilyInstance objects.
            return getFamilyHangerIds(doc, () => new FilteredElementCollector(doc, selectedIds)).Select(x => doc.GetElement(x) as Autodesk.Revit.DB.FamilyInstance).ToList();
        }
        internal static List<Autodesk.Revit.DB.FamilyInstance> GetHWPro_FamilyHangerInstances<T>(this Document doc,
            ICollection<Autodesk.Revit.DB.ElementId> selectedIds) where T : RevitContent_Base
        {
            // Matches the exact runtime type, so T must be a type in the content list; for
            // example, MB_Anchor is not in it, so it gives an empty list.
            var item = doc.GetHWPro_HangerContent().FirstOrDefault(x => x.GetType() == typeof(T));
            if (item?.FamilySymbol == null) return new List<Autodesk.Revit.DB.FamilyInstance>();
            var fiFilter = new FamilyInstanceFilter(doc, item.FamilySymbol.Id);
            // Passing selectedIds limits the search to those elements.
            return new FilteredElementCollector(doc, selectedIds)
                .OfCategory(BuiltInCategory.OST_GenericModel)
                .WherePasses(fiFilter)
                .ToElementIds()
                .Where(x => x.IsValid()).Select(x => doc.GetElement(x) as Autodesk.Revit.DB.FamilyInstance).ToList();
        }

        /// <summary>
        /// Fabrication hanger ids come first in the result, followed by the family hanger ids.
        /// </summary>
        internal static List<Autodesk.Revit.DB.ElementId> GetHangerInstanceIds(this Document doc, ICollection<Autodesk.Revit.DB.ElementId> selectedIds)
        {
            var returnVal = new FilteredElementCollector(doc, selectedIds)
                .OfCategory(BuiltInCategory.OST_FabricationHangers)
                .ToElementIds()
                .Where(x => x.IsValid()).ToList();

            // Each family needs a new collector because a FilteredElementCollector keeps every
            // filter applied to it. Reusing one would combine the symbol filters of both families,
            // and the second family would match nothing.
            returnVal.AddRange(getFamilyHangerIds(doc, () => new FilteredElementCollector(doc, selectedIds)));

            return returnVal;
        }

        internal static List<Autodesk.Revit.DB.ElementId> GetHangerInstanceIds(this Document doc)
        {
            var returnVal = new FilteredElementCollector(doc)
                .OfCategory(BuiltInCategory.OST_FabricationHangers)
                .ToElementIds()
                .Where(x => x.IsValid()).ToList();
            // Same as the overload above, but it searches the whole document instead of a set of
            // ids.
            returnVal.AddRange(getFamilyHangerIds(doc, () => new FilteredElementCollector(doc)));
            return returnVal;
        }

        /// <summary>
        /// Ids of the generic-model instances of each hanger family in GetHWPro_HangerContent, in
        /// that order, each family searched with a new collector from newCollector. A hanger
        /// family whose symbol is null, for example when the family is not loaded, is skipped, as
        /// in the generic overload above.
        /// </summary>
        private static IEnumerable<ElementId> getFamilyHangerIds(Document doc, System.Func<FilteredElementCollector> newCollector)
        {
            foreach (var item in doc.GetHWPro_HangerContent())
            {
                if (item.FamilySymbol == null) continue;
                var fiFilter = new FamilyInstanceFilter(doc, item.FamilySymbol.Id);
                // Ids are produced only as the caller enumerates them; AddRange enumerates them
                // all at once.
                foreach (var id in newCollector()
                    .OfCategory(BuiltInCategory.OST_GenericModel)
                    .WherePasses(fiFilter)
                    .ToElementIds()
                    .Where(x => x.IsValid()))
                {
                    yield return id;
                }
            }
        }
    }
}
