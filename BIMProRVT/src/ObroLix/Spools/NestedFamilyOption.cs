using System.ComponentModel;
using BradeLia.Common.Attributes;
namespace ObroLix.Spools
{
    /// <summary>
    /// Choice options for NestedFamilyOption cmbBox.
    /// </summary>
    public enum NestedFamilyOption
    {
        /// <summary>
        /// Default.
        /// </summary>
        [Description("<None>")]
        None,

        /// <summary>
        /// FabPro standard, no nested or lowest-level nested families.
        /// </summary>
        [Description("No Nested Families")]
        NoNestedFamilies,

        /// <summary>
        /// Top-level nested families.
        /// </summary>
        [Description("Top-Level Nested Families")]
        TopLevelNestedFamilies,

        /// <summary>
        /// Lowest-level nested families.
        /// </summary>
        [Description("Lowest-Level Nested Families")]
        LowestLevelNestedFamilies
    }
}
