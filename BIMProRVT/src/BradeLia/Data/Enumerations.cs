/*
 * Defines two enumerations whose members each carry a display label through DescriptionAttribute.
 * The first names kinds of fabrication data that can be pulled for items, with labels that show
 * plural forms, such as AssemblyElements shown as "Assembly Element(s)". The second names where a
 * property value is read from.
 */
using System.ComponentModel;

namespace BradeLia.Data
{
    /// <summary>
    /// Types of BradeLia Fab data available for retrieval. These represent full model 
    /// extractions as items are selected for creation within each application.
    /// </summary>
    public enum DataComponent
    {
        /// <summary>
        /// None is member 0, so it is what a default or uninitialised DataComponent holds.
        /// </summary>
        [Description("None")]
        None,

        [Description("Assembly")]
        Assembly,

        [Description("Assembly Element(s)")]
        AssemblyElements,

        [Description("Field Point(s)")]
        FieldPoints,

        [Description("Hanger")]
        Hanger,

        [Description("Hanger Attachments")]
        HangerAttachments,

        [Description("Supported Straight(s)")]
        SupportedStraights
    }

    /// <summary>
    /// Where a property value comes from. The options are shared or family parameters of several
    /// named tool sets, Revit's own shared, built-in and family parameters, Revit custom data, a
    /// class property, or a value worked out rather than read. None is 0 and so is the default.
    /// </summary>
    public enum PropertySource
    {
        [Description("None")]
        None,

        [Description("BIMPro Shared Parameter")]
        BIMProSharedParameter,

        [Description("BIMPro Family Parameter")]
        BIMProFamilyParameter,

        [Description("BIMPro Hanger Property")]
        BIMProHangerProperty,

        [Description("HangerWorks Shared Parameter")]
        HangerWorksSharedParameter,

        [Description("HangerWorks Family Parameter")]
        HangerWorksFamilyParameter,

        [Description("Revit Shared Parameter")]
        RevitSharedParameter,

        [Description("Revit Built In Parameter")]
        RevitBuiltInParameter,

        [Description("Revit Family Parameter")]
        RevitFamilyParameter,

        [Description("Revit Custom Data")]
        RevitCustomData,

        [Description("Class Property")]
        ClassProperty,

        [Description("SysQue Shared Parameter")]
        SysQueSharedParameter,

        [Description("Quaretix Shared Parameter")]
        QuaretixSharedParameter,

        [Description("Calculated Value")]
        CalculatedValue
    }
}
