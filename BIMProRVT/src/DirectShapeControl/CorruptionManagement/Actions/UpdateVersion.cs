/*
 * Brings out-of-date hangers up to the current version. It first checks the model's parameters
 * and, if they are out of date, opens model maintenance. It then runs the compatibility update
 * with the hanger updater switched off, and returns the resulting counts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Autodesk.Revit.DB;
using DirectShapeControl.Compatibility;
using DirectShapeControl.DirectDockablePane.Logs;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Utils.Updaters;
using BradeLia.Logging;
using Revit_Core.ModelMaintenance;
using Revit_Core.Utilities;

namespace DirectShapeControl.CorruptionManagement.Actions
{
    [Export(typeof(FixHangerAction))]
    public class UpdateVersion : FixHangerAction
    {
        public override List<HangerIssue> Issues => new List<HangerIssue> {HangerIssue.OutOfDate};

        public override FixHangersInfo FixHangers(Document document, IEnumerable<DirectShape> hangers)
        {
            // Parameters are checked before the hangers are touched, so the version update sees
            // the current parameter set.
            if (!ModelMaintenanceUtils.ParametersUpToDate(document))
            {
                ModelMaintenanceManager.OpenModelMaintenance(document);
            }

            var result = new FixHangersInfo();
            try
            {
                // The updater stays off while the hangers are being changed, so it does not react
                // to the changes the compatibility update makes.
                DirectShapeHangerUpdater.DisableUpdater();
                var compatibilityManager = new CompatibilityManager(document);
                result = compatibilityManager.UpdateVersionWithStatus(hangers);
            }
            catch (Exception e)
            {
                // On failure the error is logged and an empty result is returned, with zero
                // successes and zero errors.
                Log.Instance.Error(e);
            }
            finally
            {
                // Re-enabled on every path, including after an exception.
                DirectShapeHangerUpdater.EnableUpdater();
            }

            return result;
        }
    }
}
