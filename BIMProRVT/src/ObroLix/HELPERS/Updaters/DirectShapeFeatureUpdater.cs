/*
 * Base class for Revit dynamic model updaters that share one static on/off switch. Revit calls
 * Execute, which passes the change data to the subclass's Run only while the switch is on. Because
 * the flag is static, one call to SetIsFeatureEnabled affects every subclass and instance at once.
 * Turning the switch off also hides three dockable panes.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.DirectDockablePane;
using BradeLia.Logging;

namespace ObroLix.HELPERS.Updaters
{
    internal abstract class DirectShapeFeatureUpdater : IUpdater
    {
        internal static bool IsFeatureEnabled => _isFeatureEnabled;
        /// <summary>
        /// Starts false, so no subclass's Run executes until SetIsFeatureEnabled(true) is called.
        /// </summary>
        protected static bool _isFeatureEnabled = false;

        protected readonly AddInId _appId;
        protected readonly UpdaterId _updaterId;

        public abstract ChangePriority GetChangePriority();
        public abstract string GetUpdaterName();

        // Additional information for updater.
        public abstract string GetAdditionalInformation();

        internal DirectShapeFeatureUpdater(AddInId appId, System.Guid updaterId)
        {
            _appId = appId;
            // Revit identifies the updater by this pairing of the add-in id and the subclass's
            // GUID.
            _updaterId = new UpdaterId(appId, updaterId);
        }

        // Execute the updater
        public void Execute(UpdaterData data)
        {
            if (_isFeatureEnabled)
            {
                Run(data);
            }
        }

        protected abstract void Run(UpdaterData data);

        // Return the UpdaterId.
        public UpdaterId GetUpdaterId()
        {
            return _updaterId;
        }

        internal static void SetIsFeatureEnabled(bool isEnabled)
        {
            _isFeatureEnabled = isEnabled;

            // Only disabling touches the panes; enabling does not reopen them.
            if (!isEnabled)
            {
                DirectHangerDockablePaneUtils.HideIfShown();
                HangerHealthCheckDockablePaneUtils.HideIfShown();
                HangerManagerDockablePaneUtils.HideIfShown();
            }
        }
    }
}
