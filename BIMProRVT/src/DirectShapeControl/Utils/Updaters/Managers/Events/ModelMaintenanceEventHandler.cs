/*
 * Runs the model maintenance step on the active document from a Revit external event. It then asks
 * the user whether to update the stored version, and updates it through CompatibilityManager on
 * OK.
 */
using System.Windows;
using DirectShapeControl.Compatibility;
using DirectShapeControl.Static;
using Revit_Core.ModelMaintenance;
using Revit_Core.Utilities;

namespace DirectShapeControl.Utils.Updaters.Managers.Events
{
    public class ModelMaintenanceEventHandler : Autodesk.Revit.UI.IExternalEventHandler
    {
        public void Execute(Autodesk.Revit.UI.UIApplication app)
        {
            var document = app.ActiveUIDocument.Document;
            ModelMaintenanceManager.OpenModelMaintenance(document);
            var cm = new CompatibilityManager(document);

            // The && evaluates ParametersUpToDate first, so the dialog appears only when it
            // returns true. A false check or Cancel leaves the version unchanged.
            if (ModelMaintenanceUtils.ParametersUpToDate(document) && MessageBox.Show(Constants.UI.UPDATE_VERSION_INFO,
                    Constants.UI.INFO_TITLE,
                    MessageBoxButton.OKCancel, MessageBoxImage.Asterisk) == MessageBoxResult.OK)
                cm.UpdateVersion();

        }
        public string GetName()
        {
            return "BradeLia Model Maintenance External Event";
        }
    }
}
