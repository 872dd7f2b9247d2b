/*
 * Extension helpers that find levels in a document by elevation, or the lowest level referenced by
 * a set of elements.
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
            return new FilteredElementCollector(doc).OfClass(typeof(Level)).WhereElementIsNotElementType().Cast<Level>();
        }

        internal static Level GetLevelBelow(this Document doc, double elevation)
        {
            IEnumerable<Level> levels = GetLevels(doc);
            if (levels == null)
            {
                return null;
            }

            // The match is strictly below. With levels at 0, 10 and 20, an elevation of 15 gives
            // 10 and an elevation of 10 gives 0, and with nothing below the result is null.
            return levels.Where(x => x.ProjectElevation < elevation).OrderByDescending(x => x.ProjectElevation).FirstOrDefault();
        }

        internal static double GetElevationBelow(this Document doc, double elevation)
        {
            // With no level below, the input elevation itself is returned.
            return doc.GetLevelBelow(elevation)?.ProjectElevation ?? elevation;
        }

        internal static Level GetLowestLevel(this IEnumerable<Element> elements, Document doc)
        {
            // Elements whose LevelId does not resolve to a level are dropped. Sorting uses
            // Elevation rather than ProjectElevation, and no levels gives null.
            IEnumerable<Element> whereLevels = elements.Select(x => doc.GetElement(x.LevelId) as Level).Where(x => x != null);
            return whereLevels.OrderBy(x => (x as Level).Elevation).Cast<Level>().FirstOrDefault();
        }
    }
}
