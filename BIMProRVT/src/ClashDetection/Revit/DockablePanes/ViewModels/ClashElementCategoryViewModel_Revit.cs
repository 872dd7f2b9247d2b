/*
 * Revit-specific category entry that pairs the base name, group and category type with one or more
 * BuiltInCategory values. Equality hashing mixes the name hash with every category, and the result
 * is computed once and then reused.
 */
using Autodesk.Revit.DB;
using ClashDetection.UI.Utils;
using ClashDetection.UI.ViewModels;
using System.Collections.Generic;


namespace ClashDetection.Revit.DockablePanes.ViewModels
{
    public class ClashElementCategoryViewModel_Revit : ClashElementCategoryViewModel
    {
        public IList<BuiltInCategory> RevitCategories { get; private set; }

        public ClashElementCategoryViewModel_Revit() { }

        public ClashElementCategoryViewModel_Revit(string name, ClashCategoryGroup group, BuiltInCategory revitCategory,
            ClashCategoryType categoryType = ClashCategoryType.Assembly) : base(name, group, categoryType)
            => RevitCategories = new List<BuiltInCategory>() { revitCategory };

        /// <summary>
        /// Copies the incoming sequence into a new list, keeping its order. That order matters to
        /// the hash.
        /// </summary>
        public ClashElementCategoryViewModel_Revit(string name, ClashCategoryGroup group,
            IEnumerable<BuiltInCategory> revitCategories, ClashCategoryType categoryType = ClashCategoryType.Assembly)
            : base(name, group, categoryType)
        {
            RevitCategories = new List<BuiltInCategory>();
            foreach (var category in revitCategories)
            {
                RevitCategories.Add(category);
            }
        }

        public override int GetHashCode()
        {
            if (!cachedHashCode.HasValue)
            {
                // The hash is built as 17*23 + NameHash(Name), and then, for each category in
                // order, hash*23 + (int)category. Swapping two categories therefore gives a
                // different hash.
                int hash = 17;
                hash = (hash * 23) + NameHash(Name);
                foreach (var category in RevitCategories)
                {
                    hash = (hash * 23) + (int)category;
                }
                cachedHashCode = hash;
            }
            return cachedHashCode.Value;
        }
    }
}
