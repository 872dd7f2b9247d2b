using System.Collections.Generic;
using ClashDetection.UI.Models;

namespace ClashDetection.Revit.DockablePanes.Models
{
    /// <summary>
    /// A clash test as kept in the document's extensible storage: the shared test data plus the
    /// categories of both sides.
    /// </summary>
    public class ClashTestStorageDataModel : ClashTestModel
    {
        public List<ClashCategoryModel> SourceCategories { get; set; } = new List<ClashCategoryModel>();
        public List<ClashCategoryModel> TargetCategories { get; set; } = new List<ClashCategoryModel>();
    }
}
