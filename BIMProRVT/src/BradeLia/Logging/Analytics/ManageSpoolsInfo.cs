/*
 * Flat record of spool-management options grouped into upload, dimension and spool sheet settings,
 * holding only auto-properties with no logic of its own. Every bool starts false and every int
 * starts 0, so an option that is never assigned reads the same as one explicitly set to false or
 * zero.
 */
using System.Net.NetworkInformation;

namespace BradeLia.Logging.Analytics;

public class ManageSpoolsInfo
{
    #region Upload Settings
    /// <summary>
    /// Upload options; nothing in this class ties one flag to another, so any combination can be
    /// stored.
    /// </summary>
    public bool UploadSettings_FamilySubComponents { get; set; }
    public bool UploadSettings_FabricationPartAncillaries { get; set; }
    public bool UploadSettings_HangerCuts { get; set; }
    public bool AssignPackage { get; set; }

    /// <summary>
    /// One flag per grid column, recording whether that column is shown.
    /// </summary>
    public bool ColumnFilterSetting_IsSpoolTemplateColumnVisible { get; set; }
    public bool ColumnFilterSetting_IsAreaColumnVisible { get; set; }
    public bool ColumnFilterSetting_IsHasSheetColumnVisible { get; set; }
    public bool ColumnFilterSetting_IsHasPdfColumnVisible { get; set; }
    public bool ColumnFilterSetting_IsPdfPathColumnVisible { get; set; }
    public bool ColumnFilterSetting_IsMAJPathColumnVisible { get; set; }

    public bool ColumnFilterSetting_IsPrintSettingsColumnVisible { get; set; }
    public bool ColumnFilterSetting_IsUploadedDateTimeColumnVisible { get; set; }
    public bool ColumnFilterSetting_IsServerStatusColumnVisible { get; set; }
    public bool ColumnFilterSetting_IsWorkFlowColumnVisible { get; set; }
    public bool ColumnFilterSetting_IsPercentCompleteColumnVisible { get; set; }
    public bool ColumnFilterSetting_IsDueDateColumnVisible { get; set; }
    public bool ColumnFilterSetting_IsFabCompletedOnColumnVisible { get; set; }
    public bool ColumnFilterSetting_IsFpBudgetColumnVisible { get; set; }
    public bool ColumnFilterSetting_IsHoursLeftColumnVisible { get; set; }
    public bool ColumnFilterSetting_IsEstimatedHoursColumnVisible { get; set; }
    public bool ColumnFilterSetting_IsWorkItemsColumnVisible { get; set; }

    /// <summary>
    /// Titleblock options, two separate flags that can both be true at once.
    /// </summary>
    public bool Titleblock_CustomTitleblock { get; set; }
    public bool Titleblock_PickAreaActive { get; set; }

    /// <summary>
    /// Counts rather than flags; no range is enforced, so zero or negative values are stored as
    /// given.
    /// </summary>
    public int ViewCount_Isomentric { get; set; }
    public int ViewCount_Plan { get; set; }
    public int ViewCount_Elevation { get; set; }


    #endregion

    #region Dimensions Settings
    /// <summary>
    /// Dimension options, independent booleans with no default beyond false.
    /// </summary>
    public bool DimensionSettings_Angle { get; set; }
    public bool DimensionSettings_Rotation { get; set; }
    public bool DimensionSettings_Hangers { get; set; }
    public bool DimensionSettings_OverallRuns { get; set; }
    public bool DimensionSettings_OveralEdgeToEdge { get; set; }
    public bool DimensionSettings_RollingOffsets { get; set; }
    public bool DimensionSettings_Straights { get; set; }
    public bool DimensionSettings_PipeOlets { get; set; }
    public bool DimensionSettings_DuctOffSets { get; set; }
    public bool DimensionSettings_DuctTaps { get; set; }
    #endregion
    #region Spool Sheet Settings

    /// <summary>
    /// Spool sheet options, also plain booleans defaulting to false.
    /// </summary>
    public bool SpoolSheetSettings_ShowBOM { get; set; }
    public bool SpoolSheetSettings_ShowCutList { get; set; }
    public bool SpoolSheetSettings_ShowJointTreacking { get; set; }
    public bool SpoolSheetSettings_ConduitScheduleSettings { get; set; }
    public bool SpoolSheetSettings_OtherTabSettings { get; set; }
    #endregion
}
