/*
 * Validation error texts for clash test setup, tooltips for the tolerance, rod radius and severity
 * settings, a placeholder for empty filter values, and a search box delay.
 */
namespace ClashDetection.UI.Utils
{
    public static class ClashConstants
    {
        public const string ClashTestIncorrectNameError = "Please provide a correct tab name.";

        public const string ClashTestUnselectedCategoriesError = "Please select at least one category for both Category A and Category B.";

        public const string ClashTestIncorrectTolerancesError = "Please provide a correct tolerance values.";

        public const string ClashTestUnselectedModelsError = "Please select at least one Revit model.";

        /// <summary>
        /// Together the three tooltips describe a two-stage rule: tolerance decides whether an
        /// overlap counts, rod radius widens the zone around hanger rods, and severity then grades
        /// a detected clash as Warning or Critical.
        /// </summary>
        public const string StandardClashToleranceTooltip = "This is the minimum overlap distance for something to be detected as a clash. It filters out tiny overlaps that might be due to modeling precision issues.";
        
        public const string ClashRodRadiusTooltip = "Expands the detection zone around hanger rods to catch nearby elements even if they are not technically overlapping.";
        
        public const string ClashSeverityTooltip = "Categorizes detected clashes based on overlap distance. Once a clash passes the detection threshold, this determines if it's a Warning or Critical based on severity.";

        public const string EmptyFilterItemValue = "<Not Set>";

        public const int SearchBoxDelay = 250;
    }
}
