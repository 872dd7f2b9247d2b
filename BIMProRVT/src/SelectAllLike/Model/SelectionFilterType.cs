using System.ComponentModel;

namespace SelectAllLike.Model
{
    /// <summary>
    /// What a search criterion looks at. Saved settings store the member name, so renaming a
    /// member breaks saved searches. The descriptions are shown in the filter type list and in
    /// the criterion text of the types that have no property.
    /// </summary>
    public enum SelectionFilterType
    {
        [Description("None")]
        None = 0,
        [Description("Category")]
        ByCategory,
        [Description("Level")]
        ByLevel,
        [Description("Scope Box")]
        ByScopeBox,
        [Description("Trade")]
        ByTrade,
        [Description("Parameter")]
        ByParameter,
        [Description("Fabrication Property")]
        ByFabPartProperties,
        [Description("Custom Data")]
        ByCustomData,
        [Description("Hanger Property")]
        ByHangerProperties,
        [Description("ITM Dimension")]
        ByITMDimensions
    }
}
