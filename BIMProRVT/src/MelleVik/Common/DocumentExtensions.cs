/*
 * Wraps Revit FilteredElementCollector queries as extension methods on Document that find
 * elements, families, family types, views, schedules, sheets and filters by category, class and
 * name. Most public methods build on the private GetAll helpers, which return a cast sequence of
 * one class, optionally narrowed to a category, and then apply LINQ name or null-family checks.
 * The GetElements overloads go through GetFilteredElementCollector instead. That helper can limit
 * the search to given ids and drops family instances or types whose type or family is missing
 * before the category, class or filter steps. Name comparisons are exact and case-sensitive, and
 * the First-based lookups throw when nothing matches.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelleVik.Common
{
    public static class DocumentExtensions
    {
        public static bool AnyFamilySymbols(this Document document, BuiltInCategory builtInCategory, string familyName)
        {
            // Goes through GetFamilySymbols with its default flag, so types without a family are
            // skipped, and Any stops at the first match instead of counting them all.
            return document.GetFamilySymbols(builtInCategory, familyName).Any();
        }

        public static bool DoesFamilyExist(this Document document, string familyName)
        {
            // Matches on the family name alone, across every category; GetFirstOrDefaultFamily
            // also checks the category.
            return document.GetFamilies().Any(e => e.Name == familyName);
        }

        public static bool DoesFamilySymbolExist(this Document document, BuiltInCategory builtInCategory, string familyName, string familyTypeName)
        {
            // Both the type name and its family name must match; a type "Standard" of family "Door
            // A" is not found when familyName is "Door B". GetFamilyName gives an empty string for
            // a type with no family, so such types never match a non-empty name.
            return document.GetAll<FamilySymbol>(builtInCategory).Any(s => s.Name == familyTypeName && s.GetFamilyName().Equals(familyName));
        }

        public static bool DoesViewScheduleExist(this Document document, string scheduleName)
        {
            return document.GetViewSchedules().Any(s => s.Name == scheduleName);
        }

        public static IEnumerable<Autodesk.Revit.DB.Mechanical.DuctInsulation> GetDuctInsulations(this Document document)
        {
            return document.GetAll<Autodesk.Revit.DB.Mechanical.DuctInsulation>();
        }

        public static IEnumerable<Autodesk.Revit.DB.Mechanical.DuctLining> GetDuctLinings(this Document document)
        {
            return document.GetAll<Autodesk.Revit.DB.Mechanical.DuctLining>();
        }

        /// <summary>
        /// When elementIds is non-null the search is limited to those ids; an empty collection
        /// yields no elements.
        /// </summary>
        public static IEnumerable<Element> GetElements(this Document document, BuiltInCategory builtInCategory, ElementFilter filter, ICollection<ElementId> elementIds = null, bool filterByExcludingUnsafeFamilyInstanceOrSymbol = true)
        {
            // The category and the extra filter are applied after the id scope and after broken
            // instances or types have been removed.
            return document.GetFilteredElementCollector(elementIds, filterByExcludingUnsafeFamilyInstanceOrSymbol).OfCategory(builtInCategory).WherePasses(filter);
        }

        public static IEnumerable<Element> GetElements(this Document document, BuiltInCategory builtInCategory, ICollection<ElementId> elementIds = null, bool filterByExcludingUnsafeFamilyInstanceOrSymbol = true, bool filterByWhereElementIsNotElementType = false)
        {
            var collector = document.GetFilteredElementCollector(elementIds, filterByExcludingUnsafeFamilyInstanceOrSymbol).OfCategory(builtInCategory);
            if(filterByWhereElementIsNotElementType)
            {
                // Revit's collector filter methods narrow the collector itself and return it, so
                // the returned value can be ignored here.
                collector.WhereElementIsNotElementType();
            }
            return collector;
        }

        public static IEnumerable<Element> GetElements(this Document document, BuiltInCategory builtInCategory, Type type, ElementFilter filter, ICollection<ElementId> elementIds = null, bool filterByExcludingUnsafeFamilyInstanceOrSymbol = true)
        {
            // Category, class and filter must all match; an element of the right class but another
            // category is left out.
            return document.GetFilteredElementCollector(elementIds, filterByExcludingUnsafeFamilyInstanceOrSymbol).OfCategory(builtInCategory).OfClass(type).WherePasses(filter);
        }

        public static IEnumerable<Element> GetElements(this Document document, BuiltInCategory builtInCategory, Type type, ICollection<ElementId> elementIds = null, bool filterByExcludingUnsafeFamilyInstanceOrSymbol = true)
        {
            return document.GetFilteredElementCollector(elementIds, filterByExcludingUnsafeFamilyInstanceOrSymbol).OfCategory(builtInCategory).OfClass(type);
        }

        public static IEnumerable<Element> GetElements(this Document document, ElementFilter filter, ICollection<ElementId> elementIds = null, bool filterByExcludingUnsafeFamilyInstanceOrSymbol = true, bool filterByWhereElementIsNotElementType = false, bool filterByWhereElementIsViewIndependent = false)
        {
            // The caller's filter is applied first, and each flag narrows the result further; both
            // flags together keep only view-independent non-type elements.
            var collector = document.GetFilteredElementCollector(elementIds, filterByExcludingUnsafeFamilyInstanceOrSymbol).WherePasses(filter);
            if(filterByWhereElementIsNotElementType)
            {
                collector.WhereElementIsNotElementType();
            }
            if(filterByWhereElementIsViewIndependent)
            {
                collector.WhereElementIsViewIndependent();
            }
            return collector;
        }

        public static IEnumerable<Element> GetElements(this Document document, Type type, ICollection<ElementId> elementIds = null, bool filterByExcludingUnsafeFamilyInstanceOrSymbol = true)
        {
            return document.GetFilteredElementCollector(elementIds, filterByExcludingUnsafeFamilyInstanceOrSymbol).OfClass(type);
        }

        public static IEnumerable<Element> GetElementsForView(this Document document, ElementId viewId, bool filterByExcludingUnsafeFamilyInstanceOrSymbol = true)
        {
            // Limits the search to elements visible in the given view. The broken-id lists below
            // come from the same view, so they only name elements this collector could return.
            var collector = new FilteredElementCollector(document, viewId);
            List<ElementId> unsafeElementIds = new List<ElementId>();
            if (filterByExcludingUnsafeFamilyInstanceOrSymbol)
            {
                // Instances whose type or family is null, and types whose family is null, are
                // gathered eagerly here at call time, while the returned collector is only read
                // when enumerated.
                unsafeElementIds.AddRange(new FilteredElementCollector(document, viewId).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Where(i => i.Symbol == null || i.Symbol.Family == null).Select(i => i.Id));
                unsafeElementIds.AddRange(new FilteredElementCollector(document, viewId).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>().Where(s => s.Family == null).Select(s => s.Id));
            }

            // Excluding is only called with a non-empty list; with the flag off, or when nothing
            // is broken, the collector is returned as built.
            if (unsafeElementIds.Count > 0)
            {
                collector.Excluding(unsafeElementIds);
            }
            return collector;
        }

        public static IEnumerable<Family> GetFamilies(this Document document)
        {
            return document.GetAll<Family>();
        }

        public static IEnumerable<FamilyInstance> GetFamilyInstances(this Document document, BuiltInCategory builtInCategory, bool isExcludeUnsafeFamilyInstances = true)
        {
            var collector = document.GetAll<FamilyInstance>(builtInCategory);
            if (isExcludeUnsafeFamilyInstances)
            {
                // With the flag set, instances whose Symbol or Symbol.Family is null are dropped,
                // so later GetFamilyName or GetFamilyTypeName calls see a complete chain.
                collector = collector.Where(i => i.Symbol != null && i.Symbol.Family != null);
            }
            return collector;
        }

        public static IEnumerable<FamilyInstance> GetFamilyInstances(this Document document, BuiltInCategory builtInCategory, ElementFilter filter, bool isExcludeUnsafeFamilyInstances = true)
        {
            // Unlike the overload above, category, class and the extra filter all run inside the
            // collector before the cast, and the null-symbol check runs afterwards in LINQ.
            var collector = new FilteredElementCollector(document).OfCategory(builtInCategory).OfClass(typeof(FamilyInstance)).WherePasses(filter).Cast<FamilyInstance>();
            if (isExcludeUnsafeFamilyInstances)
            {
                collector = collector.Where(i => i.Symbol != null && i.Symbol.Family != null);
            }
            return collector;
        }

        public static IEnumerable<FamilyInstance> GetFamilyInstances(this Document document, BuiltInCategory builtInCategory, string familyTypeName, bool isExcludeUnsafeFamilyInstances = true)
        {
            // Exact, case-sensitive match on the type name. An instance with no Symbol has an
            // empty type name, so with the flag off it only matches an empty familyTypeName.
            return document.GetFamilyInstances(builtInCategory, isExcludeUnsafeFamilyInstances).Where(i => i.GetFamilyTypeName().Equals(familyTypeName));
        }

        public static IEnumerable<FamilyInstance> GetFamilyInstances(this Document document, BuiltInCategory builtInCategory, IEnumerable<string> familyNames, bool isExcludeUnsafeFamilyInstances = true)
        {
            // Contains is evaluated once per instance, so a lazily computed familyNames sequence
            // is re-read for each element.
            return document.GetFamilyInstances(builtInCategory, isExcludeUnsafeFamilyInstances).Where(i => familyNames.Contains(i.GetFamilyName()));
        }

        public static IEnumerable<FamilySymbol> GetFamilySymbols(this Document document, BuiltInCategory builtInCategory, bool isExcludeUnsafeFamilySymbols = true)
        {
            var collector = document.GetAll<FamilySymbol>(builtInCategory);
            if (isExcludeUnsafeFamilySymbols)
            {
                // Types with a null Family are dropped only when the flag is set; otherwise they
                // stay and report an empty family name.
                collector = collector.Where(s => s.Family != null);
            }
            return collector;
        }

        public static IEnumerable<FamilySymbol> GetFamilySymbols(this Document document, BuiltInCategory builtInCategory, string familyName, bool isExcludeUnsafeFamilySymbols = true)
        {
            // Wraps the single name in a list so the name-set overload does the matching.
            return document.GetFamilySymbols(builtInCategory, new List<string> { familyName }, isExcludeUnsafeFamilySymbols);
        }

        public static IEnumerable<FamilySymbol> GetFamilySymbols(this Document document, BuiltInCategory builtInCategory, IEnumerable<string> familyNames, bool isExcludeUnsafeFamilySymbols = true)
        {
            return document.GetFamilySymbols(builtInCategory, isExcludeUnsafeFamilySymbols).Where(s => familyNames.Contains(s.GetFamilyName()));
        }

        public static BasePoint GetFirstBasePoint(this Document document, BuiltInCategory builtInCategory)
        {
            // First throws InvalidOperationException when the category holds no BasePoint, so
            // callers get an exception rather than null.
            return document.GetAll<BasePoint>(builtInCategory).First();
        }

        public static Family GetFirstOrDefaultFamily(this Document document, BuiltInCategory builtInCategory, string familyName)
        {
            // Families are collected across all categories and matched by comparing
            // FamilyCategory's id with the id built from builtInCategory; the null check skips
            // families without a category before Id is read.
            return document.GetAll<Family>().FirstOrDefault(f => f.Name == familyName && f.FamilyCategory != null && f.FamilyCategory.Id.Equals(new ElementId(builtInCategory)));
        }

        public static FamilySymbol GetFirstOrDefaultFamilySymbol(this Document document, BuiltInCategory builtInCategory, string familyName)
        {
            // Returns whichever type of the named family the collector yields first, or null when
            // none matches.
            return document.GetAll<FamilySymbol>(builtInCategory).FirstOrDefault(s => s.GetFamilyName().Equals(familyName));
        }

        public static FamilySymbol GetFirstOrDefaultFamilySymbol(this Document document, BuiltInCategory builtInCategory, string familyName, string familyTypeName)
        {
            return document.GetAll<FamilySymbol>(builtInCategory).FirstOrDefault(s => s.Name == familyTypeName && s.GetFamilyName().Equals(familyName));
        }

        public static FamilySymbol GetFirstOrDefaultFamilySymbol(this Document document, string familyName)
        {
            // Searches every category, so same-named families in different categories make the
            // result depend on collector order.
            return document.GetAll<FamilySymbol>().FirstOrDefault(s => s.GetFamilyName().Equals(familyName));
        }

        public static FamilySymbol GetFirstOrDefaultFamilySymbol(this Document document, string familyName, string familyTypeName)
        {
            return document.GetAll<FamilySymbol>().FirstOrDefault(s => s.Name == familyTypeName && s.GetFamilyName().Equals(familyName));
        }

        public static Element GetFirstOrDefaultTitleBlockElement(this Document document, string titleBlockName)
        {
            // Matches title block types, not title blocks placed on sheets, because
            // GetTitleBlockElements keeps only element types.
            return document.GetTitleBlockElements().FirstOrDefault(x => x.Name == titleBlockName);
        }

        public static View3D GetFirstOrDefaultView3D(this Document document, string viewName)
        {
            return document.GetAll<View3D>().FirstOrDefault(v => v.Name == viewName);
        }

        public static ViewFamilyType GetFirstViewFamilyType(this Document document, ViewFamily viewFamily)
        {
            // First throws InvalidOperationException if the document has no view family type for
            // that ViewFamily.
            return document.GetAll<ViewFamilyType>().First(v => v.ViewFamily == viewFamily);
        }

        public static IEnumerable<ParameterFilterElement> GetParameterFilterElements(this Document document)
        {
            return document.GetAll<ParameterFilterElement>();
        }

        public static IEnumerable<Autodesk.Revit.DB.Plumbing.PipeInsulation> GetPipeInsulations(this Document document)
        {
            return document.GetAll<Autodesk.Revit.DB.Plumbing.PipeInsulation>();
        }

        public static IEnumerable<Element> GetTitleBlockElements(this Document document)
        {
            // WhereElementIsElementType keeps the title block types and drops the instances placed
            // on sheets.
            return new FilteredElementCollector(document).OfCategory(BuiltInCategory.OST_TitleBlocks).WhereElementIsElementType();
        }

        public static IEnumerable<ViewSchedule> GetViewSchedules(this Document document)
        {
            return document.GetAll<ViewSchedule>();
        }

        public static IEnumerable<ViewSheet> GetViewSheets(this Document document)
        {
            return document.GetAll<ViewSheet>();
        }

        #region Helpers

        private static IEnumerable<T> GetAll<T>(this Document document)
        {
            // The class test runs inside Revit's collector, and Cast<T> only retypes what it
            // returns, so every element is already of the class T names.
            return new FilteredElementCollector(document).OfClass(typeof(T)).Cast<T>();
        }

        private static IEnumerable<T> GetAll<T>(this Document document, BuiltInCategory builtInCategory)
        {
            // Category and class must both match; for example FamilySymbol with a door category
            // yields only door types.
            return new FilteredElementCollector(document).OfCategory(builtInCategory).OfClass(typeof(T)).Cast<T>();
        }

        private static FilteredElementCollector GetFilteredElementCollector(this Document document, ICollection<ElementId> elementIds, bool filterByExcludingUnsafeFamilyInstanceOrSymbol = true)
        {
            // The variable is set on every path below before it is used.
            FilteredElementCollector collector = null;
            List<ElementId> unsafeElementIds = new List<ElementId>();
            if (elementIds != null && elementIds.Count == 0)
            {
                // An empty id set matches no element; no element is both a type and not a type.
                return new FilteredElementCollector(document).WherePasses(new LogicalAndFilter(new ElementIsElementTypeFilter(false), new ElementIsElementTypeFilter(true)));
            }
            if (elementIds != null)
            {
                // The broken-element lists below come from separate collectors over the same ids,
                // because OfClass would otherwise narrow this returned collector to one class.
                collector = new FilteredElementCollector(document, elementIds);
                if (filterByExcludingUnsafeFamilyInstanceOrSymbol)
                {
                    unsafeElementIds.AddRange(new FilteredElementCollector(document, elementIds).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Where(i => i.Symbol == null || i.Symbol.Family == null).Select(i => i.Id));
                    unsafeElementIds.AddRange(new FilteredElementCollector(document, elementIds).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>().Where(s => s.Family == null).Select(s => s.Id));
                }
            }
            else
            {
                // Document-wide scan; with the flag on, two extra full passes over every instance
                // and type run before the collector is returned.
                collector = new FilteredElementCollector(document);
                if (filterByExcludingUnsafeFamilyInstanceOrSymbol)
                {
                    unsafeElementIds.AddRange(new FilteredElementCollector(document).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Where(i => i.Symbol == null || i.Symbol.Family == null).Select(i => i.Id));
                    unsafeElementIds.AddRange(new FilteredElementCollector(document).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>().Where(s => s.Family == null).Select(s => s.Id));
                }
            }

            if (unsafeElementIds.Count > 0)
            {
                // Removes the broken ids from the result, so callers can read Symbol.Family or
                // Family on the instances and types they get.
                collector.Excluding(unsafeElementIds);
            }
            return collector;
        }

        #endregion Helpers
    }
}
