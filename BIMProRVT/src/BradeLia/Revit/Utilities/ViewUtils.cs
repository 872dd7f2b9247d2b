/*
 * Finds or builds a dedicated 3D view, and creates assembly schedules from view templates.
 * GetHangerView tries a per-document cache of the view's UniqueId, then a search by name. It
 * accepts the view only if it shows every loaded link; otherwise it creates a new isometric view
 * in a transaction and caches that. BuildAssemblyViewsFromTemplates replaces any assembly schedule
 * carrying a template's name with one built from that template.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BradeLia.Logging;
using System.Collections.Generic;
using System.Linq;

namespace BradeLia.Revit.Utilities
{
    internal static class ViewUtils
    {
        /// <summary>
        /// The view is recognised by this name, compared without case. The field is public and
        /// writable, so changing it changes which view is found and what new views are called.
        /// </summary>
        public static string FPHangerViewName = "FP Hanger View - do not delete";

        /// <summary>
        /// Maps a document's hash code to its hanger view's UniqueId. Entries are rechecked against
        /// the document before use, so a stale entry only leads to a fallback search.
        /// </summary>
        private static readonly Dictionary<int, string> _hangerViewIdCache = new Dictionary<int, string>();

        internal static View3D GetHangerView(this Document doc)
        {
            View3D view3D;
            int docKey = doc.GetHashCode();

            if (TryFindHangerView(doc, out view3D) && IsHangerViewValid(view3D, doc))
            {
                _hangerViewIdCache[docKey] = view3D.UniqueId;
                return view3D;
            }

            // Here no valid view was found. A view that was found but rejected stays in view3D,
            // and CreateView deletes it before making the replacement.
            _hangerViewIdCache.Remove(docKey);

            // For a null, invalid or read-only document the lambda never runs, and view3D keeps
            // what the search returned, which may be null.
            TransactionUtils.WrapInTransaction(doc, () => { CreateView(doc, ref view3D); }, "Hanger View");

            if (view3D != null)
            {
                _hangerViewIdCache[docKey] = view3D.UniqueId;
            }

            return view3D;
        }

        internal static void BuildAssemblyViewsFromTemplates(this Autodesk.Revit.DB.View template, ICollection<Autodesk.Revit.DB.ElementId> assemblyIds, List<Autodesk.Revit.DB.BuiltInCategory> categories, bool assignTemplate = false)
        {
            BuildAssemblyViewsFromTemplates(new List<View> { template }, assemblyIds, categories, assignTemplate);
        }

        internal static List<ViewSchedule> BuildAssemblyViewsFromTemplates(this IEnumerable<Autodesk.Revit.DB.View> templates, ICollection<Autodesk.Revit.DB.ElementId> assemblyIds, List<Autodesk.Revit.DB.BuiltInCategory> categories, bool assignTemplate = false)
        {
            // The document is taken from the first template, and no templates gives an empty list.
            Document doc = templates.FirstOrDefault()?.Document;
            if (doc == null)
            {
                return new List<ViewSchedule>();
            }

            // More than one category builds part lists, and exactly one builds a single-category
            // schedule of that category.
            bool isMultiCategory = categories.Count > 1;
            BuiltInCategory category = isMultiCategory ? BuiltInCategory.INVALID : categories.FirstOrDefault();
            // Existing schedules of these assemblies are loaded once and trimmed as they are
            // deleted, so each lookup below sees only live views.
            List<View> currentSchedules = new FilteredElementCollector(doc)
                .OfCategory(BuiltInCategory.OST_Schedules)
                .OfType<View>()
                .Where(x => x.IsAssemblyView && assemblyIds.Contains(x.AssociatedAssemblyInstanceId))
                .ToList();

            List<ViewSchedule> created = new List<ViewSchedule>();

            foreach (View template in templates)
            {
                foreach (ElementId assembly in assemblyIds)
                {
                    // The old schedule is deleted before the new one is named, so the template
                    // name is free when it is assigned. Since this deletes and creates elements,
                    // it needs an open transaction. Two templates and three assemblies give six
                    // schedules.
                    View assemblyView = currentSchedules.FirstOrDefault(x => x.AssociatedAssemblyInstanceId == assembly && x.Name == template.Name);
                    if (assemblyView != null)
                    {
                        doc.Delete(assemblyView.Id);
                        currentSchedules.Remove(assemblyView);
                    }

                    ViewSchedule view = isMultiCategory
                        ? AssemblyViewUtils.CreatePartList(doc, assembly, template.Id, assignTemplate)
                        :  AssemblyViewUtils.CreateSingleCategorySchedule(doc, assembly, new ElementId(category), template.Id, assignTemplate);

                    view.Name = template.Name;
                    view.SetScheduleTitleRowHeight(.064);

                    created.Add(view);
                }
            }

            return created;
        }

        internal static void SetScheduleTitleRowHeight(this ViewSchedule viewSchedule, double height)
        {
            // Only the first row of the header section is resized.
            TableSectionData header = viewSchedule.GetTableData().GetSectionData(SectionType.Header);
            header.SetRowHeight(header.FirstRowNumber, height);
        }


        #region private methods
        private static bool IsHangerViewValid(View3D view, Document doc)
        {
            // Counts link instances whose link type is loaded, and with none any hanger view is
            // accepted. Otherwise the view must contain that many link instances: three loaded
            // links with only two in the view rejects it and forces recreation.
            int loadedRevitLinkCount = new FilteredElementCollector(doc)
                            .OfClass(typeof(RevitLinkInstance))
                            .OfType<RevitLinkInstance>()
                            .Count(instance =>
                            {
                                RevitLinkType type = doc.GetElement(instance.GetTypeId()) as RevitLinkType;
                                return type != null && RevitLinkType.IsLoaded(doc, type.Id);
                            });

            if (loadedRevitLinkCount == 0)
            {
                return true;
            }

            int linkCountInView = new FilteredElementCollector(doc, view.Id)
                                      .OfClass(typeof(RevitLinkInstance))
                                      .GetElementCount();

            return loadedRevitLinkCount == linkCountInView;
        }

        private static bool TryFindHangerView(Document doc, out View3D view3D)
        {
            int docKey = doc.GetHashCode();
            view3D = null;

            // Check cache first
            if (_hangerViewIdCache.TryGetValue(docKey, out string cachedId))
            {
                if (doc.GetElement(cachedId) is View3D cachedView &&
                    cachedView.IsValidObject &&
                    IsHangerView(cachedView))
                {
                    view3D = cachedView;
                    return true;
                }

                // Cache invalid - remove stale entry
                _hangerViewIdCache.Remove(docKey);
            }

            // Search for view
            view3D = new FilteredElementCollector(doc)
                .OfClass(typeof(View3D))
                .Cast<View3D>()
                .FirstOrDefault(IsHangerView);

            return view3D != null;
        }

        private static void CreateView(Document doc, ref View3D view)
        {
            // The first 3D view family type found is used, and the document is expected to have
            // one.
            ViewFamilyType viewType = new FilteredElementCollector(doc)
                                     .OfClass(typeof(ViewFamilyType))
                                     .Cast<ViewFamilyType>()
                                     .FirstOrDefault(vft => vft.ViewFamily == ViewFamily.ThreeDimensional);

            if (view != null)
            {
                doc.Delete(view.Id);
            }
            view = View3D.CreateIsometric(doc, viewType.Id);
            view.Name = FPHangerViewName;

            // Makes every user workset visible in the new view.
            IEnumerable<Workset> revitLinkWorksets = new FilteredWorksetCollector(doc)
                .OfKind(WorksetKind.UserWorkset);

            foreach (Workset rvtLinkWorkset in revitLinkWorksets)
            {
                view.SetWorksetVisibility(rvtLinkWorkset.Id, WorksetVisibility.Visible);
            }
        }

        private static bool IsHangerView(View3D view)
        {
            // Templates and assembly views with this name are excluded, so only a standalone 3D
            // view qualifies.
            return view.Name.Equals(FPHangerViewName, System.StringComparison.InvariantCultureIgnoreCase)
                   && !view.IsTemplate
                   && view.AssociatedAssemblyInstanceId == ElementId.InvalidElementId;
        }

        #endregion

    }
}
