using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ClashDetection.UI.Utils;

namespace ClashDetection.Revit.DockablePanes.Models
{
    /// <summary>
    /// A category chosen for one side of a clash test, as stored with the test: the id of the
    /// category view model it was picked from, its name, how its elements are told apart, and the
    /// host categories it stands for.
    /// </summary>
    public class ClashCategoryModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public ClashCategoryType CategoryType { get; set; }
        public List<BuiltInCategory> RevitCategories { get; set; } = new List<BuiltInCategory>();

        public ClashCategoryModel() { }

        public ClashCategoryModel(int id, string name, ClashCategoryType categoryType, IEnumerable<BuiltInCategory> revitCategories)
        {
            Id = id;
            Name = name;
            CategoryType = categoryType;
            RevitCategories = revitCategories?.ToList() ?? new List<BuiltInCategory>();
        }
    }
}
