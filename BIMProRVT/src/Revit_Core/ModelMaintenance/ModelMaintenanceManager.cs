using EvteRex.Utilities.ModelMaintenance;
using BradeLia.XMLSettings;
using Revit_Core.Utilities;
using Autodesk.Revit.DB;

namespace Revit_Core.ModelMaintenance
{
    public static class ModelMaintenanceManager
    {
        public static void OpenModelMaintenance(Document Doc)
        {
            var vm_mm = new ModelMaintenance_ViewModel(new ModelMaintenance_Revit(Doc, MinimumRequiredUpdateVersion_Family));
            var dlg = new ModelMaintenanceDlg(vm_mm);
            dlg.ShowDialog();
            // This runs after the modal ShowDialog returns, so the icon reflects any updates made
            // in the dialog.
            ModelMaintenanceUtils.UpdateRibbonIcons(Doc, MinimumRequiredUpdateVersion_Family);
        }

        public static BRADELIA_Version MinimumRequiredUpdateVersion_Family { get; } = new BRADELIA_Version(5, 6, 1, 6);
    }
}
