/*
 * Handles the OutOfDate issue by passing the given hangers to
 * CompatibilityManager.UpdateVersionWithStatus. If the model's parameters are not up to date,
 * model maintenance is opened first. DirectShapeHangerUpdater is disabled while the upgrade runs
 * and re-enabled in the finally block, even when the upgrade throws.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Autodesk.Revit.DB;
using DirectShapeControl.CorruptionManagement.Actions;
using DirectShapeControl.Compatibility;
using DirectShapeControl.DirectDockablePane.Logs;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Static;
using DirectShapeControl.Utils.Updaters;
using BradeLia.Logging;
using Revit_Core.Utilities;
using static Revit_Core.ModelMaintenance.ModelMaintenanceManager;
namespace DirectShapeControl.CorruptionManagement.Actions
{
    [Export(typeof(FixHangerAction))]
    public class UpdateVersion : FixHangerAction
    {
        public override List<HangerIssue> Issues => new List<HangerIssue>()
        {
            HangerIssue.OutOfDate
        };

        public override FixHangersInfo FixHangers(Document document, IEnumerable<DirectShape> hangers)
        {
            if (!ModelMaintenanceUtils.ParametersUpToDate(document))
            {
                OpenModelMaintenance(document);
            }

            var result = new FixHangersInfo();
            try
            {
                DirectShapeHangerUpdater.DisableUpdater();

                var compatibilityManager = new CompatibilityManager(document);
                result = compatibilityManager.UpdateVersionWithStatus(hangers);
            }
            catch (Exception e)
            {
                // Exceptions are logged and not rethrown, so the caller then gets the empty
                // FixHangersInfo created above.
                Log.Instance.Error(e);
            }
            finally
            {
                DirectShapeHangerUpdater.EnableUpdater();
            }
            return result;
        }
    }
}
