/*
 * Finds or creates a named 3D view and builds assembly schedules from view templates. The schedule
 * builder makes one schedule for each pair of template and assembly, first deleting any schedule
 * of the same name on that assembly. Each new schedule's title row height is then set through
 * SetScheduleTitleRowHeight.
 */
using Autodesk.Revit.DB;
using BradeLia.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BradeLia.Revit.Utilities
{
    internal static class ViewUtils
    {
        /// <summary>
        /// GetHangerView matches this name case-insensitively and reuses such a view rather than
        /// creating another.
        /// </summary>
        public static string FPHangerViewName = "FP Hanger View - do not delete";
        internal static View3D GetHangerView(this Document _doc)
        {
            // Templates and assembly views are excluded, so only a free-standing 3D view with this
            // name qualifies.
            View3D hngrView = new FilteredElementCollector(_doc).OfClass(typeof(View3D)).Cast<View3D>().FirstOrDefault(p => p.IsTemplate == false && p.AssociatedAssemblyInstanceId == ElementId.InvalidElementId && p.Name.Equals(FPHangerViewName, StringComparison.InvariantCultureIgnoreCase));

            if (hngrView == null)
            {
                // Takes the first 3D view family type; if there is none, reading its Id below
                // throws and the catch returns null.
                ViewFamilyType viewFamilyType = new FilteredElementCollector(_doc)
                    .OfClass(typeof(ViewFamilyType))
                    .Cast<ViewFamilyType>()
                    .FirstOrDefault(vft => vft.ViewFamily == ViewFamily.ThreeDimensional);
                using (Transaction t = new Transaction(_doc, "Hanger View"))
                {
                    // Starts the transaction only when none is open; otherwise the view is created
                    // inside the caller's transaction and left for that caller to commit.
                    if (!_doc.IsModifiable)
                        t.Start();

                    try
                    {
                        hngrView = View3D.CreateIsometric(_doc, viewFamilyType.Id);
                        hngrView.Name = FPHangerViewName;

                        if (t.HasStarted())
                            t.Commit();
                    }
                    catch (Exception ex)
                    {
                        if (t.HasStarted())
                            t.RollBack();

                        BradeLia.Logging.Log.Instance.Error(ex);
                        return null;
                    }
                }
            }

            return hngrView;
        }

        internal static void BuildAssemblyViewsFromTemplates(this View template, ICollection<ElementId> assemblyIds, List<BuiltInCategory> categories, bool assignTemplate = false)
        {
            // Wraps the one template in a list; this overload does not return the schedules it
            // creates.
            new List<View>() { template }.BuildAssemblyViewsFromTemplates(assemblyIds, categories, assignTemplate);
        }

        internal static List<ViewSchedule> BuildAssemblyViewsFromTemplates(this IEnumerable<View> templates, ICollection<ElementId> assemblyIds, List<BuiltInCategory> categories, bool assignTemplate = false)
        {
            // All templates are taken to belong to the first one's document; an empty sequence
            // gives an empty list.
            Document doc = templates.FirstOrDefault()?.Document;
            if (doc == null)
                return new List<ViewSchedule>();

            //solution for multi category assemblies
            bool multiCategory = categories.Count > 1;
            // More than one category builds a parts list covering them all; a single category
            // builds a schedule for that category alone.
            BuiltInCategory singleCategory = multiCategory ? BuiltInCategory.INVALID : categories.FirstOrDefault();
            // Collected once before the loops. Views deleted below are taken out of this list.
            List<View> existingViews = new FilteredElementCollector(doc).OfCategory(BuiltInCategory.OST_Schedules).OfType<View>().Where(x => x.IsAssemblyView && assemblyIds.Contains(x.AssociatedAssemblyInstanceId)).ToList();
            List<ViewSchedule> newViews = new List<ViewSchedule>();

            foreach (View template in templates)
            {
                foreach (ElementId assembly in assemblyIds)
                {
                    // Matches by assembly and template name; deleting the match first lets the new
                    // schedule take that name on the assembly. For example, two templates and
                    // three assemblies create six schedules.
                    View existingView = existingViews.FirstOrDefault(x => x.AssociatedAssemblyInstanceId == assembly && x.Name == template.Name);
                    if (existingView != null)
                    {
                        doc.Delete(existingView.Id);
                        existingViews.Remove(existingView);
                    }

                    ViewSchedule viewSchedule = multiCategory ?
                    AssemblyViewUtils.CreatePartList(doc, assembly, template.Id, assignTemplate) :
                    AssemblyViewUtils.CreateSingleCategorySchedule(doc, assembly, new ElementId(singleCategory), template.Id, assignTemplate);

                    viewSchedule.Name = template.Name;
                    // The height is in Revit's internal unit, feet.
                    viewSchedule.SetScheduleTitleRowHeight(0.064);
                    newViews.Add(viewSchedule);
                }
            }

            return newViews;
        }

        internal static void SetScheduleTitleRowHeight(this ViewSchedule viewSchedule, double height)
        {
            var tblData = viewSchedule.GetTableData();
            // Section 0 is the header section, whose first row is the title row.
            TableSectionData sectionHeader = tblData.GetSectionData(0);
            sectionHeader.SetRowHeight(sectionHeader.FirstRowNumber, height); //Sets the Assembly Title row to .75 inches
        }
    }
}
