/*
 * Reads a Revit document once, at construction, to supply the names of schedule view templates and
 * a map from category integer values to display names for choosing schedule types.
 */
using Autodesk.Revit.DB;
using ObroLix.HELPERS.Views;
using BradeLia.ViewModels;
using System.Collections.Generic;
using System.Linq;

namespace ViewFrames.Schedules
{
    public class OtherTabModelData_Revit : IOtherTabModelData
    {
        public OtherTabModelData_Revit(Document doc)
        {
            ViewTemplates = ViewUtils_4_4_2_2.GetViewScheduleTemplates(doc).Select(x => x.Name).ToList();
            ScheduleTypes = new Dictionary<int, string>();

            var builtInCategories = global::BradeLia.Revit.ElementDistillation.CategoryHelpers.AssemblyCategories.ToList();
            // INVALID goes first so the multi-category parts list entry leads the map;
            // ToDictionary throws if any category appears twice.
            builtInCategories.Insert(0, BuiltInCategory.INVALID);
            ScheduleTypes = builtInCategories.ToDictionary(x => (int)x, x => getDisplayName(doc, x));
        }

        private string getDisplayName(Document doc, BuiltInCategory builtInCategory)
        {
            if (builtInCategory == BuiltInCategory.INVALID)
            {
                return "Parts List (<Multi-Category>)";
            }
            else
            {
                // Every other category takes its name from the document.
                return Category.GetCategory(doc, builtInCategory).Name;
            }

        }

        public List<string> ViewTemplates { get; }

        public Dictionary<int, string> ScheduleTypes { get; }
    }
}
