/*
 * Exposes boolean checks for update success, whether families and parameters are current, and
 * update availability, plus a settable checkbox state.
 */
using System.Diagnostics.CodeAnalysis;

namespace EvteRex.Utilities.ModelMaintenance
{
    public interface IModelMaintenanceController
    {
        bool ParametersUpdateIsSuccessful();
        bool FamiliesUpdateIsSuccessful();
        bool MarkParamCleanupIsSuccessful();
        bool UpdateSharedParameters();
        bool FamiliesUpToDate();
        bool ParametersUpToDate();
        bool IsUpdateAvaliable { get; }

        UpdateITMCheckboxState ITMCheckboxState { get; set; }

    }

    /// <summary>
    /// Active, or one of two reasons the checkbox cannot be: missing fab parts or a missing
    /// parameter.
    /// </summary>
    public enum UpdateITMCheckboxState 
    {
        Active,
        FabPartsNotFound,
        ParameterNotFound,
    }
 }
