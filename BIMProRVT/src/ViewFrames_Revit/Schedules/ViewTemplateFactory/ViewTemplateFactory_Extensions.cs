using Autodesk.Revit.DB;
using BradeLia.Revit.Utilities;
using System.Collections.Generic;
using System.Linq;

namespace ViewFrames_Revit.Schedules.ViewTemplateFactory
{
    internal static class ViewTemplateFactory_Extensions
    {
        /// <summary>
        /// Builds a view schedule for each assembly Id provided. Provides the ability
        /// to use a view template, and also filter and sort fields.
        /// 
        /// As only one category can be provided from an Assembly group container, 
        /// this is an alias to the BuildSchedules command that expects a list
        /// of BuiltInCategories
        /// </summary>
        internal static List<ViewSchedule> BuildSchedules(this IViewTemplate template, Document document, ICollection<ElementId> assemblyIds, BuiltInCategory category)
        {
            return template.BuildSchedules(document, assemblyIds, new List<BuiltInCategory> { category });
        }
           
        
        /// <summary>
        /// Builds a view schedule for each assembly Id provided. Provides the ability
        /// to use a view template, and also filter and sort fields.
        /// </summary>
        internal static List<ViewSchedule> BuildSchedules(this IViewTemplate template, Document document, ICollection<ElementId> assemblyIds, List<BuiltInCategory> categories)
        {
            // The title is only plural when more than one assembly is passed, so an empty
            // collection gives "Schedule".
            var names = assemblyIds.Count > 1 ? "Schedules" : "Schedule";
            var transactionTitle = "Building " + template.ViewScheduleName + " " + names;

            var schedules = new List<ViewSchedule>();
            // All schedules for this call are built inside one transaction, so the document is
            // changed in a single step with this title.
            document.WrapInTransaction(() =>
            {
                // The single template is wrapped in a list so that both the single-template and
                // many-template paths share one builder.
                schedules = buildSchedules(
                    new List<IViewTemplate>() { template }, 
                    document, 
                    assemblyIds, 
                    categories);
            }, transactionTitle);

            return schedules;
        }

        /// <summary>
        /// Builds a view schedule for each assembly Id provided. Provides the ability
        /// to use a view template, and also filter and sort fields.
        /// 
        /// As only one category can be provided from an Assembly group container, 
        /// this is an alias to the BuildSchedules command that expects a list
        /// of BuiltInCategories
        /// </summary>
        internal static List<ViewSchedule> BuildSchedules(this IEnumerable<IViewTemplate> templates, Document document, ICollection<ElementId> assemblyIds, BuiltInCategory category)
        {
            return templates.BuildSchedules(document, assemblyIds, new List<BuiltInCategory> { category });
        }


        /// <summary>
        /// Builds a view schedule for each assembly Id provided. Provides the ability
        /// to use a view template, and also filter and sort fields.
        /// </summary>
        internal static List<ViewSchedule> BuildSchedules(this IEnumerable<IViewTemplate> templates, Document document, ICollection<ElementId> assemblyIds, List<BuiltInCategory> categories)
        {
            var names = assemblyIds.Count > 1 ? "Schedules" : "Schedule";
            // Example: templates named "Offset" and "Kick 90" with three assemblies give the title
            // "Building Offset, Kick 90 Schedules".
            var scheduleNames = string.Join(", ", templates.Select(x => x.ViewScheduleName));
            var transactionTitle = "Building " + scheduleNames + " " + names;

            var schedules = new List<ViewSchedule>();
            // As in the single-template overload, all schedules for every template are built in
            // one transaction.
            document.WrapInTransaction(() =>
            {
                schedules = buildSchedules(templates, document, assemblyIds, categories);
            }, transactionTitle);

            return schedules;
        }

        /// <summary>
        /// Templates are not assigned to the built views unless assignTemplate is true, and neither
        /// public overload passes it.
        /// </summary>
        private static List<ViewSchedule> buildSchedules(IEnumerable<IViewTemplate> templates, Document document, ICollection<ElementId> assemblyIds, List<BuiltInCategory> categories, bool assignTemplate = false) 
        {
            // A single builder is shared by every template in this call.
            var builder = new ViewTemplateFactory(document);

            var hasMultipleCategories = categories.Count > 1;
            // A view template is given one category only when exactly one is passed. Two or more
            // give BuiltInCategory.INVALID, and an empty list gives the enum default from
            // FirstOrDefault.
            var viewTemplateCategory = hasMultipleCategories ? BuiltInCategory.INVALID : categories.FirstOrDefault();


            // Select is deferred, so GetViewTemplate runs only when
            // BuildAssemblyViewsFromTemplates enumerates the sequence, and it runs again on every
            // enumeration.
            return ViewUtils.BuildAssemblyViewsFromTemplates(templates.Select(x =>
                builder.GetViewTemplate(x, viewTemplateCategory)),
                assemblyIds,
                categories,
                assignTemplate);           
        }
    }
}
