/*
 * Extends the base field point tag, which takes a name, with a settable Revit built-in category
 * for the points it labels.
 */
using ObroLix.FieldPoints.PointManager.ViewModels;
using Autodesk.Revit.DB;

namespace FieldPoints.PointManager.Revit
{
    public class FieldPointTag_Revit : FieldPointTag
    {
        public BuiltInCategory PointCategory { get; set; }

        public FieldPointTag_Revit(string name, BuiltInCategory pointCategory) : base(name)
        {
            PointCategory = pointCategory;
        }
    }
}
