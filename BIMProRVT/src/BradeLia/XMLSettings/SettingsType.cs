using System.ComponentModel;

namespace BradeLia.XMLSettings
{
    /// <summary>
    /// Enumeration of the available settings files. File name represents a strong model for the file name used when 
    /// saving and loading the XML setting file.
    /// </summary>
    public enum SettingsType
    {
        [Description("None")]
        None,

        [Description("QuickTagSettings")]
        QuickTagSettings,

        /// <summary>
        /// The file name differs from the member name, so renaming the member keeps the same file.
        /// </summary>
        [Description("UploadSpoolsSettings")]
        UploadDrawingsSettings,

        [Description("SpoolSheetSettings")]
        SpoolSheetSettings,

        [Description("SpoolMapSettings")]
        SpoolMapSettings,

        [Description("CreateSpoolSettings")]
        CreateSpoolSettings,

        [Description("HangerPlacementSettings")]
        HangerPlacementSettings,

        [Description("HangerReportingSettings")]
        HangerReportingSettings,

        [Description("RackHangerPlacementSettings")]
        RackHangerPlacementSettings,

        [Description("DataMapperSettings")]
        DataMapperSettings,

        [Description("PointPlacementSettings")]
        PointPlacementSettings,

        [Description("PointReportingSettings")]
        PointReportingSettings,

        [Description("ItemNumberingSettings")]
        ItemNumberingSettings,

        [Description("SelectAllLikeSettings")]
        SelectAllLikeSettings,

        [Description("ColorSpoolsSettings")]
        ColorSpoolsSettings,

        [Description("ColorServicesSettings")]
        ColorServicesSettings,

        [Description("FabricationPropertiesSettings")]
        FabricationPropertiesSettings,

        [Description("RandomsSettings")]
        RandomsSettings,

        [Description("UploadDataSettings")]
        UploadDataSettings,

        /// <summary>
        /// Settings of the host model itself, kept in the settings file location as is.
        /// </summary>
        [Description("HostModel")]
        HostModel
    }
}
