/*
 * Presents model maintenance status and options for a dialog, and delegates every check and update
 * to an IModelMaintenanceController given at construction. The constructor reads the families and
 * parameters status once. Update runs each task whose option flag is set, rereads the status after
 * family and parameter updates, and then raises a maintenance-completed event with whether both
 * are current. Derived text and brush properties turn each status flag into a check or error icon
 * in green or red, and the flag setters raise their change notifications.
 */
using ObroLix.BRADELIA.WPF;
using BradeLia.Revit.FabricationServices;
using BradeLia.ViewModels;
using CydeVio;
using Revit_Core;
using Revit_Core.Utilities;
using Spooling;
using System.Windows.Media;

namespace EvteRex.Utilities.ModelMaintenance
{
    public class ModelMaintenance_ViewModel : IViewModel
    {
        #region Constants
        public const string ToolTipParam = "This tool automatically identifies and updates outdated parameters in your model, ensuring that your project stays up-to-date and accurate.";
        public const string UpdateActiveTooltip = null;
        public const string UpdateParametersNotFoundTooltip = "Required parameters were not found, update BRADELIA parameters before using this feature";
        public const string UpdatePartNotFoundTooltip = "Fabrication Parts, which could be updated with this feature were not found";
        #endregion

        #region Controller
        private IModelMaintenanceController ModelMaintenanceController { get; set; }
        #endregion

        #region Properties
        public bool ParametersUpToDate
        {
            get => Get<bool>();
            // Listing the derived text and brush names makes bindings refresh the icon and colour
            // whenever this flag changes.
            set => SetNotify(value, new[] { nameof(UpToDateText_Parameter), nameof(UpToDateBrush_Parameter) });
        }
        public string UpToDateText_Parameter => ParametersUpToDate ? Icons.CompleteSolidCheckMark : Icons.StatusErrorFull;
        public Brush UpToDateBrush_Parameter => ParametersUpToDate ? Brushes.Green : Brushes.Red;
        public bool FamiliesUpToDate { get => Get<bool>(); set => SetNotify(value, new[] { nameof(UpToDateText_Families), nameof(UpToDateBrush_Families) }); }
        public string UpToDateText_Families => FamiliesUpToDate ? Icons.CompleteSolidCheckMark : Icons.StatusErrorFull;
        public Brush UpToDateBrush_Families => FamiliesUpToDate ? Brushes.Green : Brushes.Red;
        public bool CleanupMarkParam { get => Get<bool>(); set => SetNotify(value); }
        public bool UpdateLengthWeightDimensions { get => Get<bool>(); set => SetNotify(value); }
        public bool UpdateBradeliaParam { get => Get<bool>(); set => SetNotify(value); }
        public bool UpdateBradeliaFam { get => Get<bool>(); set => SetNotify(value); }
        #endregion

        #region Computed Values
        public bool IsUpdateAvaliable
        {
            get
            {
                // Reading availability also raises a change for UploadLengthWeightTooltip, so
                // bindings re-read the tooltip whenever the button state is re-evaluated.
                var avaliable = ModelMaintenanceController.IsUpdateAvaliable;
                NotifyPropertyChanged(nameof(UploadLengthWeightTooltip));
                return avaliable;
            }
        }

        public string UploadLengthWeightTooltip
        {
            get
            {
                // Maps the controller's checkbox state to an explanation: missing fabrication
                // parts or missing parameters each get a message, and any other state gets null,
                // so no tooltip is shown.
                switch (ModelMaintenanceController.ITMCheckboxState)
                {
                    case UpdateITMCheckboxState.FabPartsNotFound:
                        return UpdatePartNotFoundTooltip;
                    case UpdateITMCheckboxState.ParameterNotFound:
                        return UpdateParametersNotFoundTooltip;
                    default:
                        return null;
                }
            }
        }
        #endregion

        #region Constructor
        public ModelMaintenance_ViewModel(IModelMaintenanceController modelMaintenanceController)
        {
            ModelMaintenanceController = modelMaintenanceController;
            FamiliesUpToDate = modelMaintenanceController.FamiliesUpToDate();
            ParametersUpToDate = modelMaintenanceController.ParametersUpToDate();

        }
        #endregion

        #region Methods
        public void Update()
        {
            if (UpdateBradeliaFam)
            {
                // The success result is discarded; the status shown comes from querying the
                // controller again afterwards.
                ModelMaintenanceController.FamiliesUpdateIsSuccessful();
                FamiliesUpToDate = ModelMaintenanceController.FamiliesUpToDate();
            }
            if (UpdateBradeliaParam)
            {
                ModelMaintenanceController.ParametersUpdateIsSuccessful();
                ParametersUpToDate = ModelMaintenanceController.ParametersUpToDate();
                // Parameter updates can change availability, and this notification also triggers
                // the tooltip refresh in IsUpdateAvaliable's getter.
                NotifyPropertyChanged(nameof(IsUpdateAvaliable));
            }
            if (CleanupMarkParam)
            {
                ModelMaintenanceController.MarkParamCleanupIsSuccessful();
            }
            if (UpdateLengthWeightDimensions)
            {
                ModelMaintenanceController.UpdateSharedParameters();
            }
            // Raised after every Update call, even when no option was selected; the argument is
            // true only when both families and parameters report up to date.
            ModelMaintenanceUtils.RaiseMaintenanceCompleted(FamiliesUpToDate && ParametersUpToDate);
        }
        #endregion
    }
}
