/*
 * Runs model maintenance on the active document when the external event fires, then may update the
 * stored version. Maintenance is opened first and a compatibility manager is built for the same
 * document. The user is asked with an OK/Cancel box only when the parameters are reported up to
 * date, and only OK calls UpdateVersion.
 */
namespace DirectShapeControl.Utils.Updaters.Managers.Events
{
    using System;
    using System.Windows;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Events;
    using Autodesk.Revit.UI;
    using DirectShapeControl.Compatibility;
    using DirectShapeControl.Static;
    using Revit_Core.ModelMaintenance;
    using Revit_Core.Utilities;
    using BradeLia.Logging;
    using BradeLia.Core.Data.ProcessBar;

    public class ModelMaintenanceEventHandler : IExternalEventHandler
    {
        public void Execute(UIApplication app)
        {
            var currentDocument = app.ActiveUIDocument.Document;

            ModelMaintenanceManager.OpenModelMaintenance(currentDocument);

            //DSC Version part
            var compatibility = new CompatibilityManager(currentDocument);
            
            // When the parameters are not up to date, no box is shown and the version is left
            // unchanged; Cancel has the same result.
            if (ModelMaintenanceUtils.ParametersUpToDate(currentDocument))
            {
                if (MessageBox.Show(Constants.UI.UPDATE_VERSION_INFO, Constants.UI.INFO_TITLE,
                    MessageBoxButton.OKCancel, MessageBoxImage.Information) ==
                    MessageBoxResult.OK)
                {
                    compatibility.UpdateVersion();
                }
            }
        }

        public string GetName()
        {
            return "BradeLia Model Maintenance External Event";
        }
    }
}
