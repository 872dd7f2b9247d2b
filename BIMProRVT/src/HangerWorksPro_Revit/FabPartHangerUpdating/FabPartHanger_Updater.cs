/*
 * A Revit dynamic model updater that passes the added, modified and deleted element ids to a new
 * FabPartHanger_UpdateManager. A static flag, shared by every instance, gates it: the idling
 * handler sets the flag, Disable clears it, and Execute clears it before updating. So at most one
 * batch is handled between idling events, and any trigger before the next idle is ignored. Errors
 * are logged, not rethrown.
 */
using Autodesk.Revit;
using Autodesk.Revit.DB;
using HangerWorksPro_Revit.AnchorPlacement;
using BradeLia.Data;
using BradeLia.Logging;
using System;
using System.Collections.Generic;
using BradeLia;

namespace HangerWorksPro_Revit.FabPartHangerUpdating
{
    class FabPartHanger_Updater : IUpdater
    {
        /// <summary>
        /// Static so the static idling handler and Disable can switch it for every instance.
        /// </summary>
        private static bool _isEnabled;
        private AddInId _appId;
        internal UpdaterId UpdaterId;

        internal Document Doc { get; private set; }
        internal AnchorSymbolDataPool AnchorSymbolData { get; private set; }
        internal FabPartHanger_UpdateManager UpdateManager { get; private set; }

        internal FabPartHanger_Updater() { }

        internal FabPartHanger_Updater(AddInId id)
        {
            _appId = id;
            // Together with the add-in id, this fixed Guid is how Revit identifies the updater, so
            // changing it makes Revit see a different updater.
            UpdaterId = new UpdaterId(_appId, new Guid("5A7387CB-DD9E-4599-AB15-A9559144AE93"));
        }

        internal void Execute(
            Document doc,
            ICollection<ElementId> added,
            ICollection<ElementId> modified,
            ICollection<ElementId> deleted)
        {
            try
            {
                if (doc is null) { return; }
                // Doc is stored even when the call then returns without updating.
                Doc = doc;
                if (!_isEnabled || !isUpdateNeeded(added, modified, deleted))
                { return; }

                // Cleared before the work starts, so a call that arrives before the next idling
                // event returns at once.
                _isEnabled = false;
                // A new symbol pool and manager are made for each batch, so no data is carried
                // over from earlier calls.
                AnchorSymbolData = new AnchorSymbolDataPool(doc);
                UpdateManager = new FabPartHanger_UpdateManager(doc, AnchorSymbolData);

                // Events are passed in a fixed order, added, then modified, then deleted; empty
                // sets are skipped.
                if(added.Count > 0)
                {
                    UpdateManager.Update(UpdaterEvent.Added, added);

                }
                if (modified.Count > 0)
                {
                    UpdateManager.Update(UpdaterEvent.Modified, modified);
                }
                if (deleted.Count > 0)
                {
                    UpdateManager.Update(UpdaterEvent.Deleted, deleted);
                }
            }
            catch (Exception ex)
            {
                // Every exception is caught here and logged, so none reaches Revit. The flag stays
                // cleared until the next idling event.
                Log.Instance.Error(ex);
            }
        }

        private bool isUpdateNeeded(
            ICollection<ElementId> added,
            ICollection<ElementId> modified,
            ICollection<ElementId> deleted)
        {
            return (added.Count > 0 || deleted.Count > 0 || modified.Count > 0);
        }

        void IUpdater.Execute(UpdaterData data)
        {
            // The flag is checked here and again inside Execute.
            if (_isEnabled)
            {
                Execute(data.GetDocument(), data.GetAddedElementIds(), data.GetModifiedElementIds(), data.GetDeletedElementIds());
            }
        }

        internal static void AnchorUpdaterIdleEvent ( object sender, Autodesk.Revit.UI.Events.IdlingEventArgs e)
        {
            // Runs on each Revit idling event, so updates are enabled again after every idle.
            _isEnabled = true;
        }

        internal static void Disable()
        {
            _isEnabled = false;
        }

        public UpdaterId GetUpdaterId() { return UpdaterId; }


        ChangePriority IUpdater.GetChangePriority() 
            => ChangePriority.Structure;

        string IUpdater.GetUpdaterName() => "FabPart Hanger Updater";

        string IUpdater.GetAdditionalInformation() =>
            "Ensures that Fabrication Part hangers and their related components (i.e. rods, anchors, etc.) stay in sync.";
    }
}
