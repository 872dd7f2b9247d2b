/*
 * Extension helpers that list a document's levels and look up levels relative to an elevation or
 * to a set of elements.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace BradeLia.Revit.Utilities
{
    internal static class LevelUtils
    {
        internal static IEnumerable<Level> GetLevels(this Document doc)
        {
            return new FilteredElementCollector(doc)
                .OfClass(typeof(Level))
                .WhereElementIsNotElementType()
                .Cast<Level>();
        }

        internal static Level GetLevelBelow(this Document doc, double elevation)
        {
            IEnumerable<Level> levels = doc.GetLevels();
            if (levels == null)
                return null;
            // The level must be strictly below: with levels at 0, 10 and 20, an elevation of 15
            // gives 10, an elevation of 10 gives 0, and 0 gives null.
            Level level = levels.Where(x => x.ProjectElevation < elevation)
                .OrderByDescending(x => x.ProjectElevation)
                .FirstOrDefault();
            return level;
        }

        internal static double GetElevationBelow(this Document doc, double elevation)
        {
            Level level = doc.GetLevelBelow(elevation);
            // With no lower level, the input elevation comes back unchanged.
            if (level == null)
                return elevation;
            else
                return level.ProjectElevation;
        }

        internal static Level GetLowestLevel(this IEnumerable<Element> elements, Document doc)
        {
            // Elements whose LevelId resolves to nothing or to a non-Level drop out; if none are
            // left, the result is null.
            return elements.Select(x => doc.GetElement(x.LevelId) as Level)
                .Where(x => x != null)
                .OrderBy(x => x.Elevation)
                .FirstOrDefault();
        }
    }
}
