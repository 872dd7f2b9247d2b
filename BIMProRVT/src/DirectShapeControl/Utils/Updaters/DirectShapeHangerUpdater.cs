/*
 * Handles changes passed in UpdaterData by running every exported HangerManager in ascending
 * Order, then applying the per-document hanger settings cache. A static switch lets callers stop
 * the managers from running without removing the updater. HangerManager.DeforceRunUpdate is still
 * called on both the disabled and the enabled path.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DirectShapeControl.Extensions;
using DirectShapeControl.Model.Composition;
using DirectShapeControl.Static;
using DirectShapeControl.UI.Bars;
using DirectShapeControl.Utils.Cache;
using DirectShapeControl.Utils.Updaters.Managers;
using DirectShapeControl.Utils.Updaters.Managers.Events;
using BradeLia.Logging;
using BradeLia.Net.Extensions.System_Classes;
using ObroLix.HELPERS.Updaters;
using System;
using System.Collections.Generic;
using System.Linq;
using static DirectShapeControl.DirectDockablePane.HangerHealthCheckDockablePaneUtils;
using static DirectShapeControl.DirectDockablePane.Events.ApplyActionToFixCorruptionEvent;

namespace DirectShapeControl.Utils.Updaters
{
    internal class DirectShapeHangerUpdater : DirectShapeFeatureUpdater
    {
        #region Fields

        /// <summary>
        /// The managers are taken from the composition container once, when the class is first
        /// used, and sorted by Order. ToList fixes that sequence for every later run.
        /// </summary>
        private static readonly IEnumerable<HangerManager> _hangerManagers = Composition.CompositionContainer
            .GetExportedValues<HangerManager>()
            .OrderBy(hm => hm.Order)
            .ToList();

        private static readonly ExternalEvent _modelMaintenanceEvent;

        private static readonly ModelMaintenanceEventHandler _modelMaintenanceEventHandler;

        #endregion

        #region Constructors

        static DirectShapeHangerUpdater()
        {
            _modelMaintenanceEventHandler = new ModelMaintenanceEventHandler();
            _modelMaintenanceEvent = ExternalEvent.Create(_modelMaintenanceEventHandler);
        }

        internal DirectShapeHangerUpdater(AddInId appId)
            : base(appId, new Guid("927B8375-EC0C-41D3-8FA7-15196FB3C98B")) { }

        #endregion

        #region Properties

        /// <summary>
        /// This is static, so enabling or disabling affects runs for every document, not one
        /// instance.
        /// </summary>
        internal static bool IsEnabled { get; private set; } = true;

        #endregion

        #region Methods

        public override string GetAdditionalInformation() => "DALRONO BRADELIA Hanger Draw";

        public override ChangePriority GetChangePriority() => ChangePriority.DirectShapes;

        public override string GetUpdaterName() => "DALRONO BRADELIA Hanger Draw";

        internal static void EnableUpdater() => IsEnabled = true;

        internal static void DisableUpdater() => IsEnabled = false;

        protected override void Run(UpdaterData data)
        {
            // While disabled, no manager runs and the cache is not applied, but DeforceRunUpdate
            // is still called.
            if (!IsEnabled)
            {
                HangerManager.DeforceRunUpdate();
                return;
            }
            var doc = data.GetDocument();

            try
            {
                // A manager that throws stops the managers after it in the sequence.
                _hangerManagers.ForEach(hm => hm.Handle(data));
            }
            catch (Exception exc)
            {
                Log.Instance.Error(exc);
                // The exception is rethrown after logging, so the finally block applies the cache
                // before it moves on to the caller.
                throw;
            }
            finally
            {
                // Apply changes and clear hanger settings cache for updater
                HangerSettingsCache.Instance(data.GetDocument()).ApplyCache();

                if (!IsActive)
                {
                    new Action(() => SetUpdateMessage("Hanger changes detected. Re-scan to update hanger list.")).RunSafe();
                }
                // This runs on the success path and the failure path alike, after the cache is
                // applied.
                HangerManager.DeforceRunUpdate();
            }
        }
        #endregion
    }
}
